using System;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// Attribute to set on plugin user settings properties
	/// to control the UI of the properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
    public class PluginUIAttribute : Attribute
    {
		//
		// Constructors
		//
		public PluginUIAttribute() : base() {
		}

		//
		// Properties
		//
		public int Order {
			// Order is not read by the plugin manager when it builds fields.
			get; set;
		}

		public string Name {
			get; set;
		}

		private string label = "";
		public string Label {
			get {
				// Label is used as a resource key. If no resource is found, the raw label is
				// returned.
				string localized = Cornerstone.Domain.DomainStrings.ResourceManager
					.GetString(label, System.Globalization.CultureInfo.CurrentCulture);
				if (null == localized)
					localized = label;
				return localized;
			}
			set {
				label = value;
			}
		}

		public bool IsRequired {
			get; set;
		}

		public UIType UIType {
			get; set;
		}

		/// <summary>
		/// MinLength represents the minimum length in characters of a plugin
		/// settings string property field value.
		/// </summary>
		public int MinLength {
			get; set;
		}

		/// <summary>
		/// MaxLength represents the maximum length in characters of
		/// a string property value.
		/// </summary>
		public int MaxLength {
			get; set;
		}
    }
}
