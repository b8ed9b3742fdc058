using garviNo.Cornerstone.DomainLibrary;

// The schema generation and initialization methods of the entities and repositories are looked
// up in assemblies carrying this attribute.
[assembly: EntityAssembly]
