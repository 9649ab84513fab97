using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Sql;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using Garbenia.EAC.Utilities;
using log4net;
using Microsoft.Win32;

namespace InstallerCustomActions.Common.Database
{
    /// <summary>
    /// Finds database server instances on one machine, chosen once at construction. A null or empty
    /// list means none were found or the lookup failed.
    /// </summary>
    public class SqlHelper : ISqlHelper
    {
        private readonly ILog _log;
        private readonly IMachineInfo _machineInfo;
        private readonly IProcessAdapter _processAdapter;
        private readonly string _machineName;

        private const string MsSqlServicePrefix = "mssql$";
        private const string SqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        private const string SqlBrowserService = "SQLBrowser";
        private const string LocalServer = "(local)";

        private const string ServerNameField = "ServerName";
        private const string InstanceNameField = "InstanceName";
        private const string IsClusteredField = "IsClustered";
        private const string VersionField = "Version";

        /// <summary>
        /// Constructor for SqlHelper
        /// To use: 
        /// - pass in a log
        /// - pass in a MachineInfo object, use universal container and just resolve it.
        /// </summary>
        /// <param name="log">log4net log</param>
        /// <param name="machineInfo">resolve this with the universal container</param>
        /// <param name="processAdapter">resolve this with universal container</param>
        /// <param name="machineName">Machine to check</param>
        public SqlHelper(ILog log, IMachineInfo machineInfo, IProcessAdapter processAdapter, string machineName)
        {
            _log = log;
            _machineInfo = machineInfo;
            _processAdapter = processAdapter;
            // "(local)", null or blank becomes the COMPUTERNAME value, so later lookups and
            // filters compare against a real host name.
            _machineName = ParseMachineName(machineName);
        }

