// Stand-in for GoogleAnalyticsTracker.Tracker (analytics service library, not served by any
// registry). Nothing is sent anywhere: every tracking call completes at once and does nothing.
using System.Threading.Tasks;

namespace GoogleAnalyticsTracker
{
    /// <summary>
    /// Accepts page views and events for an account and drops them.
    /// </summary>
    public class Tracker
    {
        public Tracker(string trackingAccount, string trackingDomain, AnalyticsSession analyticsSession)
        {
            TrackingAccount = trackingAccount;
            TrackingDomain = trackingDomain;
            AnalyticsSession = analyticsSession;
        }

        public string TrackingAccount { get; private set; }

        public string TrackingDomain { get; private set; }

        public AnalyticsSession AnalyticsSession { get; private set; }

        public string UserAgent { get; set; }

        public Task TrackEventAsync(string category, string action, string label, int value, object p1, object p2, object p3, object p4)
        {
            return Task.FromResult(0);
        }

        public Task TrackPageViewAsync(string pageTitle, string pageUrl, object p1, object p2, object p3, object p4)
        {
            return Task.FromResult(0);
        }
    }
}
