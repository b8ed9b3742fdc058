/*
 * Holds one field's label, required flag, UI type, length limits, property name and value, carried
 * in the field lists of PluginOptionsMessage and AvailablePluginsMessage.
 */
using System;

namespace garviNo.PluginFramework {
	public class PluginDataField {
		public String Label { get; set; }
		public Boolean IsRequired { get; set; }
		public UIType UIType { get; set; }
		public Int32 MinLength { get; set; }
		public Int32 MaxLength { get; set; }
		public String PropertyName { get; set; }
		public Object Value { get; set; }
	}
}
