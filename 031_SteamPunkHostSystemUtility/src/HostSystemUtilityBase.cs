/*
 * Base for host utilities whose system information is an XML fragment, with per-key lookups cached
 * for the object's lifetime.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace SteamPunk.HostSystemUtility
{
    public abstract class HostSystemUtilityBase
    {
        protected string hostSystemInfoXml;

        protected abstract string GetHostSystemInfoAsXML();

        private Dictionary<string, string> properties = new Dictionary<string,string>();

        /// <summary>
        /// Wraps the fragment in a Root element, returns the first child named key and caches its
        /// text. A missing element or a parse error yields null, which isn't cached, so the next
        /// call retries.
        /// </summary>
        protected string GetProperty(string key)
        {
            string result;
            if (properties.TryGetValue(key, out result) == false)
            {
                try
                {
                    result = XDocument.Parse("<Root>" + GetHostSystemInfoAsXML() + "</Root>").Element("Root").Element(key).Value;
                }
                catch
                {
                }
                if (result != null)
                    properties.Add(key, result);
            }

            return result;
        }
    }
}
