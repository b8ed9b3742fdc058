using System;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// This attribute is a class attribute to indicate that a given assembly
	/// will have one or more dependency injection configuration methods in it.  
	/// One or more types in this assembly will have a public static method named
	/// AddConfigurationToApplicationContainer or AddTypeRegistrationsToApplicationContainer.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class DependencyInjectionConfigurationAssembly : Attribute
	{
		public DependencyInjectionConfigurationAssembly()
		{
		}
	}
}
