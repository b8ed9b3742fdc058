using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Spinnaker.Core;
using WebKit;

namespace Tests.TestBuilder
{
    /// <summary>
    /// A view of the TestBuilder shown in the stand-in web view through the Spinnaker bridge, as
    /// the windows show it. The user's clicks and typing reach the view model as the page's
    /// messages do; a message the bridge cannot carry out fails the test.
    /// </summary>
    public sealed class CorePage
    {
        private static readonly object sync = new object();
        private static bool gtkStarted;
        [ThreadStatic] private static List<string> errors;

        private readonly WebView view;
        private int messages;

        public CorePage(string viewName, ViewModel viewModel)
        {
            lock (sync)
            {
                if (!gtkStarted)
                {
                    Gtk.Application.Init();
                    Action<SpinnakerLogLevel, string, Exception> logged = SpinnakerConfiguration.CurrentConfig.LogHandler;
                    SpinnakerConfiguration.CurrentConfig.LogHandler = (level, text, ex) =>
                    {
                        if (level >= SpinnakerLogLevel.ERROR && errors != null)
                        {
                            errors.Add(text + ": " + (ex == null ? string.Empty : ex.Message));
                        }
                        if (logged != null)
                        {
                            logged(level, text, ex);
                        }
                    };
                    gtkStarted = true;
                }
            }
            view = new WebView();
            SpinnakerConfiguration.CurrentConfig.CreateBrowserBridge(view).ShowView(viewName, viewModel);
        }

        /// <summary>The page calls a view-model method, e.g. "MainContainterViewModel.AddQuestion".</summary>
        public void Call(string path, params object[] args)
        {
            Send(new { call = path, args = args });
        }

        /// <summary>The page sets a bound property, e.g. "TestPropsVM.TestName".</summary>
        public void Set(string path, object value)
        {
            Send(new { set = path, value = value });
        }

        /// <summary>Sets a property the view model may refuse; returns the refusal, or null.</summary>
        public string TrySet(string path, object value)
        {
            errors = new List<string>();
            try
            {
                view.RaisePageTitle(BrowserBridge.MessagePrefix + (++messages) + ":" + JsonConvert.SerializeObject(new { set = path, value = value }));
                return errors.Count == 0 ? null : string.Join("; ", errors);
            }
            finally
            {
                errors = null;
            }
        }

        private void Send(object message)
        {
            errors = new List<string>();
            try
            {
                view.RaisePageTitle(BrowserBridge.MessagePrefix + (++messages) + ":" + JsonConvert.SerializeObject(message));
                if (errors.Count > 0)
                {
                    throw new InvalidOperationException("The page's message failed: " + string.Join("; ", errors));
                }
            }
            finally
            {
                errors = null;
            }
        }
    }
}
