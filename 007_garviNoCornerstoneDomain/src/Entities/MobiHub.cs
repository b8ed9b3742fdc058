/*
 * Device record that adds an integer Channel to DeviceEntity; Channel starts at 0 because, unlike
 * PulseReceiver, this class has no InitializeNewInstance override.
 */
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Entities {
    public class MobiHub : DeviceEntity, IMobiHub {
        private int channel;

        public MobiHub() { }

        #region Properties

        public virtual int Channel {
            get { return channel; }
            set { SetProperty("Channel", ref channel, value); }
        }

        #endregion
    }
}
