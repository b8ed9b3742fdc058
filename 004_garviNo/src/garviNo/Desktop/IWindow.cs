/*
 * Declares window operations: show, hide, title, navigating to a URL with a completion callback,
 * progress display, running script, refresh, and bitmap display with a dirty rectangle.
 */
namespace garviNo.Desktop
{
    using System;
    using System.Drawing;

    public interface IWindow
    {
        void ShowWindow();
        void HideWindow();
        void SetTitle(string title);
        void SetUrl(string url, Action navigationCompleteHandler);

        void ShowIndeterminateProgress(bool show, string text);

        void ExecuteJavascript(string script);

        void Refresh();

        void Display(Bitmap bitmapToDisplay, Rectangle dirtyRect);
    }
}
