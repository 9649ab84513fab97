/*
 * Custom action that calls InstallHelper.GetReportServerUrl and stores the result in the
 * SQL_REPORTSERVERURL session property. The wrapper is passed as both ILog and ISession.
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
        #region GetReportServerUrl
        [CustomAction]
        public static ActionResult GetReportServerUrl(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return GetReportServerUrlImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult GetReportServerUrlImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // The property is written only if the lookup returns normally. Otherwise the catch
                // below logs the error and rethrows it.
                session["SQL_REPORTSERVERURL"] = installHelper.GetReportServerUrl();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Getting Report Server URL. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
