/*
 * Custom action that reads INSTALLDIR from the session and passes it to
 * InstallHelper.BackupConfigurationPropertiesXML. The Session is wrapped once, and the wrapper
 * serves as both ILog and ISession for the Impl method, which can therefore run against any pair
 * of those interfaces.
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
        #region Back Up Configuration Propeties XML
        [CustomAction]
        public static ActionResult BackupConfigurationPropertiesXML(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return BackupConfigurationPropertiesXMLImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult BackupConfigurationPropertiesXMLImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installDir = session["INSTALLDIR"];

                // The doubled name selects the InstallHelper class inside the InstallHelper
                // namespace. Inside this namespace the single name InstallHelper binds to the
                // namespace, not to the class.
                var installHelper = new InstallHelper.InstallHelper(log, session);
                installHelper.BackupConfigurationPropertiesXML(installDir);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Backing up Configuration Properties XML. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
