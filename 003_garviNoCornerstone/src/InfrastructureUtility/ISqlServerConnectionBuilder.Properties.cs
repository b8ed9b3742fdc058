/*
 * Declares read-only SQL Server connection parts on a partial interface, with the port as an
 * integer.
 */
namespace garviNo.Cornerstone.InfrastructureUtility
{
    public partial interface ISqlServerConnectionBuilder
    {
        string HostName { get; }
        int Port { get; }
        string Username { get; }
        string Password { get; }
        string DatabaseName { get; }
    }
}
