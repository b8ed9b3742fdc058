/*
 * Declares callback-based hooks for loading a question's background image and fetching a response
 * image as a string.
 */
using System;

namespace garviNo.Flow.Services
{
    public interface IExport
    {
        void LoadBackgroundImage(FlowDomain.FlowQuestion q, Action callback);
        void BackgroundImageLoaded();
        void GetResponseImage(FlowDomain.FlowResponse r, Action<String> callback);
    }
}
