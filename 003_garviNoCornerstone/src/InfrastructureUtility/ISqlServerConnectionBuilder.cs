using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.InfrastructureUtility
{
	/// <summary>
	/// Callers validate, then build, then call CanConnect on the same instance, because CanConnect
	/// uses the string stored by the last build.
	/// </summary>
	public partial interface ISqlServerConnectionBuilder
	{
		/// <summary>
		/// Checks the provided values to verify they are capable of connecting to a SQL server.
		/// </summary>
		/// <param name="hostName">Host name of the SQL server.</param>
		/// <param name="instanceName">Instance name (leave empty for default instance).</param>
		/// <param name="sqlPort">SQL port... the port on which the SQL server will accept new connections. default = 1433.</param>
		/// <param name="username">Username for login.</param>
		/// <param name="password">Password for login.</param>
		/// <param name="databaseName">The database with which to connect.</param>
		/// <returns>Instance of ValidationResult containing any errors or warnings.</returns>
		ValidationResult ValidateConnectionString(string hostName, string instanceName, string sqlPort, string username, string password, string databaseName);

		/// <summary>
		/// Builds the connection string.
		/// </summary>
		/// <param name="hostName">Host name of the SQL server.</param>
		/// <param name="instanceName">Instance name (leave empty for default instance).</param>
		/// <param name="port">SQL port... the port on which the SQL server will accept new connections.</param>
		/// <param name="username">Username for login.</param>
		/// <param name="password">Password for login.</param>
		/// <param name="databaseName">The database with which to connect.</param>
		/// <exception cref="ValidationException">Thrown when data doesn't validate.</exception>
		/// <returns>Connection string to use to connect to SQL server.</returns>
		string BuildConnectionString(string hostName, string instanceName, string port, string username, string password, string databaseName);

		/// <summary>
		/// Checks the connection.
		/// </summary>
		/// <exception cref="ValidationException">Thrown when connection can't be opened.</exception>
		/// <returns>True if connection was made. False if for any reason this can't return true then an exception is thrown.</returns>
		bool CanConnect();
	}
}
