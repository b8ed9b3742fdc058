// Stand-in for Spinnaker.Core.BrowserBridge (outside MVVM-to-HTML library): binds one view model to
// one HTML view shown in a web view. ShowView renders the view file from the views folder into
// defaultRenderPath with the library's client script and opens it; once the page has loaded, the
// view model (with its nested view models and lists) goes to the page as JSON, and every later
// property change, collection change and ExecuteScriptFunction call follows as a script. The page's
// messages ("spinnaker:<n>:{json}", set as the document title) become view-model method calls
// ({"call":"Path.Method","args":[...]}) and property sets ({"set":"Path.Property","value":...}).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Spinnaker.Core
{
    public abstract class BrowserBridge
    {
        /// <summary>The folder the views are rendered into before they are opened.</summary>
        public static string defaultRenderPath;

        public const string MessagePrefix = "spinnaker:";

        private const int MaxDepth = 10;

        private static readonly string[] SkippedNamespaces = { "System.Drawing", "System.Reflection", "System.Threading", "System.Resources", "System.IO", "Gtk", "Gdk", "GLib", "NHibernate", "log4net" };

        private readonly object _sync = new object();
        private readonly Dictionary<object, string> _nodes = new Dictionary<object, string>(new ReferenceComparer());

        public ViewModel ViewModel { get; private set; }

        public string View { get; private set; }

        /// <summary>The address of the rendered view that was opened.</summary>
        public string PageUri { get; private set; }

        public bool PageLoaded { get; private set; }

        public void ShowView(string viewName, ViewModel viewModel)
        {
            lock (_sync)
            {
                UnbindUnder(null);
                ViewModel = viewModel;
                View = viewName;
                PageLoaded = false;
            }
            PageUri = new Uri(Render(viewName)).AbsoluteUri;
            SpinnakerConfiguration.Log(SpinnakerLogLevel.DEBUG, "Showing " + viewName + " for " + viewModel.GetType().Name + " from " + PageUri);
            OpenPage(PageUri);
        }

        protected abstract void OpenPage(string uri);

        protected abstract void SendScript(string script);

        /// <summary>The page has loaded: the whole view model goes to it, then the page's ready handler runs.</summary>
        protected void OnPageLoaded()
        {
            JToken model;
            lock (_sync)
            {
                UnbindUnder(null);
                model = Walk(ViewModel, string.Empty, true);
                PageLoaded = true;
            }
            SendScript("spinnaker.load(" + model.ToString(Formatting.None) + ");");
        }

        /// <summary>A title set by the page; titles without the message prefix are not messages.</summary>
        protected void OnPageMessage(string title)
        {
            if (title == null || !title.StartsWith(MessagePrefix, StringComparison.Ordinal))
            {
                return;
            }
            string body = title.Substring(MessagePrefix.Length);
            int colon = body.IndexOf(':');
            if (colon >= 0 && !body.StartsWith("{", StringComparison.Ordinal))
            {
                body = body.Substring(colon + 1);
            }
            try
            {
                JObject message = JObject.Parse(body);
                if (message["call"] != null)
                {
                    JArray args = message["args"] as JArray ?? new JArray();
                    Call((string)message["call"], args.ToArray());
                }
                else if (message["set"] != null)
                {
                    Set((string)message["set"], message["value"]);
                }
                else
                {
                    SpinnakerConfiguration.Log(SpinnakerLogLevel.WARNING, "Unknown page message: " + body);
                }
            }
            catch (Exception ex)
            {
                SpinnakerConfiguration.Log(SpinnakerLogLevel.ERROR, "Page message failed: " + body, ex is TargetInvocationException ? ex.InnerException : ex);
            }
        }

        private string Render(string viewName)
        {
            string source = Path.Combine(SpinnakerConfiguration.CurrentConfig.ViewsFolder, viewName);
            string html = File.ReadAllText(source);
            string folder = defaultRenderPath ?? Path.GetTempPath();
            Directory.CreateDirectory(folder);
            string head = "<base href=\"" + new Uri(Path.GetDirectoryName(Path.GetFullPath(source)) + Path.DirectorySeparatorChar).AbsoluteUri + "\">"
                + "<script>" + ClientScript() + "</script>";
            Match match = Regex.Match(html, "<head[^>]*>", RegexOptions.IgnoreCase);
            html = match.Success ? html.Insert(match.Index + match.Length, head) : head + html;
            string rendered = Path.Combine(folder, viewName);
            File.WriteAllText(rendered, html);
            return rendered;
        }

        private static string ClientScript()
        {
            using (Stream stream = typeof(BrowserBridge).Assembly.GetManifestResourceStream("Spinnaker.Core.spinnaker.js"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        #region Page to view model

        private void Call(string path, JToken[] args)
        {
            string member;
            object owner = Resolve(path, out member);
            foreach (MethodInfo method in owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == member))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (args.Length > parameters.Length || args.Length < parameters.Count(p => !p.IsOptional))
                {
                    continue;
                }
                object[] values = new object[parameters.Length];
                bool converted = true;
                for (int i = 0; i < parameters.Length && converted; i++)
                {
                    values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType, out converted) : parameters[i].DefaultValue;
                }
                if (converted)
                {
                    SpinnakerConfiguration.Log(SpinnakerLogLevel.TRACE, "Page calls " + path);
                    method.Invoke(owner, values);
                    return;
                }
            }
            throw new MissingMethodException(owner.GetType().Name, member + " with " + args.Length + " argument(s)");
        }

        private void Set(string path, JToken value)
        {
            string member;
            object owner = Resolve(path, out member);
            PropertyInfo property = FindProperty(owner.GetType(), member);
            if (property == null || !property.CanWrite)
            {
                throw new MissingMemberException(owner.GetType().Name, member);
            }
            bool converted;
            object converted_value = Convert(value, property.PropertyType, out converted);
            if (!converted)
            {
                throw new FormatException("Cannot set " + path + " to " + value);
            }
            SpinnakerConfiguration.Log(SpinnakerLogLevel.TRACE, "Page sets " + path);
            INotifyPropertyChanged target = owner as INotifyPropertyChanged;
            if (target != null)
            {
                SpinnakerConfiguration.CurrentConfig.PropertyChangeHandler(target, () => property.SetValue(owner, converted_value, null));
            }
            else
            {
                property.SetValue(owner, converted_value, null);
            }
        }

        /// <summary>Walks "A.B.3.C" from the view model; returns the owner of the last name.</summary>
        private object Resolve(string path, out string member)
        {
            string[] names = path.Split('.');
            object owner = ViewModel;
            for (int i = 0; i < names.Length - 1; i++)
            {
                owner = Child(owner, names[i]);
                if (owner == null)
                {
                    throw new NullReferenceException(string.Join(".", names, 0, i + 1) + " is null");
                }
            }
            member = names[names.Length - 1];
            return owner;
        }

        private static object Child(object owner, string name)
        {
            int index;
            if (int.TryParse(name, out index) && owner is IEnumerable && !(owner is string))
            {
                IList list = owner as IList;
                return list != null ? list[index] : ((IEnumerable)owner).Cast<object>().ElementAt(index);
            }
            PropertyInfo property = FindProperty(owner.GetType(), name);
            if (property == null)
            {
                throw new MissingMemberException(owner.GetType().Name, name);
            }
            return property.GetValue(owner, null);
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
        }

        private static object Convert(JToken token, Type type, out bool converted)
        {
            converted = true;
            try
            {
                if (type == typeof(string) && token.Type != JTokenType.String && token.Type != JTokenType.Null)
                {
                    return token.ToString(Formatting.None);
                }
                return token.ToObject(type);
            }
            catch (Exception)
            {
                converted = false;
                return null;
            }
        }

        #endregion

        #region View model to page

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string path;
            lock (_sync)
            {
                if (!PageLoaded || !_nodes.TryGetValue(sender, out path))
                {
                    return;
                }
            }
            PropertyInfo property = string.IsNullOrEmpty(e.PropertyName) ? null : FindProperty(sender.GetType(), e.PropertyName);
            if (property == null || property.GetIndexParameters().Length > 0)
            {
                return;
            }
            string childPath = Join(path, e.PropertyName);
            JToken json = null;
            SpinnakerConfiguration.CurrentConfig.PropertyChangeHandler((INotifyPropertyChanged)sender, () =>
            {
                object value = Read(property, sender);
                lock (_sync)
                {
                    UnbindUnder(childPath);
                    json = Walk(value, childPath, true);
                }
            });
            SendScript("spinnaker.update(" + JsonConvert.ToString(childPath) + "," + json.ToString(Formatting.None) + ");");
        }

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            string path;
            JToken json;
            lock (_sync)
            {
                if (!PageLoaded || !_nodes.TryGetValue(sender, out path))
                {
                    return;
                }
                UnbindUnder(path);
                json = Walk(sender, path, true);
            }
            SendScript("spinnaker.update(" + JsonConvert.ToString(path) + "," + json.ToString(Formatting.None) + ");");
        }

        private void HandleScriptFunction(ViewModel source, string functionName, object[] args)
        {
            if (!PageLoaded)
            {
                SpinnakerConfiguration.Log(SpinnakerLogLevel.DEBUG, View + " is not loaded; script function " + functionName + " not called");
                return;
            }
            string arguments = string.Join(",", args.Select(a => Walk(a, null, false).ToString(Formatting.None)));
            SendScript("spinnaker.invoke(" + JsonConvert.ToString(functionName) + ",[" + arguments + "]);");
        }

        /// <summary>The JSON form of a value; with bind, every object that reports changes is watched under its path.</summary>
        private JToken Walk(object value, string path, bool bind)
        {
            return Walk(value, path, bind, 0, new HashSet<object>(new ReferenceComparer()));
        }

        private JToken Walk(object value, string path, bool bind, int depth, HashSet<object> onPath)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            Type type = value.GetType();
            if (value is string || type.IsPrimitive || value is decimal || value is DateTime)
            {
                return new JValue(value);
            }
            if (type.IsEnum || value is Guid || value is TimeSpan || value is DateTimeOffset || value is Uri)
            {
                return new JValue(value.ToString());
            }
            if (depth >= MaxDepth || onPath.Contains(value) || value is Delegate || value is Type
                || SkippedNamespaces.Any(n => type.Namespace != null && (type.Namespace == n || type.Namespace.StartsWith(n + "."))))
            {
                return JValue.CreateNull();
            }
            if (bind)
            {
                Bind(value, path);
            }
            onPath.Add(value);
            JToken result;
            if (value is IDictionary)
            {
                JObject map = new JObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    string key = System.Convert.ToString(entry.Key);
                    map[key] = Walk(entry.Value, Join(path, key), bind, depth + 1, onPath);
                }
                result = map;
            }
            else if (value is IEnumerable)
            {
                JArray list = new JArray();
                int index = 0;
                foreach (object item in (IEnumerable)value)
                {
                    list.Add(Walk(item, Join(path, index.ToString()), bind, depth + 1, onPath));
                    index++;
                }
                result = list;
            }
            else
            {
                JObject map = new JObject();
                Action fill = () =>
                {
                    foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (property.CanRead && property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null)
                        {
                            map[property.Name] = Walk(Read(property, value), Join(path, property.Name), bind, depth + 1, onPath);
                        }
                    }
                };
                INotifyPropertyChanged notifying = value as INotifyPropertyChanged;
                if (notifying != null && SpinnakerConfiguration.CurrentConfig != null)
                {
                    SpinnakerConfiguration.CurrentConfig.PropertyChangeHandler(notifying, fill);
                }
                else
                {
                    fill();
                }
                result = map;
            }
            onPath.Remove(value);
            return result;
        }

        private static object Read(PropertyInfo property, object owner)
        {
            try
            {
                return property.GetValue(owner, null);
            }
            catch (Exception ex)
            {
                SpinnakerConfiguration.Log(SpinnakerLogLevel.TRACE, "Cannot read " + owner.GetType().Name + "." + property.Name, ex);
                return null;
            }
        }

        private void Bind(object value, string path)
        {
            if (path == null || _nodes.ContainsKey(value) || !(value is INotifyPropertyChanged || value is INotifyCollectionChanged))
            {
                return;
            }
            _nodes[value] = path;
            // A collection's own Count and Item[] changes come with its CollectionChanged.
            if (value is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)value).CollectionChanged += HandleCollectionChanged;
            }
            else if (value is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)value).PropertyChanged += HandlePropertyChanged;
            }
            if (value is ViewModel)
            {
                ((ViewModel)value).ScriptFunctionRequested += HandleScriptFunction;
            }
        }

        /// <summary>Stops watching the objects at path and below it (all of them for null).</summary>
        private void UnbindUnder(string path)
        {
            foreach (KeyValuePair<object, string> node in _nodes.ToList())
            {
                if (path == null || node.Value == path || node.Value.StartsWith(path + ".", StringComparison.Ordinal))
                {
                    _nodes.Remove(node.Key);
                    if (node.Key is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)node.Key).PropertyChanged -= HandlePropertyChanged;
                    }
                    if (node.Key is INotifyCollectionChanged)
                    {
                        ((INotifyCollectionChanged)node.Key).CollectionChanged -= HandleCollectionChanged;
                    }
                    if (node.Key is ViewModel)
                    {
                        ((ViewModel)node.Key).ScriptFunctionRequested -= HandleScriptFunction;
                    }
                }
            }
        }

        private static string Join(string path, string name)
        {
            if (path == null)
            {
                return null;
            }
            return path.Length == 0 ? name : path + "." + name;
        }

        #endregion

        private class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
