namespace garviNo.Cornerstone.InfrastructureUtility
{
    /// <summary>
    /// Builds a SQL Server connection string and checks whether a connection can be opened.
    /// </summary>
    public interface ISqlServerConnectionBuilder
    {
        string BuildConnectionString(string hostName, string instanceName, string port,  string username, string password, string databaseName);
        bool CanConnect();
        string HostName { get; }
        /// <summary>
        /// An int here, although BuildConnectionString takes the port as a string.
        /// </summary>
        int Port { get; }
        string Username { get; }
        string Password { get; }
        string DatabaseName { get; }
    }
}
