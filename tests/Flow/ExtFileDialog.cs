using System;
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.Services;

namespace Tests.Flow
{
    /// <summary>
    /// The teacher's side of the save dialog: answers every dialog with the file set beforehand.
    /// </summary>
    public sealed class ExtFileDialog : IFileUtils
    {
        public string Answer;

        public static ExtFileDialog Register()
        {
            ExtFileDialog dialog = new ExtFileDialog();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IFileUtils>(dialog);
            return dialog;
        }

        public void BrowseForFile(BrowseForFileConfig dialogConfig, Action<string> callback)
        {
            callback(Answer);
        }

        public void BrowseForFolder(BrowseForFileConfig dialogConfig, Action<BrowseForFileResponseObj> callback)
        {
            callback(new BrowseForFileResponseObj());
        }
    }
}
