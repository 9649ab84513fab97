/*
 * Custom action that asks InstallHelper for the installed SQL instance and stores the answer in
 * the SQL_SERVER session property, where later actions or dialogs can read it.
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
        #region GetInstalledSQLInstance
        [CustomAction]
        public static ActionResult GetInstalledSQLInstance(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return GetInstalledSQLInstanceImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult GetInstalledSQLInstanceImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);
                // Assigning here replaces any earlier value of SQL_SERVER. The property is only
                // written if GetInstalledSQLInstance returns without throwing.
                session["SQL_SERVER"] = installHelper.GetInstalledSQLInstance();

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Getting Installed SQL Instance. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
