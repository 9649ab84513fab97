/*
 * Read-only view of one SQL Server instance, every field a string.
 */
namespace InstallerCustomActions.Common.Database
{
    public interface ISqlInstance
    {
        string ServerName { get; }
        string InstanceName { get; }
        string IsClustered { get; }
        string Version { get; }
    }
}
