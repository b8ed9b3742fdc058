/*
 * Declares one handler that receives an exception and whether it is fatal.
 */
namespace garviNo.Desktop
{
    using System;

    public interface IErrorHandler
    {
        void HandleException(Exception ex, bool isFatal);
    }
}
