/*
 * Custom action that recycles three application pools whose names are written into the code,
 * passing each one to InstallHelper.RecycleApplicationPool in array order. The same list and order
 * appear in StopApplicationPools.
 */
using System;
using System.Windows.Forms;
using InstallerCustomActions.Common;
using log4net;
using garbenia.IA.InstallHelper;
using Microsoft.Deployment.WindowsInstaller;

namespace garbenia.IA.CustomActions
{
    public partial class InstallHelperCustomActions
    {
        #region RecycleApplicationPools
        [CustomAction]
        public static ActionResult RecycleApplicationPools(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return RecycleApplicationPoolsImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult RecycleApplicationPoolsImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);

                // These names are not read from any session property, so changing the set of pools
                // means editing this array.
                string[] appPoolArray = { "ASP.NET v4.0", "IntelliM", "WebHal" };

                foreach (var appPool in appPoolArray)
                {
                    // An exception from one pool ends the loop, and pools later in the array are
                    // then skipped.
                    installHelper.RecycleApplicationPool(appPool);
                }
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Recycling Application Pools. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
