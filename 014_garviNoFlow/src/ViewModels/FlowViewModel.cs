/*
 * Base for the application's view models: it shares one message router, logger and localized
 * string resource across all subclasses. Its constructor subscribes each instance to language and
 * touch-mode messages and loads localized strings at once. Subclasses must supply handlers for
 * those messages and a Close action.
 */
using System.Resources;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.messages;
using FlowDomain;
using Spinnaker.Core;
using System.Reflection;

namespace garviNo.Flow.ViewModels
{
    public abstract class FlowViewModel : ViewModel
    {
        /// <summary>
        /// Static, so it is resolved once and used by every derived view model.
        /// </summary>
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        public static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ViewModel));
        public static ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        public bool Visible;
        public FlowViewModel()
        {
            //passes all theChangeLanguageMessage messages to the handler in individual view models.
            messageRouter.AddHandler<ChangeLanguageMessage>(HandleChangeLanguageMessage);
            // Both handlers are abstract, so each subclass decides how to react.
            messageRouter.AddHandler<TouchModeMessage>((HandleChangeToTouchMode));
            //this action Re-loads the localization upon construction.
            ChangeStringsLocalization(true);
            //sets Touch mode to default value.
            IsTouchModeHeader = "headerAll";


        }

        public abstract void HandleChangeLanguageMessage(ChangeLanguageMessage msg);
        public abstract void ChangeStringsLocalization(bool silentChange = false);
        public abstract void HandleChangeToTouchMode(TouchModeMessage msg);

        private string _isTouchModeHeader;
        public string IsTouchModeHeader
        {
            get { return _isTouchModeHeader; }
            set { SetProperty("IsTouchModeHeader", ref _isTouchModeHeader, value); }
        }


        //View models that support touch interfacecs will use this method
        public string ChangeToTouchMode(string TouchMode)
        {
            // Returns its argument unchanged.
            return TouchMode;
        }

        public abstract void Close();

    }
}
