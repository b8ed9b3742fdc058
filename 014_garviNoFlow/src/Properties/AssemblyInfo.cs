using garviNo.Cornerstone.Configuration;

// ApplicationContainer.Reconfigure runs Configuration.ApplicationConfiguration only in assemblies
// that carry this attribute.
[assembly: DependencyInjectionConfigurationAssembly]
