using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.InfrastructureUtility
{
	public class SqlServerConnectionBuilder : ISqlServerConnectionBuilder
	{
		/// <summary>
		/// Resolved once per instance, so the container needs ILogManager registered before one is
		/// created.
		/// </summary>
		private ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SqlServerConnectionBuilder));

		private const int defaultSqlPort = 1433;

		private string hostName;
		private string instanceName;
		private string databaseName;
		private string username;
		private string password;
		private int port;

		private string connectionString;

		public SqlServerConnectionBuilder()
		{
		}

		/// <summary>
		/// Collects all errors instead of stopping at the first one. A null host or instance name
		/// throws inside the try and is reported as "Unknown error".
		/// </summary>
		public ValidationResult ValidateConnectionString(string hostName, string instanceName, string sqlPort, string username, string password, string databaseName)
		{
			ValidationResult vr = new ValidationResult();

			try
			{
				// fail if any arg is empty
				if (String.IsNullOrEmpty(hostName))
				{
					vr.AddError("HostName", "Host name cannot be empty");
				}
				if (String.IsNullOrEmpty(username))
				{
					vr.AddError("Username", "Username cannot be empty");
				}
				if (String.IsNullOrEmpty(password))
				{
					vr.AddError("Password", "Password cannot be empty");
				}
				if (String.IsNullOrEmpty(databaseName))
				{
					vr.AddError("DatabaseName", "Database name cannot be empty");
				}

				// fail if hostname has a space, semi colon, or backslash
				if (hostName.Contains(" "))
				{
					vr.AddError("HostName", "Host name cannot contain spaces");
				}
				if (hostName.Contains(";"))
				{
					vr.AddError("HostName", "Host name cannot contain semi colons");
				}
				if (hostName.Contains("\\"))
				{
					vr.AddError("HostName", "Host name cannot contain backslashes");
				}

				// fail if instance name has a space or semi colon
				if (instanceName.Trim().Contains(" "))
				{
					vr.AddError("InstanceName", "Instance name cannot contain spaces");
				}
				if (instanceName.Contains(";"))
				{
					vr.AddError("InstanceName", "Instance name cannot contain semi colons");
				}
				if (instanceName.Contains("\\"))
				{
					vr.AddError("InstanceName", "Instance name cannot contain backslashes");
				}

				// fail if port isn't a number or isn't between 1 and 65535
				int intPort;
				// When parsing fails, intPort is 0, so the range check below also adds a second
				// error for the same port.
				if (!int.TryParse(sqlPort, out intPort))
				{
					vr.AddError("Port", "The specified port is illegal because it is not a number");
				}

				if (intPort < 1 || intPort > 65535)
				{
					vr.AddError("Port", "The specified port is illegal because the Sql Server port must be between 1 and 65,535 (inclusive)");
				}
			}
			catch (Exception ex)
			{
				log.Error("Logical problem with validation attempt", ex);
				vr.AddError(String.Empty, "Unknown error");
			}

			return vr;
		}

		/// <summary>
		/// Builds the connection string.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		public void BuildConnectionString(string connectionString)
		{
			// find the host name
			Regex rx = new Regex("Data Source=[^;]*", RegexOptions.IgnoreCase);
			Match m = rx.Match(connectionString);
			hostName = m.Value;
			// strip off the key
			hostName = hostName.Substring(hostName.IndexOf("=") + 1);
			// handle the port
			if (hostName.Contains(","))
			{
				// port is specified
				string portString = hostName.Substring(hostName.IndexOf(",") + 1);
				port = Int32.Parse(portString);
			}
			else
			{
				// use the default port
				port = defaultSqlPort;
			}
			// handle the instance name
			if (hostName.Contains("\\"))
			{
				// For "srv\\inst,1500" this gives host "srv", instance "inst" and port 1500.
				instanceName = hostName;
				hostName = hostName.Substring(0, hostName.IndexOf("\\"));

				instanceName = instanceName.Substring(instanceName.IndexOf("\\") + 1);
				if (instanceName.Contains(","))
				{
					instanceName = instanceName.Substring(0, instanceName.IndexOf(","));
				}
			}
			else
			{
				instanceName = String.Empty;
			}
			// remove the port from the host name if needed
			if (hostName.Contains(","))
			{
				hostName = hostName.Substring(0, hostName.IndexOf(","));
			}

			// find the database name
			rx = new Regex("Initial Catalog=[^;]*", RegexOptions.IgnoreCase);
			m = rx.Match(connectionString);
			databaseName = m.Value;
			// strip off the key
			databaseName = databaseName.Substring(databaseName.IndexOf("=") + 1);

			// find the username
			rx = new Regex("User Id=[^;]*", RegexOptions.IgnoreCase);
			m = rx.Match(connectionString);
			username = m.Value;
			// strip off the key
			username = username.Substring(username.IndexOf("=") + 1);

			// find the password
			rx = new Regex("Password=[^;]*", RegexOptions.IgnoreCase);
			m = rx.Match(connectionString);
			password = m.Value;
			// strip off the key
			password = password.Substring(password.IndexOf("=") + 1);
		}

		public string BuildConnectionString(string hostName, string instanceName, string sqlPort, string username, string password, string databaseName)
		{
			// reject the request if it fails validation
			ValidationResult vr = ValidateConnectionString(hostName, instanceName, sqlPort, username, password, databaseName);
			if (vr.Errors.Count > 0)
			{
				throw new ValidationException(vr);
			}

			// build the connection string (and store the data values)
			connectionString = String.Empty;

			int.TryParse(sqlPort, out port);
			this.hostName = hostName;
			this.instanceName = instanceName;
			this.username = username;
			this.password = password;
			this.databaseName = databaseName;

			// The placeholders are always replaced below. For example, host "db", instance "x" and
			// port 1500 give "Data Source=db\\x,1500;...".
			connectionString = "Data Source=" + hostName + "_@INSTANCENAME@__@TCPPORT@_;Initial Catalog=" + QuoteValue(databaseName) + ";User Id=" + QuoteValue(username) + ";Password=" + QuoteValue(password);

			// just remove the instance name structure if no instance name was specified
			if (String.IsNullOrEmpty(instanceName))
			{
				connectionString = connectionString.Replace("_@INSTANCENAME@_", String.Empty);
			}
			else
			{
				connectionString = connectionString.Replace("_@INSTANCENAME@_", "\\" + instanceName);
			}

			// just remove the port structure if the default SQL port was specified
			if (port == defaultSqlPort)
			{
				connectionString = connectionString.Replace("_@TCPPORT@_", String.Empty);
			}
			else
			{
				string portSection = string.Format(",{0}", port);
				connectionString = connectionString.Replace("_@TCPPORT@_", portSection);
			}

			return connectionString;
		}

		/// <summary>
		/// Wraps a connection string value in double quotes when it holds characters that would
		/// otherwise end the value or change how it is read.
		/// </summary>
		private static string QuoteValue(string value)
		{
			if (value.Contains(";") || value.Contains("'") || value.Contains("\"") || value.Trim() != value)
			{
				return "\"" + value.Replace("\"", "\"\"") + "\"";
			}
			return value;
		}

		/// <summary>
		/// Uses the string from the last six-argument BuildConnectionString call. Returns true or
		/// throws, and never returns false.
		/// </summary>
		public bool CanConnect()
		{
			bool result = false;

			try
			{
				using (SqlConnection conn = new SqlConnection(this.connectionString))
				{
					conn.Open();
					result = true;
				}
			}
			catch (Exception ex)
			{
				log.Warn("Attempt to use a connection string failed. This might be normal due to a bad connection string entered by a user.", ex);
				ValidationResult vr = new ValidationResult();
				vr.AddError(String.Empty, ex.GetBaseException().Message);
				throw new ValidationException(vr);
			}

			return result;
		}

		public string HostName { get { return this.hostName; } }

		public string InstanceName { get { return this.instanceName; } }

		public int Port { get { return this.port; } }

		public string Username { get { return this.username; } }

		public string Password { get { return this.password; } }

		public string DatabaseName { get { return this.databaseName; } }
	}
}
