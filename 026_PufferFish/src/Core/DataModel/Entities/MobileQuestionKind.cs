/*
 * Marks a question's kind as either Unknown or ExamView.
 */
namespace PufferFish.Core.DataModel.Entities {
    public enum MobileQuestionKind {
        Unknown,
        ExamView
    }
}
