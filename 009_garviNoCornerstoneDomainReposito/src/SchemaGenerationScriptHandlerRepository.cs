/*
 * Runs the pre- and post-schema-generation SQL scripts for both fresh generation and upgrade, each
 * entry point matched to its event and upgrade flag by its SchemaGenerationMethod attribute. Every
 * entry point resolves the native database support from the application container and passes it a
 * script file name together with a T-SQL prefix. The nested ScriptParameterGenerator builds that
 * prefix: it first picks a source of application properties, then its ToString declares
 * @CurrentDatabaseVersion and @IsUpgrade so the script can branch on them.
 */
using System;
using System.Data.SqlClient;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Schema generation handler repository for sqlserver scripted additions to the schema
    /// </summary>
    public class SchemaGenerationScriptHandlerRepository 
    {
        /// <summary>
        /// Run the pre generation schema script
        /// </summary>
        [SchemaGenerationMethod(Order = 1, SchemaGenerationEvent = SchemaGenerationEventType.PreSchemaGeneration)]
        public static void RunPreGenSchemaScript()
        {
            // On the generation path, the parameters come from the container-resolved properties,
            // with no version lookup.
            ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().ExecuteScript("PreGenSchemaCommands.sql", ScriptParameterGenerator.GenerateParameters().ToString());
        }

        /// <summary>
        /// Run the pre upgrade schema script
        /// </summary>
        [SchemaGenerationMethod(Order = 1,
                         IsUpgrade = true,
                         SchemaGenerationEvent = SchemaGenerationEventType.PreSchemaGeneration)]
        public static void RunPreUpgradeSchemaScript()
        {
            const bool isUpgrade = true;

            // Passing true makes the generator take its properties from DomainApplication's
            // version information instead of the container instance.
            ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().ExecuteScript("PreGenSchemaCommands.sql", ScriptParameterGenerator.GenerateParameters(isUpgrade).ToString());
        }

        /// <summary>
        /// Run the post generation schema script 
        /// </summary>
        [SchemaGenerationMethod(Order = 3000, SchemaGenerationEvent = SchemaGenerationEventType.PostSchemaGeneration)]
        public static void RunPostGenSchemaScript()
        {
            ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().ExecuteScript("PostGenSchemaCommands.sql", ScriptParameterGenerator.GenerateParameters().ToString());
        }

        /// <summary>
        /// Run the post upgrade schema script
        /// </summary>
        [SchemaGenerationMethod(Order = 3000,
                         IsUpgrade = true,
                         SchemaGenerationEvent = SchemaGenerationEventType.PostSchemaGeneration)]
        public static void RunPostUpgradeSchemaScript()
        {
            const bool isUpgrade = true;
            // This uses the same script file as the post-generation path; only the source of the
            // declared values differs.
            ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().ExecuteScript("PostGenSchemaCommands.sql", ScriptParameterGenerator.GenerateParameters(isUpgrade).ToString());
        }

        class ScriptParameterGenerator
        {
            public IApplicationProperties ApplicationProperties { get; set; }

            public static ScriptParameterGenerator GenerateParameters()
            {
                return GenerateParameters(false);
            }

            public static ScriptParameterGenerator GenerateParameters(bool isUpgrade)
            {
                return new ScriptParameterGenerator {ApplicationProperties = MakeApplicationProperties(isUpgrade)};
            }

            private static IApplicationProperties MakeApplicationProperties(bool isUpgrade)
            {
                var properties = ApplicationContainer.Instance.ResolveConcrete<IApplicationProperties>();

                // For upgrades, the container instance is replaced by the result of
                // DomainApplication's version lookup.
                if (isUpgrade)
                {
                    properties = DomainApplication.GetCornerstoneVersionInformation();
                }
                
                return properties;
            }

            public override string ToString()
            {

                // The @IsUpgrade bit comes from DatabaseNeedsUpdate on the chosen properties, not
                // from the isUpgrade argument, so a call without the upgrade flag can still emit
                // 1.
                int isUpgrade = ApplicationProperties.DatabaseNeedsUpdate() ? 1 : 0;

                string retVal = string.Format("DECLARE @CurrentDatabaseVersion as varchar(30);\nSET @CurrentDatabaseVersion = '{0}';\n", 
                                              (ApplicationProperties.DatabaseVersion ?? string.Empty).Replace("'", "''"));
                retVal += string.Format("DECLARE @IsUpgrade as Bit;\nSET @IsUpgrade = {0};\n", isUpgrade);


                // This text is passed as the scriptParameters argument; SqlServerHibernateSupport
                // places it before the file contents, so both variables are declared before the
                // script uses them.
                return retVal;
            }
        }
    }
}
