/*
 * View model for the about window. It exposes a localized title and the program's file version for
 * binding, and rebuilds the title whenever a language or touch-mode message arrives. Closing is
 * requested by routing a close event message.
 */
using System;
using System.Text;
using System.Diagnostics;
using log4net;
using System.Reflection;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Messaging;
namespace garviNo.Flow.ViewModels
{
    public class AboutUsViewModel : FlowViewModel
    {
        private string _AboutTitle;
        private string _FlowVersion;

        public AboutUsViewModel()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(executingAssembly.Location);

            // FileVersion is read from the version resource of the file at the executing
            // assembly's location. If it is null, the text is just the prefix.
            this.FlowVersion = "Flow " + myFileVersionInfo.FileVersion;
        }

        #region Properties

        public String AboutTitle
        {
            get { return _AboutTitle; }
            set { SetProperty(ref _AboutTitle, value); }
        }

        public String FlowVersion
        {
            get { return _FlowVersion; }
            set { SetProperty(ref _FlowVersion, value); }
        }
        #endregion

        public void OpenAboutURL()
        {
            Process.Start("http://www.vendor.example");
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // The title is looked up from the inherited resource manager on each call, so it
            // follows the current language.
            AboutTitle = rm.GetString("optvm_about_this");        
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            ChangeStringsLocalization(false);
            // Swaps the header style class string used by the view.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        override public void Close()
        {
            messageRouter.HandleMessage(new EventWindowsAboutUsMessage { Event = EventWindows.Close });
        }
    }
}
