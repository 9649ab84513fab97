/*
 * Custom action that calls InstallHelper.GetReportServerInstance and writes the returned value
 * into the SQL_REPORTSERVER session property. The wrapped session serves as both the log and the
 * property store.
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
        #region GetReportServerInstance
        [CustomAction]
        public static ActionResult GetReportServerInstance(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return GetReportServerInstanceImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult GetReportServerInstanceImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // The property is assigned only if the lookup returns without an exception, and
                // any earlier value is overwritten.
                session["SQL_REPORTSERVER"] = installHelper.GetReportServerInstance();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Getting Report Server Instance. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
