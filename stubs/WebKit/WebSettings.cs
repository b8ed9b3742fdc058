// Stand-in for webkit-sharp's WebKit.WebSettings (the settings object of a WebKitGTK 1.x web view).
// It keeps the settings set by their property names (e.g. "enable_default_context_menu"); nothing
// renders, so they change nothing.
using System.Collections.Generic;

namespace WebKit
{
    public class WebSettings
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public WebSettings()
        {
        }

        /// <summary>The value set under a property name ('-' and '_' are the same), or null.</summary>
        public object GetSetting(string name)
        {
            object value;
            return _values.TryGetValue(name.Replace('-', '_'), out value) ? value : null;
        }

        protected void SetProperty(string name, GLib.Value value)
        {
            _values[name.Replace('-', '_')] = value.Val;
        }
    }
}
