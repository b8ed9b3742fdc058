using System;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// This is an attribute that reperesents what to do
    /// on a given database upgrade
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SchemaGenerationMethod : Attribute, ISchemaGenerationAttributes
    {
        // Instance of ISchemaGenerationAttributes
        // which will come from the container
        private ISchemaGenerationAttributes schemaGenerationAttributes;

        /// <summary>
        /// SchemaGenerationMethod Contructor
        /// </summary>
        public SchemaGenerationMethod()
        {
            // The backing instance is resolved when the attribute is constructed. That happens
            // when reflection reads the attribute, so the container must be configured before that
            // point.
            schemaGenerationAttributes = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
        }


        /// <summary>
        /// Represents the order in which build methods will
        /// be invoked
        /// </summary>
        public int Order
        {
            // Every property forwards to the resolved instance. Named arguments in an attribute
            // usage are stored there, not on this object.
            get { return schemaGenerationAttributes.Order;}
            set { schemaGenerationAttributes.Order = value; }
        }

        /// <summary>
        /// Represents whether or not a specified method should be run 
        /// at a database upgrade
        /// </summary>
        public bool IsUpgrade
        {
            // The flag is stored on the resolved instance like the other properties, so its value
            // depends on that instance.
            get { return schemaGenerationAttributes.IsUpgrade; }
            set { schemaGenerationAttributes.IsUpgrade = value; }
        }

        public SchemaGenerationEventType SchemaGenerationEvent
        {
            get { return schemaGenerationAttributes.SchemaGenerationEvent; }
            set { schemaGenerationAttributes.SchemaGenerationEvent = value; }
        }

        /// <summary>
        /// This value is stored as a string and forwarded without any parsing or validation.
        /// </summary>
        public string FromVersion
        {
            get { return schemaGenerationAttributes.FromVersion; }
            set { schemaGenerationAttributes.FromVersion = value; }
        }
    }
}
