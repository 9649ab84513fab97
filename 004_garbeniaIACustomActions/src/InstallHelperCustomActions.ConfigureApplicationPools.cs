/*
 * Custom action that reads a comma-separated list of pool names from APPLICATION_POOLS and calls
 * InstallHelper.ConfigureApplicationPools once per name, in list order.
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
        #region ConfigureApplicationPools
        [CustomAction]
        public static ActionResult ConfigureApplicationPools(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return ConfigureApplicationPoolsImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult ConfigureApplicationPoolsImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var installHelper = new InstallHelper.InstallHelper(log, session);

                // If the property is null, the Split call throws, and that exception is logged and
                // rethrown by the catch below.
                var poolsString = session["APPLICATION_POOLS"];
                // For example, "A,B" gives the calls ("A") and then ("B"). Entries are not
                // trimmed, so "A, B" passes " B". An empty string still splits into one empty
                // entry, so the helper is called once with "".
                var pools = poolsString.Split(',');

                foreach (var pool in pools)
                {
                    // An exception here stops the loop, so any pools later in the list are not
                    // configured.
                    installHelper.ConfigureApplicationPools(pool);
                }

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Configuring Application Pools. :\n{0}", e);
                throw;
            }
            #endregion
        }
    }
}
