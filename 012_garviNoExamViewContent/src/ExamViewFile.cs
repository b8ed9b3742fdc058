/*
 * Public static entry points for the library. Load reads the whole file, hands a reader and the
 * raw bytes to ExamViewLoader, and stamps the source path on the resulting container.
 * RecalculateVariables delegates to ExamViewVariableRecalc for one question and then marks that
 * question as recalculated.
 */
using System;
using System.IO;

namespace garviNo.ExamViewContent
{
    public class ExamViewFile
    {
        public ExamViewFile()
        {
        }

        public static ExamViewContentContainer Load(string filename)
        {
            ExamViewContentContainer examViewContainer = null;

            try
            {
                // The whole file is read into memory because the loader re-parses the body from
                // this array; the stream below is used only for the 16-byte signature.
                byte[] entireContents = File.ReadAllBytes(filename);
                ExamViewLoader loader = new ExamViewLoader();
                using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (BinaryReader reader = new BinaryReader(fileStream))
                {
                    examViewContainer = loader.Load(reader, entireContents);
                    examViewContainer.FilePath = filename;
                }
            }
            catch (Exception e)
            {
                // Every failure, including a missing file, surfaces as FormatException, with the
                // original exception kept as the inner exception.
                throw new FormatException("Not a valid ExamView data file", e);
            }

            return examViewContainer;
        }

        public static bool RecalculateVariables(int nQuestionIndex, ExamViewContentContainer container)
        {
            bool bSuccess = false;
            try
            {
                ExamViewVariableRecalc examViewVariableRecalc = new ExamViewVariableRecalc();
                bSuccess = examViewVariableRecalc.QuestionRecalculation(nQuestionIndex, container);
                // The flag is set whatever bSuccess is; an out-of-range index throws here and is
                // wrapped as FormatException.
                container.Questions[nQuestionIndex].HasRecalculated = true;
            }
            catch (Exception e)
            {
                throw new FormatException("Recalculation of Variable is having problem", e);
            }
            return bSuccess;
        }
    }  
}
