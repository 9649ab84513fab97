/*
 * Custom action that reads INSTALLDIR and passes it to InstallHelper.UpdateSQL. The wrapped
 * session serves as both the log and the property source, and any exception is logged and then
 * rethrown.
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
        #region UpdateSQL
        [CustomAction]
        public static ActionResult UpdateSQL(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return UpdateSQLImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult UpdateSQLImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // INSTALLDIR is read as the session holds it at this point, without any check for
                // an empty value.
                var installDir = session["INSTALLDIR"];

                var installHelper = new InstallHelper.InstallHelper(log, session);
                installHelper.UpdateSQL(installDir);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Updating the SQL Script. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
