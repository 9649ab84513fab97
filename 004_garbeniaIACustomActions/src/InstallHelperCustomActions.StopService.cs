/*
 * Custom action that first posts a progress message and then stops every service listed,
 * comma-separated, in IA_STOP_SERVICES. After the list it always stops SystemTrayServiceApp as
 * well.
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
        #region StopService
        [CustomAction]
        public static ActionResult StopService(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return StopServiceImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult StopServiceImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // The progress message is sent before anything is stopped, so it is shown even if
                // the first stop fails.
                InstallerCommon.UpdateProgressMessage(session, "StopService", "", "Stopping Running Services...");

                // Entries are not trimmed, and an empty property gives one empty name. A null
                // value makes Split throw, which the catch logs and rethrows.
                string[] services = session["IA_STOP_SERVICES"].Split(',');

                var garbeniaInstallHelper = new InstallHelper.InstallHelper(log, session);

                foreach (string serviceName in services)
                {
                    garbeniaInstallHelper.StopService(serviceName);
                }

                // This runs after the listed services. If SystemTrayServiceApp is also in
                // IA_STOP_SERVICES, StopService is called for it twice.
                garbeniaInstallHelper.StopService("SystemTrayServiceApp");

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Stopping Services. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
