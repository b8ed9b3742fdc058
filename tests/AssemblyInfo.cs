using garviNo.Cornerstone.Configuration;

// ApplicationContainer runs AddConfigurationToApplicationContainer of the assemblies that carry this
// attribute (tests/Cornerstone/TestContainerConfiguration.cs). Apply it once per assembly.
[assembly: DependencyInjectionConfigurationAssembly]
