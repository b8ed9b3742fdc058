using System;
using System.Reflection;

namespace garviNo.Cornerstone.Configuration
{
	public interface IApplicationContainer
	{
		void Reconfigure(Assembly configurationAssembly = null);

		T ResolveConcrete<T>();
		
		void RegisterTypeAsSingleton(Type generalType, Type specificType);
		void RegisterTypeAsSingleton(Type specificType);
		void RegisterInstanceAsSingleton<T>(T instance);
		void RegisterTypeAsNormalInstance(Type generalType, Type specificType);

		/// <summary>
		/// True when the application the ApplicationContainer is running 
		/// within is a client as opposed to a service... or at least 
		/// thats the most sensible single-bit description we can think of.
		/// </summary>
		bool IsClient {get; set;}
	}
}
