/*
 * Supplies two read-only database connection strings for callers to open connections with.
 */
namespace FenleZa.LabEQIP.Common.Interfaces
{
    public interface IConnectionStringProvider
    {
        string ConnectionString { get; }
        string NoForeignKeysConnectionString { get; }
    }
}
