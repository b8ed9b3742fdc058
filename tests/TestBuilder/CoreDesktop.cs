using System;
using System.Collections.Generic;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;

namespace Tests.TestBuilder
{
    /// <summary>
    /// The user's side of the file dialogs: each dialog takes the next answer queued by the test
    /// (a path, or null for Cancel), and the dialog's settings are kept for checking.
    /// </summary>
    public class CoreFileDialog : IFileUtils
    {
        private readonly Queue<string> answers = new Queue<string>();

        public BrowseForFileConfig LastDialog { get; private set; }

        public void Answer(string path)
        {
            lock (answers) answers.Enqueue(path);
        }

        public void BrowseForFile(BrowseForFileConfig dialogConfig, Action<string> callback)
        {
            LastDialog = dialogConfig;
            string path;
            lock (answers) path = answers.Count > 0 ? answers.Dequeue() : null;
            // A cancelled dialog reports an empty string, as the Linux dialog does.
            callback(path ?? string.Empty);
        }

        public void BrowseForFolder(BrowseForFileConfig dialogConfig, Action<BrowseForFileResponseObj> callback)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>The print service of the main window: keeps the files it is asked to print.</summary>
    public class CorePrinter : IPrintUtils
    {
        public readonly List<string> Printed = new List<string>();

        public List<FlowCapabilities> GetPrintCapabilities()
        {
            return new List<FlowCapabilities> { FlowCapabilities.Print };
        }

        public void PrintFile(string filePath)
        {
            lock (Printed) Printed.Add(filePath);
        }

        public void PreviewFile(string filePath)
        {
        }
    }

    /// <summary>No office suite, as on Linux: no PowerPoint capability.</summary>
    public class CoreNoOffice : IImportPPTUtils, IOfficeUtils
    {
        public List<FlowCapabilities> GetImportPPTCapabilities() { return new List<FlowCapabilities>(); }
        public void ImportFromPPT(string filePath, Action<FlowTestDefinition> OkCallback, Action<FlowErrorCodes> KoCallback, bool includeUntaggedSlides = true) { throw new NotSupportedException(); }
        public FlowCommonElements.FlowOfficeVersion GetOfficeVersion(FlowCommonElements.FlowOfficeComponent component) { return FlowCommonElements.FlowOfficeVersion.None; }
        public List<FlowCapabilities> GetOfficeCapabilities() { return new List<FlowCapabilities>(); }
        public FlowTestDefinition LoadPowerpointFile(string filename, bool includeUntaggedSlides) { throw new NotSupportedException(); }
        public FlowTestDefinition LoadPowerpointFile(string filename, int imageWidth, int imageHeight, bool includeUntaggedSlides) { throw new NotSupportedException(); }
        public void SetForegroudWidowActiveAplication(string src) { }
        public void DisableOfficeSecurityAdvise(bool DisableOfficeWarnings) { }
        public bool GetValueOfficeSecurityAdvise() { return false; }
        public void SetTempFolder(string temp_folder) { }
    }
}
