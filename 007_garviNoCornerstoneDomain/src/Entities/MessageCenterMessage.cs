/*
 * Message-center record holding a message type, an update version string, an expiry date and a
 * new/read flag, each routed through SetProperty except HardwareDescription, which is a plain
 * auto-property.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities {
    public class MessageCenterMessage : Entity, IMessageCenterMessage {
        private MessageCenterMessageType messageType;
        private string updateVersion;
        private DateTime expiryDate;
        /// <summary>
        /// A message starts as new; this field initializer is its only default, since the class has
        /// no InitializeNewInstance override.
        /// </summary>
        private bool isNew = true;

        public MessageCenterMessage() { }

        /// <summary>
        /// Auto-property: assignments here skip SetProperty, unlike every other property in the
        /// class.
        /// </summary>
        public virtual string HardwareDescription { get; set; }

        #region Properties

        public virtual MessageCenterMessageType MessageType {
            get { return messageType; }
            set { SetProperty("MessageType", ref messageType, value); }
        }

        public virtual string UpdateVersion {
            get { return updateVersion; }
            set { SetProperty("UpdateVersion", ref updateVersion, value); }
        }
        /// <summary>
        /// With no initializer, ExpiryDate is DateTime.MinValue until assigned.
        /// </summary>
        public virtual DateTime ExpiryDate {
            get { return expiryDate; }
            set { SetProperty("ExpiryDate", ref expiryDate, value); }
        }

        public virtual bool IsNew {
            get { return isNew; }
            set { SetProperty("IsNew", ref isNew, value); }
        }

        #endregion
    }
}
