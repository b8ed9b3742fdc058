/*
 * Holds descriptive facts about the host as strings, built from an XML fragment supplied by the
 * resolved IHostSystemUtility. GetHostSystemInfo wraps that fragment in a HostSystemInfo root
 * element with GenerateXML. Parse then streams through it and copies the text of each recognised
 * element into the matching property. Every property starts as an empty string, so an element
 * absent from the fragment reads as empty rather than null.
 */
using System;
using System.Text;
using garviNo.Cornerstone.Configuration;

namespace SteamPunk.HostSystemUtility
{
    public class HostSystemInfo : IHostSystemInfo
    {
        public string UniqueSystemId { get; set; }

        public string OperatingSystem { get; set; }

        public string SystemExperienceRating { get; set; }

        public string CPU { get; set; }

        public string SystemMemory { get; set; }

        public string InstallDirectory { get; set; }

        public string InstallDrive { get; set; }

        public string NetworkAdapter1 { get; set; }

        public string VideoDisplay1 { get; set; }

        public string VideoDisplay2 { get; set; }

        public string VideoMemory { get; set; }

        public string CompositingManager { get; set; }

        public string LibraryVersions { get; set; }

        /// <summary>
        /// Parse relies on these defaults for any element that never appears in the XML.
        /// </summary>
        public HostSystemInfo()
        {
            this.UniqueSystemId = String.Empty;
            this.OperatingSystem = String.Empty;
            this.SystemExperienceRating = String.Empty;

            this.CPU = String.Empty;
            this.SystemMemory = String.Empty;

            this.InstallDirectory = String.Empty;
            this.InstallDrive = String.Empty;

            this.NetworkAdapter1 = String.Empty;
            this.VideoDisplay1 = String.Empty;
            this.VideoDisplay2 = String.Empty;
            this.VideoMemory = String.Empty;
            this.CompositingManager = String.Empty;
            this.LibraryVersions = String.Empty;
        }

        /// <summary>
        /// Resolves the utility from the application container and re-parses its XML on every call.
        /// The cast always succeeds because Parse constructs a HostSystemInfo.
        /// </summary>
        public static HostSystemInfo GetHostSystemInfo()
        {
            string xml = ApplicationContainer.Instance.
                ResolveConcrete<IHostSystemUtility>().HostSystemInfoXML;
            return (HostSystemInfo)Parse(GenerateXML(xml));
        }

        /// <summary>
        /// The content is inserted as raw markup, not escaped, so a fragment with several sibling
        /// elements becomes one document with a single root. Example:
        /// "&lt;CPU&gt;x&lt;/CPU&gt;&lt;VideoMemory&gt;y&lt;/VideoMemory&gt;" ends up between
        /// HostSystemInfo tags, and an empty string gives an empty root element.
        /// </summary>
        public static string GenerateXML(string newContent)
        {
            StringBuilder xml = new StringBuilder();
            string objectName = typeof(HostSystemInfo).Name;
            xml.Append("<" + objectName + ">");
            xml.Append(newContent);
            xml.Append("</" + objectName + ">");

            return xml.ToString();
        }

        /// <summary>
        /// Reads forward only and ignores nesting: text goes to whichever element opened most
        /// recently, end tags don't clear that name, and unlisted element names are ignored. If an
        /// element repeats, the last text wins. Malformed XML makes Read throw XmlException to the
        /// caller.
        /// </summary>
        public static IHostSystemInfo Parse(string systemInfoXML)
        {
            IHostSystemInfo kbi = new HostSystemInfo();

            // Get the XML document as a stream so we can use the xmlreader object.
            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(
                new System.IO.StringReader(systemInfoXML));
            string currentElementName = "";

            // Read thought the entire xml document using the xml reader.
            while (xmlReader.Read())
            {
                // Get the type of xml node.
                System.Xml.XmlNodeType nType = xmlReader.NodeType;

                switch (nType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // If we have an element name, set it here.
                        currentElementName = xmlReader.Name;
                        break;
                    // Only Text nodes are read, so CDATA sections and whitespace-only nodes leave
                    // the properties unchanged.
                    case System.Xml.XmlNodeType.Text:
                        // If we have a text node, read the text value.
                        switch (currentElementName)
                        {
                            // Element names are matched case-sensitively and must equal the
                            // property names exactly.
                            case "OperatingSystem":
                                kbi.OperatingSystem = xmlReader.Value;
                                break;
                            case "CPU":
                                kbi.CPU = xmlReader.Value;
                                break;
                            case "SystemMemory":
                                kbi.SystemMemory = xmlReader.Value;
                                break;
                            case "InstallDirectory":
                                kbi.InstallDirectory = xmlReader.Value;
                                break;
                            case "InstallDrive":
                                kbi.InstallDrive = xmlReader.Value;
                                break;
                            case "NetworkAdapter1":
                                kbi.NetworkAdapter1 = xmlReader.Value;
                                break;
                            case "VideoDisplay1":
                                kbi.VideoDisplay1 = xmlReader.Value;
                                break;
                            case "VideoDisplay2":
                                kbi.VideoDisplay2 = xmlReader.Value;
                                break;
                            case "VideoMemory":
                                kbi.VideoMemory = xmlReader.Value;
                                break;
                            case "UniqueSystemId":
                                kbi.UniqueSystemId = xmlReader.Value;
                                break;
                            case "SystemExperienceRating":
                                kbi.SystemExperienceRating = xmlReader.Value;
                                break;
                            case "CompositingManager":
                                kbi.CompositingManager = xmlReader.Value;
                                break;
                            case "LibraryVersions":
                                kbi.LibraryVersions = xmlReader.Value;
                                break;
                        }
                        break;
                }
            }

            return kbi;
        }

    }

}
