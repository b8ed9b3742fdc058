using System;
using System.Net;

namespace garviNo.Cornerstone.Utility
{
    public class TimeableWebClient : WebClient
    {
        #region Constructor

        public TimeableWebClient() { }

        #endregion

        #region Properties

        public int Timeout { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Applies Timeout to every request. The default of 0 keeps the request's own
        /// timeout.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            if (Timeout != 0)
                w.Timeout = Timeout;
            return w;
        }

        #endregion
    }
}
