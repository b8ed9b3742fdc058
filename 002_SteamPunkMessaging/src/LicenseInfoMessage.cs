/*
 * Message carrying license and subscription state as flat fields, plus two computed properties:
 * the days left in a trial and whether any student-tablet option is on.
 */
#region Using Directives

using System;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class LicenseInfoMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsRegistered { get; set; }

        public bool IsActivated { get; set; }

        public bool IsValidLicense { get; set; }

        public bool IsTrialMode { get; set; }

        public bool IsAutoUpdateValid { get; set; }

        public string ActivationCode { get; set; }

        public DateTime StartDate { get; set; }

        public bool IsLicenseDonglePresent { get; set; }

        public int MaxConnectedDevices { get; set; }

        public string EditionName { get; set; }

        public bool WebAccessEnabled { get; set; }

        public bool WebAccessIsSubscription { get; set; }

        public bool WebAccessIsTrial { get; set; }

        public DateTime WebAccessExpirationDate { get; set; }

        public bool StudentTabletEnabled { get; set; }

        public bool StudentTabletIsSubscription { get; set; }

        public bool StudentTabletIsTrial { get; set; }

        public DateTime StudentTabletExpirationDate { get; set; }

        public DateTime TrialExpirationDate { get; set; }

        /// <summary>
        /// Zero when not in trial mode; otherwise the time from DateTime.Now to TrialExpirationDate
        /// in days, rounded up. For example, 2.25 days left gives 3, half a day past gives 0, and
        /// 1.5 days past gives -1. The value can change between reads as the clock moves.
        /// </summary>
        public int TrialDaysRemaining
        {
            get
            {
                int daysRemaining = 0;
                if (this.IsTrialMode)
                {
                    daysRemaining = (int)Math.Ceiling(this.TrialExpirationDate.Subtract(DateTime.Now).TotalDays);
                }

                return daysRemaining;
            }
        }

        public bool IsPremiumVersion
        {
            // True if any one of the three student-tablet flags is set, whether the feature is
            // enabled, on trial or on subscription.
            get { return StudentTabletEnabled || StudentTabletIsTrial || StudentTabletIsSubscription; }
        }

        #endregion
    }
}
