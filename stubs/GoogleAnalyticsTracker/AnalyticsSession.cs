// Stand-in for GoogleAnalyticsTracker.AnalyticsSession (analytics service library, not served by
// any registry). It only keeps the visitor id a subclass reports.
using System;

namespace GoogleAnalyticsTracker
{
    /// <summary>
    /// The visitor a tracker reports for; subclasses choose the visitor id.
    /// </summary>
    public class AnalyticsSession
    {
        private readonly string _visitorId = Guid.NewGuid().ToString("N");

        protected virtual string GetUniqueVisitorId()
        {
            return _visitorId;
        }
    }
}
