/*
 * Builds notification messages, sends them through the message router to be shown, and then starts
 * a background task that sends a matching hide message once the duration has passed. The shorter
 * ShowMessage overloads fill in the info icon, a five-second default duration, the Others type and
 * the current second of the day, then forward to the full overload. The constructor sends one
 * change message when the instance is created, before any notification is shown. The show and hide
 * messages carry the same notification object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using System.Resources;



namespace garviNo.Flow.Services
{
    class FlowNotificationCenter : INotificationCenter
    {
        /// <summary>
        /// A single logger is shared by all instances of the class.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(FlowNotificationCenter));

        /// <summary>
        /// Field initializers run before the constructor body, so the router is already resolved
        /// when the constructor sends its first message.
        /// </summary>
        IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));


        /// <summary>
        /// The constructor sends synchronously through HandleMessage, while notifications below are
        /// sent with the async or scheduled calls.
        /// </summary>
        public FlowNotificationCenter() {
            //initialize the Notification Center on the C# side
            messageRouter.HandleMessage(new NotificationCenterChangeMessage(false, false, 0));
        }

        /// <summary>
        /// The duration is in seconds, because the hide task sleeps 1000 * duration milliseconds,
        /// so 5 gives 5000 ms.
        /// </summary>
        private const int DEFAULT_DURATION = 5;
        public string INFO_ICON {
            get { return "img/notifications/bulb_sm.png"; }
        }

        public string WARN_ICON {
            get { return "img/notifications/notice.png"; }
        }

        public string VPAD_ON_ICON
        {
            get { return "img/notifications/vpad_sm.png"; }
        }

        public string VPAD_OFF_ICON
        {
            get { return "img/notifications/vpad_off_sm.png"; }
        }

        public string HARDWARE_ICON
        {
            get { return "img/notifications/notifi_Hardware.png"; }
        }

        public string RISE_HAND_ICON {
            get { return "img/notifications/rise_hand.png"; }
        }

        public void ShowMessage(string message) {
            ShowMessage(message, DEFAULT_DURATION);
        }

        public void ShowMessage(string message, int duration) {
            // The time stamp is whole seconds since midnight; at 13:30:15 it is 48615, and the
            // full overload turns it back into a TimeSpan.
            ShowMessage(message, duration, INFO_ICON, FlowDomain.NotificationType.Others, (int)DateTime.Now.TimeOfDay.TotalSeconds);
        }

        public void ShowMessage(string message, int duration, string iconURL) {
            ShowMessage(message, duration, iconURL, FlowDomain.NotificationType.Others, (int)DateTime.Now.TimeOfDay.TotalSeconds);
        }

        public void ShowMessage(string message, int duration, string iconURL, FlowDomain.NotificationType type) {
            ShowMessage(message, duration, iconURL, type, (int)DateTime.Now.TimeOfDay.TotalSeconds);
        }


        /// <summary>
        /// The arguments and info values are stored on the notification as given, so a null
        /// arguments list stays null.
        /// </summary>
        public void ShowMessage(string message, int duration, string iconURL, FlowDomain.NotificationType type, int time, List<string> arguments = null, string info = "")
        {
            log.Debug("Showing message:" + message);
            FlowDomain.NotificationMessage nm = new FlowDomain.NotificationMessage();
            nm.message = message;
            nm.Arguments = arguments;
            nm.duration = duration;
            nm.iconURL = iconURL;
            nm.NotifyType = type;
            nm.time = new TimeSpan(0, 0, time);
            nm.info = info;
            ShowNotificationMessage snm = new ShowNotificationMessage();
            snm.notification = nm;
            snm.show = true;

            // The message key "main_error_blocked_file" is the only one whose show is handed to
            // the scheduler with a 300 delay instead of being sent at once.
            if (message != "main_error_blocked_file")
            {
                messageRouter.HandleAsyncMessage(snm);
                Action<object> action = (object obj) =>
                {
                    // The lambda uses the captured nm rather than the task state, and it blocks
                    // its thread with Thread.Sleep for the whole duration.
                    Thread.Sleep(1000 * nm.duration);
                    HideMessage(nm);
                };

                Task t1 = new Task(action, nm);
                t1.Start();
            }
            else {
                messageRouter.HandleScheduledMessage(snm,300);
                Action<object> action = (object obj) =>
                {
                    // The sleep adds 300 ms to match the delay given to the scheduler, so with the
                    // default duration it lasts 5300 ms.
                    Thread.Sleep(1000 * nm.duration + 300);
                    HideMessage(nm);
                };

                Task t2 = new Task(action, nm);
                t2.Start();
            }
        }

        /// <summary>
        /// The hide message is built the same way as the show message, with show set to false and
        /// the same notification object.
        /// </summary>
        public void HideMessage(FlowDomain.NotificationMessage nm)
        {
            ShowNotificationMessage snm = new ShowNotificationMessage();
            snm.notification = nm;
            snm.show = false;
            messageRouter.HandleAsyncMessage(snm);
        }
    }
}
