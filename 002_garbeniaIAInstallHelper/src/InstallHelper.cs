using System;
using System.Collections.Generic;
using InstallerCustomActions.Common;
using log4net;

namespace garbenia.IA.InstallHelper
{
    // SKELETON: to be written (issue 5).
    public class InstallHelper
    {
        private readonly ILog _log;
        private readonly ISession _session;

        public InstallHelper(ILog log, ISession session)
        {
            _log = log;
            _session = session;
        }

        public void BackupConfigurationPropertiesXML(string installDir)
        {
            throw new NotImplementedException();
        }

        public void SaveInstallDir(string installDir)
        {
            throw new NotImplementedException();
        }

        public string GetInstalledSQLInstance()
        {
            throw new NotImplementedException();
        }

        public string GetInstalledSQLInstanceForCustomInstall()
        {
            throw new NotImplementedException();
        }

        public string GetReportServerInstance()
        {
            throw new NotImplementedException();
        }

        public string GetReportServerUrl()
        {
            throw new NotImplementedException();
        }

        public List<string> GetInstalledLocalSQLIntanceList()
        {
            throw new NotImplementedException();
        }

        public void CheckForSQLServer()
        {
            throw new NotImplementedException();
        }

        public void UpdateSQL(string installDir)
        {
            throw new NotImplementedException();
        }

        public bool IsInstalledIntelliMAccessOld()
        {
            throw new NotImplementedException();
        }

        public void LaunchGetCrossGradeLicense()
        {
            throw new NotImplementedException();
        }

        public void ConfigureApplicationPools(string appPool)
        {
            throw new NotImplementedException();
        }

        public void RemoveApplicationPool(string appPool)
        {
            throw new NotImplementedException();
        }

        public void RecycleApplicationPool(string appPool)
        {
            throw new NotImplementedException();
        }

        public void StopApplicationPool(string appPool)
        {
            throw new NotImplementedException();
        }

        public void RemoveIISApplicationfromApplicationPool(ILog log, string appPool)
        {
            throw new NotImplementedException();
        }

        public void IISRestart()
        {
            throw new NotImplementedException();
        }

        public void StartService(string serviceName)
        {
            throw new NotImplementedException();
        }

        public void StopService(string serviceName)
        {
            throw new NotImplementedException();
        }

        public void ShowPrequisitesDialog()
        {
            throw new NotImplementedException();
        }
    }
}
