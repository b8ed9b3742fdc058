/*
 * Keeps a locked list of notification entries fed by ShowNotificationMessage from the message
 * router, and gives each entry a string id equal to its position counting from one. A message with
 * show set adds an entry, and one without it removes the entry holding the same notification.
 * RemoveNotification drops an entry by id and renumbers the rest. After each change the view is
 * notified and the script function getDivSize is run. SetCorrectSize turns a size into a
 * NotificationCenterChangeMessage, and the NotRemove flag lets it tell whether the last change was
 * a removal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.Services;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
	public class NotificationCenterViewModel : FlowViewModel
	{
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (NotificationCenterViewModel));
        private List<NotificationViewModel> notifications;
        private IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        /// <summary>
        /// Set to false by RemoveNotification and consumed by the next SetCorrectSize call, which
        /// sets it back to true.
        /// </summary>
        private bool NotRemove = true;

        public NotificationCenterViewModel()
        {
            notifications = new List<NotificationViewModel>();

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ShowNotificationMessage>(HandleShowNotificationMessage);
		}

		public bool ShowNotifications()
		{
            lock (notifications)
			{
				return notifications.Count > 0;
			}
		}

		/// <summary>
		/// Removes the first entry whose id matches, leaving the loop at once so the list is not
		/// enumerated after the change. The rest are then renumbered. An id that matches nothing
		/// removes nothing but still renumbers the list and clears NotRemove.
		/// </summary>
		public void RemoveNotification(string id)
		{
            if (notifications.Count > 0)
            {
                lock (notifications)
                {
                    foreach (var notification in notifications)
                    {
                        if (notification.NotifyId == id)
                        {
                            notifications.Remove(notification);
                            break;
                        }
                    }
                    var index = 1;
                    foreach (var notification in notifications)
                    {
                        // The remaining items are numbered in order from one; with two left,
                        // they become "1" and "2".
                        notification.NotifyId = (index++).ToString();
                    }

                    RaisePropertyChanged("Notifications");
                    NotRemove = false;
                    ExecuteScriptFunction("getDivSize");
				}
			}
		}

		/// <summary>
		/// Empties the list and reports a count of 0 through the router.
		/// </summary>
		public void CloseNotificationCenter()
		{
            lock (notifications)
			{
				notifications.Clear();
                messageRouter.HandleMessage(new NotificationCenterChangeMessage(true, false, notifications.Count));
            }
		}
        
		/// <summary>
		/// Nothing happens when notifications are switched off in the configuration, and vPad
		/// notifications have their own switch. A new entry's id is the count plus one, so with 2
		/// entries it gets "3". A hide removes the entry whose notification equals the message's
		/// notification under ==.
		/// </summary>
		public void HandleShowNotificationMessage(ShowNotificationMessage msg)
		{
		    if (!FlowBaseConfig.ShowNotifications)
		    {
                return;
		    }
		    if (!FlowBaseConfig.ShowVpadNotifications && msg.notification.NotifyType == NotificationType.vPad)
		    {
                return;
		    }
			log.Debug("ShowNotificationMessage handled:"+msg.notification.message);
			lock (notifications)
			{
				if (msg.show == true)
				{
					var item1 = new NotificationViewModel();
					item1.SetValues((notifications.Count + 1).ToString(), msg.notification, msg.notification.NotifyType.ToString(), msg.notification.Arguments); 
					notifications.Add(item1);
				}
				else
				{
				    var item = FindItem(notifications, p => p.notification == msg.notification);
					if (item != null)
					{
						notifications.Remove(item);
					}
				}
			}
			RaisePropertyChanged("Notifications");
            ExecuteScriptFunction("getDivSize");
		}

        /// <summary>
        /// The size must be an integer string, and the message carries size plus 2, so "3" becomes
        /// 5. Outside a removal the second argument is true only for a positive size. Right after a
        /// removal it is false, and the flag is then set back to true.
        /// </summary>
        public void SetCorrectSize(string size)
        {
            if (NotRemove)
            {
                messageRouter.HandleMessage(int.Parse(size) > 0 ? new NotificationCenterChangeMessage(true, NotRemove, int.Parse(size) + 2) : new NotificationCenterChangeMessage(true, false, int.Parse(size) + 2));
            }
            else
            {
                messageRouter.HandleMessage(new NotificationCenterChangeMessage(true, NotRemove, int.Parse(size) + 2));
                NotRemove = true;
            }
        }

		/// <summary>
		/// Holds the list lock while the caller enumerates, so the list cannot change
		/// mid-enumeration.
		/// </summary>
		public IEnumerable<NotificationViewModel> Notifications
		{
			get
			{
				lock (notifications)
				{
					foreach (var notifi in notifications)
					{
						yield return notifi;
					}
				}
			}

		}
        
		/// <summary>
		/// Returns the first item that satisfies the condition, or default(T), which is null for
		/// entries, when none does.
		/// </summary>
		private T FindItem<T>(IList<T> list, MatchesCondition<T> condition)
		{
			foreach (var item in list)
			{
				if (condition(item))
					return item;
			}
			return default(T);
        }

        private delegate bool MatchesCondition<T>(T item);

        public void Dismiss(String id)
        {
		    RemoveNotification(id);
        }
		
		
        /// <summary>
        /// Only changes the culture of the current thread; no strings are reloaded here.
        /// </summary>
        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(msg.lenguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(msg.lenguage);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            
        }

        public override void Close()
        {
        }
    }
}
