namespace garviNo.Desktop
{
    using System;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Utility;

    /// <summary>
    /// Logs every exception it is handed; a fatal one is also shown to the user in the platform's
    /// own way.
    /// </summary>
    public abstract class ErrorHandlerBase : IErrorHandler
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ErrorHandlerBase));

        public void HandleException(Exception ex, bool isFatal)
        {
            if (isFatal)
            {
                log.Fatal("Fatal error", ex);
                PresentFatalError(ex.Message);
            }
            else
            {
                log.Error("Unhandled error", ex);
            }
        }

        /// <summary>
        /// Shows the text of a fatal error to the user.
        /// </summary>
        protected abstract void PresentFatalError(string text);
    }
}
