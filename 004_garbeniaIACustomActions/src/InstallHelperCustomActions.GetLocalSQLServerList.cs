/*
 * Custom action that gets the local SQL instance names from InstallHelper, turns each one into a
 * pair string, and publishes the pipe-joined result in LOCAL_SQL_SERVER_LIST.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using InstallerCustomActions.Common.CleanUpSharedDll;
using log4net;
using garbenia.IA.InstallHelper;
using Microsoft.Deployment.WindowsInstaller;
using System.Linq;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region GetLocalSQLServerList
        [CustomAction]
        public static ActionResult GetLocalSQLServerList(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return GetLocalSQLServerListImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult GetLocalSQLServerListImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // The helper's list is replaced by the projected list below rather than changed in
                // place.
                var sqlList = installHelper.GetInstalledLocalSQLIntanceList();

                // Each name N becomes ".\N#.\N", with the same text on both sides of the '#'. For
                // example, SQLEXPRESS becomes ".\SQLEXPRESS#.\SQLEXPRESS".
                sqlList = sqlList
                   .Select(value => @".\" + value + "#" + @".\" + value).ToList();

                // With instances A and B this stores ".\A#.\A|.\B#.\B". An empty list stores an
                // empty string.
                session["LOCAL_SQL_SERVER_LIST"] = string.Join("|", sqlList);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error getting/returning local SQL Server List. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
