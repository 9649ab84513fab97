/*
 * Runs as an installer custom action that reads the SHARED_DLL_DIRECTORIES property and hands it,
 * with the session and the log, to CleanUpSharedDll.CleanUpSharedDLLs. The entry point wraps the
 * raw Session once and passes that wrapper as both the logger and the session, so the Impl method
 * depends only on the ILog and ISession interfaces.
 */
using System;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using InstallerCustomActions.Common.CleanUpSharedDll;
using log4net;
using Microsoft.Deployment.WindowsInstaller;

namespace garbenia.IA.CustomActions
{
    public class CleanUpSharedDLLCustomActions
    {
        #region CleanUp SharedDLLS
        [CustomAction]
        public static ActionResult CleanUpSharedDLLs(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return CleanUpSharedDLLsImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult CleanUpSharedDLLsImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
				var sharedDLLDirectoriesString = session["SHARED_DLL_DIRECTORIES"];

				CleanUpSharedDll.CleanUpSharedDLLs(session, log, sharedDLLDirectoriesString);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                // A bare throw keeps the original stack trace, so the error is logged and then
                // still leaves the custom action.
                log.ErrorFormat("Error Cleaning Up the Shared DLLs from Registry. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
