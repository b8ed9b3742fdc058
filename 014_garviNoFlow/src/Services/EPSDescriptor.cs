/*
 * Parses an XML service list into name/url descriptors, pairing the n-th tns:name element with the
 * n-th tns:url element in document order.
 */
using System.Collections.Generic;
using System.Xml;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// EPS Descriptor class that represents a an EPS service and URL it is associated with
    /// </summary>
    public class EPSDescriptor
    {
        public string name;
        public string url;

        /// <summary>
        /// Returns an empty list when neither tag occurs. LoadXml throws on malformed input, and
        /// that exception reaches the caller.
        /// </summary>
        public static List<EPSDescriptor> parseDescriptor(string xml, string serverURL)
        {

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            var list1 = doc.GetElementsByTagName("tns:name");
            var list2 = doc.GetElementsByTagName("tns:url");

            List<EPSDescriptor> items = new List<EPSDescriptor>();
            EPSDescriptor EPSDesc = null;
            for(int i = 0; i <= list1.Count; i++)
            {
                // Item returns null past the end of a node list, so when the counts differ only
                // matching pairs are kept; for example, 3 names and 2 urls give 2 descriptors.
                if (list1.Item(i) != null && list2.Item(i) != null)
                {
                    EPSDesc = new EPSDescriptor();
                    EPSDesc.name = list1.Item(i).InnerText;
                    EPSDesc.url = list2.Item(i).InnerText;
                    items.Add(EPSDesc);
                }
            }

            return items;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
