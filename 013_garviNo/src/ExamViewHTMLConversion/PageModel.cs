/*
 * Carries page-wide values for rendering: the combined question content, the question count, a
 * diagnostic flag, and a platform check read on every access.
 */
namespace garviNo.ExamViewHTMLConversion {
    public class PageModel {
        public string AllQuestionsContent {
            get;
            set;
        }

        public int NumberOfQuestions {
            get;
            set;
        }

        public bool IsMacPlatform {
            get {
                return Cornerstone.Utility.Platform.isMac;
            }
        }

        public bool IsDiagnostic {
            get;
            set;
        }
    }
}
