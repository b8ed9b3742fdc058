/*
 * Plain data describing a plugin to the UI: vendor, names, description and two bitmaps.
 * PluginManager writes LargeLogo and SmallLogo to PNG files and passes Name and ShortName along in
 * its messages.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;

using System.Drawing;

namespace garviNo.PluginFramework
{
    /// <summary>
    /// Summary description of a plugin provided to the UI.
    /// </summary>
    public class PluginManifest
    {
        public PluginManifest()
        {
        }

        //
        // Properties
        //
        public string Vendor {
            get; set;
        }
        public string Name {
            get; set;
        }
        public string ShortName {
            get; set;
        }
        public string Description {
            get; set;
        }
        public Bitmap LargeLogo {
            get; set;
        }
        public Bitmap SmallLogo {
            get; set;
        }
    }
}
