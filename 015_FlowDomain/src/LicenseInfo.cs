/*
 * Holds a license's identity, validity and usage quotas. SetDefaultTrialValues builds a complete
 * 30-day trial license and applies SetTrialQuotes; the other quota methods adjust limits for
 * expired, premium and normal tiers. The premium and normal methods change only homework downloads
 * and the constructed-question flag, leaving participant and vPad limits as they were.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;

namespace FlowDomain
{
    public class LicenseInfo : Entity
    {
        public LicenseInfo()
        { }

        public DateTime ExpirationDate { get; set; }

        public string LicensedTo { get; set; }

        public string LicenseHardwareId { get; set; }

        public string HostName { get; set; }

        public LicenseType LicenseType { get; set; }

        public LicenseSource LicenseSource { get; set; }
        
        public LicenseProduct LicensedProduct { get; set; }

        public int TrialRemainingDays { get; set; }

        public bool IsValid { get; set; }

        public LicenseStatus Status { get; set; }

        public int MaxParticipants { get; set; }

        public int MaxVpads { get; set; }

        public int MaxHomeworkDownloads { get; set; }

        public bool EnableConstructedQuestionType { get; set; }

        public bool EnableRemoteVpads { get; set; }

        public void SetDefaultTrialValues()
        {
            // The expiry date is the current local time plus TrialRemainingDays, so the day count
            // must be set before AddDays runs.
            this.TrialRemainingDays = 30;
            this.ExpirationDate = DateTime.Now;
            this.ExpirationDate = this.ExpirationDate.AddDays(this.TrialRemainingDays);
            this.SetTrialQuotes();
            this.LicensedProduct = LicenseProduct.Flow;
            this.LicensedTo = "Demo license";
            this.HostName = "Demo license";
            this.LicenseType = LicenseType.Trial;
            this.LicenseSource = LicenseSource.Host;
            this.Status = LicenseStatus.Valid;
            this.IsValid = true;
        }

        public void SetExpiredQuotes()
        {
            // An expired license keeps the high participant cap but allows only 2 vPads and 1
            // homework download.
            this.MaxParticipants = 9999;
            this.MaxVpads = 2;
            this.MaxHomeworkDownloads = 1;
            this.EnableConstructedQuestionType = true;
            this.EnableRemoteVpads = true;
        }

        public void SetTrialQuotes()
        {
            this.MaxParticipants = 9999;
            this.MaxVpads = 40;
            this.MaxHomeworkDownloads = 40;
            this.EnableConstructedQuestionType = true;
            this.EnableRemoteVpads = true;
        }

        public void SetPremiumQuotes()
        {
            // Copies whatever MaxVpads holds at call time, so MaxVpads must be set first; e.g. 25
            // vPads gives 25 homework downloads.
            this.MaxHomeworkDownloads = this.MaxVpads;
            this.EnableConstructedQuestionType = true;
        }

        public void SetNormalQuotes()
        {
            this.MaxHomeworkDownloads = 5;
            this.EnableConstructedQuestionType = false;
        }

    }
}
