/*
 * Custom action that creates an InstallHelper from the wrapped session and runs its
 * CheckForSQLServer method. Success is returned whenever that call completes without throwing.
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
        #region CheckForSQLServer
        [CustomAction]
        public static ActionResult CheckForSQLServer(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return CheckForSQLServerImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult CheckForSQLServerImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                installHelper.CheckForSQLServer();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                // The exception is logged with its full text and then rethrown unchanged, so the
                // failure still propagates out of the custom action.
                log.ErrorFormat("Error Checking for SQL Server. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
