/*
 * Keeps a filtered copy of the session's notification history and the list of filter menu entries
 * for a history window. A window message opens or closes the view: opening rebuilds the list and
 * subscribes to show-notification and raise-hand messages, and closing unsubscribes. While the
 * view is open, either of those messages rebuilds the list. Toggling a filter flips a flag and its
 * menu entry, then rebuilds. Restore, pin and close commands post window events through the
 * message router.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using System.Threading;
using garviNo.FlowUtils.Services;
using FlowDomain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils;

namespace garviNo.Flow.ViewModels
{
    public class NotificationsHistoryViewModel : FlowViewModel
    {
        public NotificationsHistoryViewModel()
        {
            // Both lists must exist before ChangeStringsLocalization runs, because it rebuilds
            // them and raises their change notifications.
            _historyNotifications = new List<NotificationViewModel>();
            _notificationsType = new List<NotificationHistoryViewModel>();

            // The UI culture is set first so that the resource lookups in
            // ChangeStringsLocalization return strings in the configured language.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(FlowBaseConfig.IsoLenguage);
            // The filter flags are still false at this point, so this first rebuild copies no
            // notifications. The list fills on the next refresh, such as when the window opens.
            ChangeStringsLocalization();
    
            filterImportant = true;
            filterHardware = true;
            filterVpad = true;
            filterLicence = true;
            filterOthers = true;
            filterRiseHand = true;
            // This handler stays registered for the object's whole life, unlike the two added in
            // AddHandlers.
            messageRouter.AddHandler<EventWindowsNotificationsHistoryMessage>(HandleEventWindowsNotificationsHistoryMessage);
            SetMenuFilters();
            IsTouchModeHeader = "headerAll notificationsHist";    
        }

        private List<NotificationViewModel> _historyNotifications;
        /// <summary>
        /// The getter is an iterator, so the lock is held from the first item until enumeration
        /// ends or the enumerator is disposed. It locks whichever list instance was current when
        /// enumeration began.
        /// </summary>
        public IEnumerable<NotificationViewModel> HistoryNotifications
        {
            get
            {
                lock (_historyNotifications)
                {
                    foreach (var NV in _historyNotifications)
                        yield return NV;
                }
            }
        }

        private List<NotificationHistoryViewModel> _notificationsType;
        public IEnumerable<NotificationHistoryViewModel> NotificationsType
        {
            get
            {
                lock (_notificationsType)
                {
                    foreach (var penalty in _notificationsType)                                          
                        yield return penalty;
                }
            }
        }

        /// <summary>
        /// A true flag means notifications of that type are shown. They all start true in the
        /// constructor.
        /// </summary>
        private bool filterImportant;
        private bool filterHardware;
        private bool filterVpad;
        private bool filterLicence;
        private bool filterOthers;
        private bool filterRiseHand;

        private bool viewModelVisible;
        private bool _Maximize;        
        private bool _PinEnable;
        private string _NotificationsText;
        private bool _ShowIt;
        private string _NameOfType;
        private bool _Filtred;        
        public string _FiltredText;

        public bool Maximize
        {
            get { return _Maximize; }
            set { SetProperty(ref _Maximize, value, "Maximize"); }
        }        

        public bool PinEnable
        {
            get { return _PinEnable; }
            set { SetProperty(ref _PinEnable, value, "PinEnable"); }
        }

        public string NotificationsText
        {
            get { return _NotificationsText; }
            set { SetProperty(ref _NotificationsText, value, "NotificationsText"); }
        }             

        public bool ShowIt
        {
            get { return _ShowIt; }
            set { SetProperty(ref _ShowIt, value, "ShowIt"); }
        }

        public string NameOfType
        {
            get { return _NameOfType; }
            set { SetProperty(ref _NameOfType, value, "NameOfType"); }
        }

        public bool Filtred
        {
            get { return _Filtred; }
            set { SetProperty(ref _Filtred, value, "Filtred"); }
        }

        public string FiltredText
        {
            get { return _FiltredText; }
            set { SetProperty(ref _FiltredText, value, "FiltredText"); }
        }
        
        public void RefresNotificationsHistory()
        {
            // The refresh builds a new list instead of clearing the old one, so an enumeration
            // already running over the old list is not disturbed.
            _historyNotifications = new List<NotificationViewModel>();
            var uh = ApplicationContainer.Instance.ResolveConcrete<SessionController>().HistoryNotificationsOfSession;
            // The session's collection is locked while it is copied.
            lock (uh)
            {
                foreach (NotificationViewModel notif in uh)
                {
                    // The whole condition is true when no enabled filter matches the type, and
                    // then the notification is skipped. For example, a "vPad" notification is kept
                    // only when filterVpad is true. A type that is not System, RaiseHand, vPad or
                    // Others is always skipped.
                    if ((notif.Type != NotificationType.System.ToString() || !filterImportant)
                        && (notif.Type != NotificationType.System.ToString() || !filterImportant)
                        && (notif.Type != NotificationType.RaiseHand.ToString() || !filterRiseHand)
                        && (notif.Type != NotificationType.vPad.ToString() || !filterVpad)
                        && (notif.Type != NotificationType.Others.ToString() || !filterOthers))
                    { }
                    else
                    {
                        var notificationViewModel = new NotificationViewModel();
                        notificationViewModel.SetValues(notif.NotifyId, notif.notification, notif.Type, notif.Arguments);
                        // DeviceId is set only when the source has a non-empty value.
                        if (!String.IsNullOrEmpty(notif.DeviceId))
                            notificationViewModel.DeviceId = notif.DeviceId;
                        _historyNotifications.Add(notificationViewModel);
                    }
                }

                this.RaisePropertyChanged("HistoryNotifications");
            }
        }

        public void HandleEventWindowsNotificationsHistoryMessage(EventWindowsNotificationsHistoryMessage msg)
        {
            // Restore and Pin events fall through this switch with no effect.
            switch (msg.Event)
            {
                case EventWindows.Open:
                    viewModelVisible = true;
                    RefresNotificationsHistory();                    
                    // The list is rebuilt before the live updates are subscribed.
                    AddHandlers();                    
                    break;
                case EventWindows.Close:
                    viewModelVisible = false;
                    RemoveHandlers();
                    break;                
            }
        }

        public void HandleShowNotificationMessage(ShowNotificationMessage msg)
        {
            // Only a message with show set to true triggers a rebuild.
            if (msg.show)
                RefresNotificationsHistory();
        }

        public void HandleRiseHandMessage(RiseHandMessage msg)
        {
            // Only a message with riseHandMessage set to false triggers a rebuild.
            if (!msg.riseHandMessage)
                RefresNotificationsHistory();
        }
        

        public void AddHandlers()
        {
            // The Visible check stops the handlers from being added twice if Open arrives again
            // while the view is already open.
            if (this.Visible)
                return;
            messageRouter.AddHandler<ShowNotificationMessage>(HandleShowNotificationMessage);
            messageRouter.AddHandler<RiseHandMessage>(HandleRiseHandMessage);
            this.Visible = true;
        }

        public void RemoveHandlers()
        {
            messageRouter.RemoveHandler<ShowNotificationMessage>(HandleShowNotificationMessage);
            messageRouter.RemoveHandler<RiseHandMessage>(HandleRiseHandMessage);
            this.Visible = false;
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            this.SetMenuFilters();
            this.NotificationsText = rm.GetString("nh_notification_title");
            this.FiltredText = rm.GetString("nh_notification_filters");
            // The rebuild comes after SetMenuFilters, so the new menu and the new list are both
            // announced.
            this.RefresNotificationsHistory();
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = (msg.TouchMode) ? "headerAll notificationsHist touchMode" : "headerAll notificationsHist";
        }

        #region "commands"

        public override void Close()
        {
            // Posts a Close event of the message type subscribed in the constructor. That Close
            // event is what removes the live handlers.
            messageRouter.HandleMessage(new EventWindowsNotificationsHistoryMessage { Event = EventWindows.Close });
        }

        public void Restore()
        {
            // The state is toggled first, and then the new value is sent with the event.
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsNotificationsHistoryMessage { Maximize = Maximize, Event = EventWindows.Restore });
        }

        public void SetPin()
        {
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsNotificationsHistoryMessage { Pin = PinEnable, Event = EventWindows.Pin });
        }

        public void RemoveNotificationHistory(string id)
        {
            // The removal is attempted only when the session history has entries.
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().HistoryNotificationsOfSession.Count > 0)
            {
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveNotificationHistory(id);
                this.RefresNotificationsHistory();
            }
        }       

        public void SetMenuFilters()
        {
            // A fresh list is built in which every entry is selected, whatever the current filter
            // flags are. Its order follows the enumeration order of PossibleNotificationsType.
            _notificationsType = new List<NotificationHistoryViewModel>();
            lock (_notificationsType)
            {
                foreach (KeyValuePair<string, int> not in FlowNotificationsUtils.PossibleNotificationsType)
                {
                    NotificationHistoryViewModel notificationsType = new NotificationHistoryViewModel(not.Key, not.Value);
                    notificationsType.Selected = true;
                    _notificationsType.Add(notificationsType);
                }

                this.RaisePropertyChanged("NotificationsType");
                this.RaisePropertyChanged("HistoryNotifications");
            }
        }

        /// <summary>
        /// The code is mapped to a list position. For example, "1" flips filterVpad and sets entry
        /// 1 to match, so the menu order must line up with codes 0 to 3, and there must be at least
        /// four entries. An unknown code changes nothing but still causes a rebuild.
        /// </summary>
        public void SetFilter(string fil)
        {
            switch (fil)
            {
                case "0":
                    filterImportant = !filterImportant;
                    _notificationsType[ 0 ].Selected = filterImportant;
                    break;
                case "1":
                    filterVpad = !filterVpad;
                    _notificationsType[ 1 ].Selected = filterVpad;
                    break;
                case "3":
                    filterOthers = !filterOthers;
                    _notificationsType[ 3 ].Selected = filterOthers;
                    break;
                case "2":
                    filterRiseHand = !filterRiseHand;
                    _notificationsType[ 2 ].Selected = filterRiseHand;
                    break;
            }

            RefresNotificationsHistory();
        }

        public void SetFiltro(string tipo)
        {
        }

        #endregion
    }
}
