/*
 * Device record extending DeviceEntity with a PowerLevel string routed through SetProperty;
 * nothing initializes it, so it is null on a new instance.
 */
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Entities {
    public class MobiKwikLearnerEntity : DeviceEntity, IMobiKwikLearnerEntity {
        private string powerLevel;

        public MobiKwikLearnerEntity() { }

        #region Properties

        public virtual string PowerLevel {
            get { return powerLevel; }
            set { SetProperty("PowerLevel", ref powerLevel, value); }
        }

        #endregion
    }
}
