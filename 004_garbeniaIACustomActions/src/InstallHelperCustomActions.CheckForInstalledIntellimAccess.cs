/*
 * Custom action that builds an InstallHelper over the wrapped session and calls
 * IsInstalledIntelliMAccessOld. The wrapper stands in for both the log and the session, so the
 * Impl method can be driven directly through the ILog and ISession interfaces.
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
        #region CheckForInstalledIntellimAccess
        [CustomAction]
        public static ActionResult CheckForInstalledIntellimAccess(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return CheckForInstalledIntellimAccessImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult CheckForInstalledIntellimAccessImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);

                // Success depends only on this call returning without an exception, not on any
                // value it returns.
                installHelper.IsInstalledIntelliMAccessOld();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error checking for installed Intellim Access. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
