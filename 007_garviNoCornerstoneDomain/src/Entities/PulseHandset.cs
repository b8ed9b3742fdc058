/*
 * Device record that adds a PowerLevel string and an integer Channel to DeviceEntity. Neither has
 * a default of its own, so Channel starts at 0 and PowerLevel at null, and CanEditChannel stays
 * false as inherited.
 */
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Entities {
    public class PulseHandset : DeviceEntity, IPulseHandset {
        private string powerLevel;
        private int channel;

        public PulseHandset() { }

        #region Properties

        public virtual string PowerLevel {
            get { return powerLevel; }
            set { SetProperty("PowerLevel", ref powerLevel, value); }
        }

        public virtual int Channel {
            get { return channel; }
            set { SetProperty("Channel", ref channel, value); }
        }

        #endregion
    }
}
