/*
 * Represents one entry in the notification center. SetValues copies a NotificationMessage into
 * bindable properties and looks up localized text in the lstrings resources: "nhvm_" plus the type
 * gives the type label, and the message text itself is the key for the body. Any arguments are
 * formatted into the body, except for the NewVersionAviable type, whose first argument becomes the
 * download URL. On a language change the thread culture is reset and the body is looked up again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;
using System.Diagnostics;
using FlowDomain;
using garviNo.FlowUtils.Services;
using garviNo.Flow.Messages;

namespace garviNo.Flow.ViewModels
{
    public class NotificationViewModel : FlowViewModel
    {
		/// <summary>
		/// Resources are read from the FlowBase assembly, which is loaded when the object is
		/// constructed.
		/// </summary>
		private ResourceManager rm = new System.Resources.ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));

        private String _NotifyId;
        private String _Type;
        private TimeSpan _Time;
        private String _DeviceId;
        private String _MessageNoLocale;
        private String _TypeText;
        private bool _HaveUrl;
        private String _UrlVersion;

        public NotificationViewModel()
		{
		}

        public String NotifyId
        {
            get { return _NotifyId; }
            set { SetProperty(ref _NotifyId, value); }
        }

        public String Type
        {
            get { return _Type; }
            set { SetProperty(ref _Type, value); }
        }

        public TimeSpan Time
        {
            get { return _Time; }
            set { SetProperty(ref _Time, value); }
        }

        public String DeviceId
        {
            get { return _DeviceId; }
            set { SetProperty(ref _DeviceId, value); }
        }

        public String MessageNoLocale
        {
            get { return _MessageNoLocale; }
            set { SetProperty(ref _MessageNoLocale, value); }
        }

        public String TypeText
        {
            get { return _TypeText; }
            set { SetProperty(ref _TypeText, value); }
        }

        public bool HaveUrl
        {
            get { return _HaveUrl; }
            set { SetProperty(ref _HaveUrl, value); }
        }

        public String UrlVersion
        {
            get { return _UrlVersion; }
            set { SetProperty(ref _UrlVersion, value); }
        }

        public List<String> Arguments
        {
            get;
            set;
        }

        public NotificationMessage notification { get; set; }

		/// <summary>
		/// Order matters here: Type, notification and Arguments are set before
		/// SetCorrectStringWhitArguments reads them. A NewVersionAviable entry needs at least one
		/// argument, and an empty list throws. The time is cut to whole seconds, so 12.7 seconds
		/// becomes 12.
		/// </summary>
		public void SetValues(string NotifyId, NotificationMessage notification, string tipo, List<string> arguments)
        {
            TypeText = rm.GetString("nhvm_" + tipo);
			if (tipo == NotificationType.NewVersionAviable.ToString())
			{
				HaveUrl = true;
				UrlVersion = arguments[0];
				TypeText = rm.GetString("nhvm_" + NotificationType.NewVersionAviable);
			}
			Type = tipo;
			this.NotifyId = NotifyId;
			this.notification = notification;
			Time = new TimeSpan(0, 0, (int)notification.time.TotalSeconds);
            // Goes through the setter, which writes the value back onto the notification assigned
            // just above.
            iconURL = notification.iconURL;
            Arguments = arguments;
            MessageNoLocale = notification.message;
            SetCorrectStringWhitArguments();
        }

        /// <summary>
        /// Falls back to the "notvm_notification_not_set" resource when no text is set, which also
        /// covers a message key missing from the resources.
        /// </summary>
        public string message
        {
            get
            {
                if (string.IsNullOrEmpty(_message))
                {
                    return rm.GetString("notvm_notification_not_set");
                }
                else
                {
                    return _message;
                }
            }
            set
            {
                SetProperty(ref _message, value);
            }
        }
        private string _message;
	   
		public string iconURL
        { 
			get
			{
                if (notification != null)
                    return notification.iconURL;
                else
                    return string.Empty;
			}
			set
			{
                if (notification == null)
                    return;
                notification.iconURL = value;
                RaisePropertyChanged("iconURL");
			}
		}

        /// <summary>
        /// Arguments fill the resource text's placeholders: text "{0} joined" with ["3"] gives "3
        /// joined". A missing resource gives null, and the getter's fallback text then shows.
        /// String.Format throws if the text needs more arguments than are given.
        /// </summary>
        public void SetCorrectStringWhitArguments()
        {
            if (Arguments != null && Arguments.Count > 0 && Type != NotificationType.NewVersionAviable.ToString())
            {
                var args = Arguments.ToArray();
                string format = rm.GetString(MessageNoLocale);
                message = format != null ? String.Format(format, args) : null;
            }
            else
            {
                message = rm.GetString(MessageNoLocale);
            }
            RaisePropertyChanged("message");
        }

        public void GetNewVersion()
        {
            // Opens the address configured in FlowBaseConfig.NewVersionUrl with the system's
            // default handler.
            Process.Start(FlowBaseConfig.NewVersionUrl);
        }
        
        /// <summary>
        /// The body is looked up again under the language in FlowBaseConfig before the thread
        /// culture is switched to the language in the message.
        /// </summary>
        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
            Thread.CurrentThread.CurrentCulture = new CultureInfo(msg.lenguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(msg.lenguage);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // The dictionary indexer throws if the configured language has no entry in the map.
            string normallenguage = LocalizationUtils.fromAmbiguougToDisambiguated[FlowBaseConfig.IsoLenguage];
            Thread.CurrentThread.CurrentCulture = new CultureInfo(normallenguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(normallenguage);
            // A silent change only sets the culture and leaves the displayed text as it is.
            if (!silentChange) {
                SetCorrectStringWhitArguments();
            }
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            
        }

        public override void Close()
        {
        }
    }
}
