/*
 * Lets code report a logged exception by calling RaiseErrorLogged, which forwards it to any
 * OnErrorLogged subscribers.
 */
using System;

namespace garviNo.Cornerstone.Utility
{
    public class LogEvents : ILogEvents
    {
        public delegate void ErrorLoggedHandler(Exception ex);
        public event ErrorLoggedHandler OnErrorLogged;

        public void RaiseErrorLogged(Exception ex)
        {
            if (OnErrorLogged != null)
            { 
                OnErrorLogged(ex);
            }
        }
    }
}
