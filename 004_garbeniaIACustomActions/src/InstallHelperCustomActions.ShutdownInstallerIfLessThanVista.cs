/*
 * Custom action that checks Environment.OSVersion and stops the installation on Windows versions
 * older than Vista. It shows an error message through the session and returns UserExit. On Vista
 * and newer it returns Success. A failure to show the message is handled by a second attempt that
 * returns SkipRemainingActions.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using Microsoft.Deployment.WindowsInstaller;
using garbenia.IA.InstallHelper;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region ShutdownInstallerIfLessThanVista
        [CustomAction]
        public static ActionResult ShutdownInstallerIfLessThanVista(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return ShutdownInstallerIfLessThanVistaImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult ShutdownInstallerIfLessThanVistaImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                log.Debug("Trying to detect the Operating System (OS) installed on this machine...");

                // Environment.OSVersion reports the version as the running process sees it. Only
                // the Major part is compared below.
                OperatingSystem osInfo = Environment.OSVersion;
                log.DebugFormat("OS Version is {0} .", osInfo.Version.ToString());

                // The message record is built before the version test, so it exists for both the
                // first attempt and the retry in the inner catch.
                var record = new Record(new object[] {"garbenia does not support this version of Windows. garbenia supports Windows Vista and newer."});
                // Vista is version 6.0, so XP at 5.1 has Major 5 and is rejected here, while 6.x
                // and later skip to the next branch.
                if (osInfo.Version.Major < 6) //For something lower than Windows Vista.
                {
                    log.Debug("Operating System lower than Windows Vista is detected. Aborting Installation..");

                    // If the first Message call throws, the catch below sends the same message a
                    // second time. An exception from that second call falls through to the outer
                    // catch.
                    try
                    {
                        // http://msdn.microsoft.com/en-us/library/aa370354(v=vs.85).aspx
                        // INSTALLMESSAGE_ERROR = 0x01000000L, // Fatal error - install will terminate
                        // MB_ICONEXCLAMATION = 0x00000030,
                        session.Message(InstallMessage.Error | (InstallMessage)MessageBoxIcon.Warning, record);
                        log.Debug("Installation aborted successfully.");
                        // UserExit ends the installation as if the user had cancelled it, rather
                        // than reporting a failure.
                        return ActionResult.UserExit;
                    }
                    catch
                    {
                        session.Message(InstallMessage.Error | (InstallMessage)MessageBoxIcon.Warning, record);
                        log.Debug("Installation aborted successfully.");
                        // SkipRemainingActions is used when the first message attempt failed. It
                        // also stops further actions from running.
                        return ActionResult.SkipRemainingActions;
                    }
                }
                else if (osInfo.Version.Major >= 6)
                {
                    log.Debug("Operating System equal to or higher than Windows Vista is detected. Continue Installation..");
                    return ActionResult.Success;
                }
                else
                {
                    log.DebugFormat("Failed to detect the OS Version Properly. OS Version is {0} .", osInfo.Version.ToString());
                    return ActionResult.Failure;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error while trying to Shutdown the Installer. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
