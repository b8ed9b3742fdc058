/*
 * Backs the help screen. It builds the path of a localized HTML help page from the chosen help
 * type and the current ISO language, keeps the screen's translated labels, and on close saves the
 * "show help on start" choice. The constructor reads that choice from the application settings and
 * then shows the main page. Language changes reload the labels and rebuild the page path from the
 * stored help type.
 */
using garviNo.Flow.Messages;
using garviNo.Flow.Properties;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using FlowDomain;
using System.Text;
using System.Runtime.InteropServices;
using System.Resources;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.ViewModels
{
    /*
     * View model for the help screen
     * */

    public class HelpViewModel : FlowViewModel
    {
        #region Member Variables

        /// <summary>
        /// Stores the last help type shown, so a language change rebuilds the same page in the new
        /// language.
        /// </summary>
        HelpType typeHelp;
        bool _ShowHelpOnStart = false;

        string _tShowHelpOnStart;
        string _tHelpTitle;

        string _url;

        #endregion

        #region Properties

        public bool ShowHelpOnStart
        {
            get
            {
                return _ShowHelpOnStart;
            }
            set
            {
                SetProperty(nameof(ShowHelpOnStart), ref _ShowHelpOnStart, value);
            }
        }

        public string tShowHelpOnStart
        {
            get
            {
                return _tShowHelpOnStart;
            }
            set
            {
                SetProperty(nameof(tShowHelpOnStart), ref _tShowHelpOnStart, value);
            }
        }

        public string tHelpTitle
        {
            get
            {
                return _tHelpTitle;
            }
            set
            {
                SetProperty(nameof(tHelpTitle), ref _tHelpTitle, value);
            }
        }

        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                SetProperty(nameof(url), ref _url, value);
            }
        }

        #endregion

        #region constructor

        public HelpViewModel() : base()
        {
            // The call below overwrites this with FlowBaseConfig.ShowHelpOnStart, so that value is
            // the one shown.
            ShowHelpOnStart = Settings.Default.showHelpOnStart;
            ShowCorrectHelpInfo();
        }


        #endregion

        #region Messages Handlers

        /// <summary>
        /// Callers may leave out the argument, and it then defaults to Main. For example,
        /// StudentManagement with IsoLenguage "es" gives LocaleHelp\es\help2.html. Any other help
        /// type leaves url unchanged.
        /// </summary>
        public void ShowCorrectHelpInfo( [Optional, DefaultParameterValue(HelpType.Main)] HelpType help)
        {
            typeHelp = help;
            ShowHelpOnStart = FlowBaseConfig.ShowHelpOnStart;
            
            switch (help)
            {
                case HelpType.Main:
                    url = "LocaleHelp" + "\\" + FlowBaseConfig.IsoLenguage + "\\" + "help1.html";
                    break;
                case HelpType.StudentManagement:
                    url = "LocaleHelp" + "\\" + FlowBaseConfig.IsoLenguage + "\\" + "help2.html";
                    break;
            }

            RaisePropertyChanged(nameof(url));
            // Sends a change notice for a property name that this class does not declare.
            RaisePropertyChanged("HideStudentid");
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            tShowHelpOnStart = rm.GetString("st_opt_c_show_help");
            tHelpTitle = rm.GetString("st_opt_title_help");
            // Passes the stored type back in, so the page path follows the new language without
            // falling back to Main.
            ShowCorrectHelpInfo(typeHelp);
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = (msg.TouchMode) ? "headerAll touchMode" : "headerAll";
        }

        #endregion

        #region public methods

        public override void Close()
        {
            // Writes the choice to the runtime config and to the saved settings before the close
            // event is sent.
            FlowBaseConfig.ShowHelpOnStart = ShowHelpOnStart;
            Settings.Default.showHelpOnStart = ShowHelpOnStart;
            Settings.Default.Save();

            messageRouter.HandleMessage(new EventWindowsHelpMessage() { Event = EventWindows.Close});
        }

        #endregion
    }
}
