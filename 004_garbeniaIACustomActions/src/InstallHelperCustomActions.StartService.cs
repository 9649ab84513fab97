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
        #region StartService
        [CustomAction]
        public static ActionResult StartService(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return StartServiceImpl(wrapper, wrapper);
        }
        #endregion

        /// <summary>
        /// Custom action that reads a comma-separated list of service names from IA_START_SERVICES
        /// and starts each one through InstallHelper.StartService, in list order.
        /// </summary>
        public static ActionResult StartServiceImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // Names are not trimmed, and an empty property still yields one empty name. A null
                // property makes Split throw, and that exception is logged and rethrown by the
                // catch below.
                string[] services = session["IA_START_SERVICES"].Split(',');

                var garbeniaInstallHelper = new InstallHelper.InstallHelper(log, session);

                foreach (string serviceName in services)
                {
                    // If one service fails to start, the loop stops, and services later in the
                    // list are not attempted.
                    garbeniaInstallHelper.StartService(serviceName);
                }

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Starting Services. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
