/*
 * Holds one SQL Server instance. The constructor stores its four arguments unchanged, and private
 * setters keep them fixed after that.
 */
using System.Data.SqlClient;

namespace InstallerCustomActions.Common.Database
{
    public class SqlInstance : ISqlInstance
    {
        public string ServerName { get; private set; }
        public string InstanceName { get; private set; }
        public string IsClustered { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// SqlHelper passes empty or null for unknown clustering and version.
        /// </summary>
        public SqlInstance(string serverName, string instanceName, string isClustered, string version)
        {
            ServerName = serverName;
            InstanceName = instanceName;
            IsClustered = isClustered;
            Version = version;
        }
    }
}
