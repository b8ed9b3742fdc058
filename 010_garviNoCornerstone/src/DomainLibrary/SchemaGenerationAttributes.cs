/*
 * Holds the settings for one schema generation step. The defaults are a non-upgrade, in-process
 * event of order 0 from version 0.0.0.0.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
    public class SchemaGenerationAttributes : ISchemaGenerationAttributes
    {
        public SchemaGenerationAttributes()
        {
            IsUpgrade = false;
            SchemaGenerationEvent = SchemaGenerationEventType.InProcess;
            FromVersion = "0.0.0.0";
            Order = 0;
        }

        public int Order { get; set; }

        public bool IsUpgrade { get; set; }

        public SchemaGenerationEventType SchemaGenerationEvent { get; set; }

        public string FromVersion { get; set; }
    }
}
