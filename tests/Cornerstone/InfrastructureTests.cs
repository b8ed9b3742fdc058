/*
 * Covers InfrastructureSettings and SqlServerConnectionBuilder. A settings file is saved and
 * loaded back, with a default filled in and the address normalized. Connection strings are built
 * from their parts and parsed back into them. Bad values throw one ValidationException that
 * collects every error, grouped by field.
 */
using System.IO;
using garviNo.Cornerstone.InfrastructureUtility;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Cornerstone
{
    public class InfrastructureTests
    {
        [Fact]
        public void SettingsFileSavesAndLoads()
        {
            // The filename is set through the type, so it is shared by every
            // InfrastructureSettings, and it must be set before Load or Save. The GUID keeps each
            // run on its own file, and the finally block deletes it even when an assertion fails.
            string filename = Path.Combine(Path.GetTempPath(), "InfrastructureSettings." + System.Guid.NewGuid().ToString("N") + ".v2.config");
            InfrastructureSettings.InfrastructureSettingsFilename = filename;
            try
            {
                // Load gives null while the file does not exist yet.
                Assert.Null(InfrastructureSettings.Load());

                InfrastructureSettings settings = new InfrastructureSettings();
                settings.DatabaseHostName = "127.0.0.1";
                settings.DatabaseName = "Cornerstone";
                settings.WebServerAddresses = new System.Collections.Generic.List<string> { "http://127.0.0.1:8080" };
                settings.Save();

                InfrastructureSettings loaded = InfrastructureSettings.Load();
                Assert.Equal("127.0.0.1", loaded.DatabaseHostName);
                Assert.Equal("Cornerstone", loaded.DatabaseName);
                // DatabasePort was never set, yet it comes back as 1433.
                Assert.Equal("1433", loaded.DatabasePort);
                // The address gains a trailing slash on its way through Save and Load.
                Assert.Equal(new[] { "http://127.0.0.1:8080/" }, loaded.WebServerAddresses);
            }
            finally
            {
                File.Delete(filename);
            }
        }

        [Fact]
        public void SqlServerConnectionStringIsBuiltAndReadBack()
        {
            SqlServerConnectionBuilder builder = new SqlServerConnectionBuilder();
            string connectionString = builder.BuildConnectionString("127.0.0.1", "Class", "1500", "teacher", "secret", "Cornerstone");
            // Host, instance and port are joined as host\instance,port in Data Source.
            Assert.Equal(@"Data Source=127.0.0.1\Class,1500;Initial Catalog=Cornerstone;User Id=teacher;Password=secret", connectionString);
            // With an empty instance and port 1433, Data Source is the bare host, so neither the
            // backslash nor the port appears.
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Cornerstone;User Id=teacher;Password=secret",
                builder.BuildConnectionString("127.0.0.1", "", "1433", "teacher", "secret", "Cornerstone"));

            SqlServerConnectionBuilder reader = new SqlServerConnectionBuilder();
            // The one-argument overload parses an existing string back into HostName,
            // InstanceName, Port and DatabaseName, with Port as an int.
            reader.BuildConnectionString(connectionString);
            Assert.Equal("127.0.0.1", reader.HostName);
            Assert.Equal("Class", reader.InstanceName);
            Assert.Equal(1500, reader.Port);
            Assert.Equal("Cornerstone", reader.DatabaseName);
        }

        [Fact]
        public void InvalidConnectionValuesAreRejectedWithEveryError()
        {
            SqlServerConnectionBuilder builder = new SqlServerConnectionBuilder();
            ValidationException refused = Assert.Throws<ValidationException>(() => builder.BuildConnectionString("my host", "", "port", "", "secret", "Cornerstone"));
            // Every failing field is reported in one exception, and the keys are compared as a
            // sequence, so the order Username, HostName, Port is part of what is checked.
            Assert.Equal(new[] { "Username", "HostName", "Port" }, refused.ValidationResult.Errors.Keys);
            // The single value "port" produces two separate errors under Port.
            Assert.Equal(2, refused.ValidationResult.Errors["Port"].Count);
        }
    }
}
