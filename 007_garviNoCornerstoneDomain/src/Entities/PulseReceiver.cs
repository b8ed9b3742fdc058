/*
 * Device record with a Channel that defaults to 21 on a new instance. Its CanEditChannel answer
 * follows connection state: any ConnectionStatus other than NotConnected allows editing.
 */
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Entities {
    public class PulseReceiver : DeviceEntity, IPulseReceiver {
        private int channel;

        public PulseReceiver() { }

        public override void InitializeNewInstance() {
            // Base defaults are set first, including ConnectionStatus NotConnected, so a freshly
            // initialized receiver reports CanEditChannel false until its status changes.
            base.InitializeNewInstance();
            channel = 21;
        }

        #region Properties

        public virtual int Channel {
            get { return channel; }
            set { SetProperty("Channel", ref channel, value); }
        }

        public override bool CanEditChannel {
            get {
                // Every status value except NotConnected returns true.
                if (this.ConnectionStatus != ConnectionStatus.NotConnected) {
                    return true;
                } else {
                    return false;
                }
            }
        }
        #endregion
    }
}
