/*
 * Exposes an event that carries an exception. RaiseUsageLogged calls subscribers only when at
 * least one is attached.
 */
using System;

namespace garviNo.Starfish.UsageReporting
{
    public class UsageLogEvents
    {
        public delegate void UsageLoggedHandler(Exception ex);

        public event UsageLoggedHandler OnUsageLogged;

        public void RaiseUsageLogged(Exception ex)
        {
            if (this.OnUsageLogged != null)
                this.OnUsageLogged(ex);
        }
    }
}
