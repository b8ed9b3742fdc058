using System.Reflection;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// When defining an implementation of IApplication you'll
	/// want to give it a non-default constructor so the platform
	/// custom bits (and applications) can register object creation
	/// overrides with ApplicationContainer.
	/// </summary>
	public interface IApplication
	{
		string ShortInternalName { get; }

		void Start();

		void StartServices();
        
        void EnqueueDeferredErrorMessage(string title, string message);
        
        IPlatformHost PlatformHost { get; set; }
        
        string CurrentUsageContextKey { get; }

	    void ConfigureSpinnaker();

	    string CurrentUsageContextValue { get; }
        
        string GetMacAddress();
		
		int MaxStudentsInSession { get; }
		
		Assembly PlatformSupportAssembly { get; set; }
		
		Assembly PlatformConfigurationAssembly { get; set; }

	}
}
