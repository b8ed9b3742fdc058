/*
 * Field widget kinds; PluginManager refreshes choices for OneOfMany and ManyOfMany fields.
 */
namespace garviNo.PluginFramework
{
	public enum UIType
	{
		TextBox,
		Password,
		Checkbox,
		OneOfMany,
		ManyOfMany,
	}
}
