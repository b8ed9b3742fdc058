/*
 * Describes one message-center entry: its kind, an expiry date, a new flag, and strings for an
 * update version and a hardware description.
 */
using System;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IMessageCenterMessage : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        MessageCenterMessageType MessageType { get; set; }
        string UpdateVersion { get; set; }
        DateTime ExpiryDate { get; set; }
        bool IsNew { get; set; }
        string HardwareDescription { get; set; }

    }
}
