/*
 * Declares a notification surface that exposes icon identifiers for info, warning, virtual pad on
 * and off, hardware and raised-hand states, plus ShowMessage overloads. Each overload adds one
 * more parameter: duration, icon, type, time, then optional arguments and info. HideMessage
 * removes a shown NotificationMessage.
 */
using FlowDomain;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace garviNo.Flow.Services
{
    interface INotificationCenter
    {
        string INFO_ICON { get; }
        string WARN_ICON { get; }
        string VPAD_ON_ICON { get; }
        string VPAD_OFF_ICON { get; }
        string HARDWARE_ICON { get; }
        string RISE_HAND_ICON { get; }
        void ShowMessage(string message);
        void ShowMessage(string message, int duration);
        void ShowMessage(string message, int duration, string iconURL);
        void ShowMessage(string message, int duration, string iconURL, NotificationType type);
        void ShowMessage(string message, int duration, string iconURL, NotificationType type, int time, List<string> arguments = null, string info = "");
        void HideMessage(NotificationMessage nm);

    }
}
