/*
 * Abstract base for each plugin's settings; PluginManager toggles IsActive, stores validation
 * status in Results, and XML-serializes concrete subclasses.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace garviNo.PluginFramework
{
    public abstract class PluginUserSettings
    {
        //
        // Constructors
        //
        protected PluginUserSettings() {
        }

		//
		// Properties
		//
		public bool IsActive {
			get; set;
		}

		public string Results {
			get; set;
		}
    }
}