        /// <summary>
        /// This function will try to find the SQL instances using 3 methods, if the first 
        /// method does not turn up a list of SQL instances it tries to use the next method.
        /// - check if the sql browser is running to get a list of sql instances
        ///   - if there is an error getting the list, or the list is empty, we try
        /// - check if there are any SQL services by name running.
        /// - check the registry on the local machine
        /// 
        /// If noting is returned from all 3 methods then the machine does not have SQL installed.
        /// </summary>
        /// <returns></returns>
        public IList<ISqlInstance> GetSqlInstances()
        {
            var instances = new List<ISqlInstance>();
            // An error in one search is logged and the next search runs (Search); an error outside
            // the searches ends the lookup with whatever was collected before it.
            try
            {
                // the machine we want to check is the local machine
                if (IsLocalMachine())
                {
                    _log.Info("searching for SQL Server instances on the local machine.");
                    // Both checks are needed: the service must be installed and a process named
                    // SQLBrowser must be running. Otherwise the network enumeration is skipped.
                    if (new Garbenia.EAC.Utilities.ServiceController(_log, _machineInfo).IsServiceInstalled(SqlBrowserService) && IsSqlBrowserRunning())
                    {
                        _log.Info("searching for database instances using SQL Browser service");
                        instances.AddRange(Search(GetSqlInstancesUsingSqlBrowserService));
                    }

                    // Each method is tried only when the previous one found nothing, so results
                    // are never merged across methods.
                    if (instances.Any())
                    {
                        return instances;
                    }

                    // if nothing is returned try the service name
                    _log.Info("searching for database instances in the services list");
                    instances.AddRange(Search(GetSqlInstancesUsingServiceName));

                    if (instances.Any())
                    {
                        return instances;
                    }

                    // if nothing is returned then try and query the machines registry
                    _log.Info("searching for database instances using the Registry");
                    instances.AddRange(Search(GetSqlInstancesFromRegistry));
                }
                else
                {
                    // the machine we are checking is a remote machine
                    _log.InfoFormat("searching for SQL Server instances on {0} using SQL Browser service", _machineName);
                    // A remote machine is never checked through the registry, because that lookup
                    // reads the local machine's registry only.
                    instances.AddRange(Search(GetSqlInstancesUsingSqlBrowserService));

                    if (instances.Any())
                    {
                        return instances;
                    }
                    
                    _log.InfoFormat("searching for SQL Server instances on {0} by ServiceName", _machineName);
                    instances.AddRange(Search(GetSqlInstancesUsingServiceName));
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("unable to get list of SQL instances: {0}", ex);
            }

            return instances;
        }

        /// <summary>
        /// Runs one search; an error in it is logged and counts as nothing found.
        /// </summary>
        private IEnumerable<ISqlInstance> Search(Func<IEnumerable<ISqlInstance>> search)
        {
            try
            {
                return search();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("unable to get list of SQL instances: {0}", ex);
                return new List<ISqlInstance>();
            }
        }

        /// <summary>
        /// Gets a list of SQL instances on a machine using SQL Browser and looping
        /// through the returned datatable.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ISqlInstance> GetSqlInstancesUsingSqlBrowserService()
        {
            // This enumerates every instance visible on the network, which can be slow, and then
            // keeps only the rows for this machine.
            DataTable table = SqlDataSourceEnumerator.Instance.GetDataSources();

            // Single quotes are doubled so that a machine name containing one cannot break the
            // DataTable filter expression.
            var filter = string.Format("{0} = '{1}'", ServerNameField, (_machineName ?? string.Empty).Replace("'", "''"));
            DataRow[] results = table.Select(filter);

            var items = new List<ISqlInstance>();

            foreach (DataRow row in results)
            {
                var sqlInstance = new SqlInstance(
                    row.Field<string>(ServerNameField),
                    row.Field<string>(InstanceNameField),
                    row.Field<string>(IsClusteredField),
                    row.Field<string>(VersionField));

                items.Add(sqlInstance);
            }

            return items;
        }

        /// <summary>
        /// Gets a list of SQL instances installed on a machine,
        /// requires the target machine to be running services locally
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ISqlInstance> GetSqlInstancesUsingServiceName()
        {
            var items = new List<ISqlInstance>();

            // This relies on an extension on the log that returns services on the machine whose
            // names carry the "mssql$" prefix. The default instance has no such prefix, so it is
            // not listed here.
            IEnumerable<IServiceController> services = _log.GetServices(_machineName, MsSqlServicePrefix);
            foreach (IServiceController service in services)
            {
                var serviceName = ParseServiceName(service.ServiceName);
                // The registry path is built from the upper-cased, prefix-stripped service name.
                // The registry read is the local machine's, so a remote instance's version is
                // left unknown (empty).
                string version = IsLocalMachine() ? GetSqlVersionFromRegistry(serviceName.ToUpper()) : string.Empty;
                // Instances found by service name have an empty IsClustered value, because
                // services carry no clustering information.
                items.Add(new SqlInstance(_machineName, serviceName, string.Empty, version));
            }

            return items;
        }

        /// <summary>
        /// Parses a service name to return just the instance name
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        private string ParseServiceName(string serviceName)
        {
            // The name is lower-cased before the prefix is removed, so the instance name comes
            // back lower case. For example, "MSSQL$SQLEXPRESS" becomes "sqlexpress".
            string parsed = serviceName.ToLower().Replace(MsSqlServicePrefix, string.Empty).Trim();
            _log.DebugFormat("parsed {0} to {1}", serviceName, parsed);

            return parsed;
        }

        /// <summary>
        /// Returns a list of SQL instances installed on the local machine
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ISqlInstance> GetSqlInstancesFromRegistry()
        {
            var items = new List<ISqlInstance>();

            RegistryView registryView = RegistryView.Default;

            // if the OS is 64bits use the 64-bit registry view
            if (_machineInfo.GetProcessorArchitecture() == Garbenia.EAC.Utilities.OSArchitecture.Win64)
            {
                registryView = RegistryView.Registry64;
            }

            // This assumes InstalledInstances is a multi-string value. A missing or differently
            // typed value throws, and Search handles it.
            var instances = (string[]) _machineInfo.GetLocalMachineRegValue(SqlKey, @"InstalledInstances", registryView);
            foreach (string instance in instances)
            {
                var version = GetSqlVersionFromRegistry(instance);
                // Registry results have a null IsClustered, while service results have an empty
                // string.
                var item = new SqlInstance(_machineName, instance, null, version);
                items.Add(item);
            }
            
            return items;
        }

        /// <summary>
        /// Get the version from the registry
        /// </summary>
        /// <param name="instanceName">Instance name</param>
        /// <returns></returns>
        private string GetSqlVersionFromRegistry(string instanceName)
        {
            // For example, instance "SQLEXPRESS" gives the path SOFTWARE\Microsoft\Microsoft SQL
            // Server\SQLEXPRESS\MSSQLServer\CurrentVersion.
            string regKey = SqlKey + string.Format(@"\{0}\MSSQLServer\CurrentVersion", instanceName);
            string regValue = _machineInfo.GetLocalMachineRegValue(regKey, "CurrentVersion");

            // The text "undefined" and blank values are both treated as an unknown version, which
            // is returned as an empty string.
            if (regValue == "undefined" || string.IsNullOrWhiteSpace(regValue))
            {
                regValue = string.Empty;
            }

            return regValue;
        }

        /// <summary>
        /// Parse the machine name, set it to local if local is passed in or a blank string
        /// </summary>
        /// <param name="machineName"></param>
        /// <returns></returns>
        private string ParseMachineName(string machineName)
        {
            if (machineName == LocalServer || string.IsNullOrWhiteSpace(machineName))
            {
                machineName = Environment.GetEnvironmentVariable("COMPUTERNAME");
            }

            return machineName;
        }

        /// <summary>
        /// Checks if SQL browser is running.
        /// </summary>
        /// <returns></returns>
        private bool IsSqlBrowserRunning()
        {
            Process[] results = _processAdapter.GetProcessesByName(SqlBrowserService);
            bool running = results != null && results.Any();
            foreach (Process process in results ?? new Process[0])
            {
                process.Dispose();
            }
            return running;
        }

        /// <summary>
        /// Checks if the _machineName is the local machine
        /// </summary>
        /// <returns></returns>
        private bool IsLocalMachine()
        {
            string local = Environment.GetEnvironmentVariable("COMPUTERNAME");
            if (local == null) return false;
            // The comparison ignores case. If COMPUTERNAME is unset, the machine is always treated
            // as remote.
            return _machineName == LocalServer || _machineName.ToLower() == local.ToLower();
        }
    }
}
