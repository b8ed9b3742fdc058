/*
 * Declares opening a file by path or through browsing, stepping between questions by index, and
 * closing. BrowseForFileAllowedChanged and BrowseDialogStatusChanged are plain EventHandler
 * events, and BatchConvert takes a path.
 */
namespace garviNo.Desktop
{
    using System;

    public interface IExamViewReaderManager
    {
        event EventHandler BrowseForFileAllowedChanged;
        event EventHandler BrowseDialogStatusChanged;

        bool BrowseForFileAllowed { get; }
        string CurrentContentFileName { get; }
        int CurrentQuestionIndex { get; }
        void OpenFile(string filePath);
        void BrowseAndOpenFile();
        void Close();
        bool ExamViewFileLoaded { get; }
        bool BrowsingForFile { get; }
        void GoToNextQuestion();
        void GoToPreviousQuestion();
        void RecalcQuestion();
        bool IsDiagnostic { get; set; }
        void HandleContentLoaded();
        void BatchConvert(string path);
    }
}
