/*
 * Custom action that reads INSTALLDIR from the session and passes it to
 * InstallHelper.SaveInstallDir. The wrapper serves as both the log and the session.
 */
using System;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using garbenia.IA.InstallHelper;
using Microsoft.Deployment.WindowsInstaller;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region SaveInstallDir
        [CustomAction]
        public static ActionResult SaveInstallDir(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return SaveInstallDirImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult SaveInstallDirImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // The value is read as it stands, with no check for empty or null, so whatever
                // INSTALLDIR holds at this point is what gets passed on.
                var installDir = session["INSTALLDIR"];

                var installHelper = new InstallHelper.InstallHelper(log, session);
                installHelper.SaveInstallDir(installDir);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error saving Install Directory. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
