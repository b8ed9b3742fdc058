/*
 * Settings for one schema generation step: its order, upgrade flag, event stage and starting
 * version.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
    public interface ISchemaGenerationAttributes
    {
        int Order { get; set; }

        bool IsUpgrade { get; set; }
    
        SchemaGenerationEventType SchemaGenerationEvent {get;set;}

		string FromVersion { get; set; }

    }
}
