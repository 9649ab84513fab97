/*
 * Windows Installer custom action that reads INSTALLDIR from the session and has a shared
 * configuration helper generate encryption settings for that path.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using InstallerCustomActions.Common;

namespace garbenia.IA.CustomActions
{
    public class UpdateConfiguration
    {
        [CustomAction]
        public static ActionResult GenerateEncryption(Session session)
        {
            SessionWrapper wrapper = new SessionWrapper(session);
            // One wrapper serves as both logger and property source, so the implementation can
            // also be driven with separate log and session objects.
            return GenerateEncryptionImpl(wrapper, wrapper);
        }

        public static ActionResult GenerateEncryptionImpl(log4net.ILog log, ISession session)
        {
            try
            {
                string installPath = session["INSTALLDIR"];
                var updateConfigXML = new InstallerCustomActions.Common.UpdateConfiguration.UpdateXML(log);
                updateConfigXML.GenerateEncryption(installPath);

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error generating a new encryption key and vector for ConfigurationProperties.xml :\n{0}", ex);
                // Rethrows after logging, so the caller gets the original exception rather than an
                // ActionResult.
                throw;
            }
        }
    }
}
