using garviNo.Cornerstone.Configuration;

// ApplicationContainer runs AddConfigurationToApplicationContainer of the assemblies that carry this
// attribute (tests/Cornerstone/TestContainerConfiguration.cs). Apply it once per assembly.
[assembly: DependencyInjectionConfigurationAssembly]

// The tests share one ApplicationContainer (and its static constructor); run them one at a time,
// since parallel first use of the container's and entities' type initializers could deadlock.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
