// Stand-in for the ExamView reader the Desktop shows in its ExamView reader window (a rich UI page and its reader,
// not part of this source). It keeps the file it is asked to open and the question it is on, and renders nothing.
// It has no file dialog: browsing is never allowed or in progress, and BrowseAndOpenFile opens nothing.
using System;
using System.IO;
using garviNo.Desktop;

namespace RiaHost
{
    public class ExamViewReader : IExamViewReaderManager
    {
        public event EventHandler BrowseForFileAllowedChanged { add { } remove { } }
        public event EventHandler BrowseDialogStatusChanged { add { } remove { } }

        public bool BrowseForFileAllowed { get { return false; } }
        public bool BrowsingForFile { get { return false; } }
        public string CurrentContentFileName { get; private set; }
        public int CurrentQuestionIndex { get; private set; }
        public bool ExamViewFileLoaded { get { return CurrentContentFileName != null; } }
        public bool IsDiagnostic { get; set; }

        public void OpenFile(string filePath)
        {
            CurrentContentFileName = Path.GetFileName(filePath);
            CurrentQuestionIndex = 0;
        }

        public void BrowseAndOpenFile()
        {
        }

        public void Close()
        {
            CurrentContentFileName = null;
            CurrentQuestionIndex = 0;
        }

        public void GoToNextQuestion()
        {
            if (ExamViewFileLoaded)
            {
                CurrentQuestionIndex++;
            }
        }

        public void GoToPreviousQuestion()
        {
            if (CurrentQuestionIndex > 0)
            {
                CurrentQuestionIndex--;
            }
        }

        /// <summary>The page recalculates the question it shows; the stand-in shows none.</summary>
        public void RecalcQuestion()
        {
        }

        public void HandleContentLoaded()
        {
        }

        public void BatchConvert(string path)
        {
            throw new NotSupportedException("The ExamView reader stand-in converts no files.");
        }
    }
}
