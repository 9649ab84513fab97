/*
 * Custom action that calls InstallHelper.GetInstalledSQLInstanceForCustomInstall and stores the
 * result in SQL_SERVER_CB. It is kept separate from the plain GetInstalledSQLInstance action,
 * which writes SQL_SERVER instead.
 */
using System;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using Microsoft.Deployment.WindowsInstaller;
using garbenia.IA.InstallHelper;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region GerSQLServerInstanceForCustomModeInstall
        [CustomAction]
        public static ActionResult GetSQLServerInstanceForCustomModeInstall(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return GetSQLServerInstanceForCustomModeInstallImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult GetSQLServerInstanceForCustomModeInstallImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // This overwrites any value SQL_SERVER_CB already holds, and it only happens if
                // the helper call returns without an exception.
                session["SQL_SERVER_CB"] = installHelper.GetInstalledSQLInstanceForCustomInstall();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Getting SQL Instance for Custom Install. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
