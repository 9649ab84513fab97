/*
 * Installer custom actions that create message queues, delete them, and assign permissions on them
 * through MSMQWrapper. All three build their queue names the same way, through GetQueues, from the
 * MSG_QUEUES and MSG_QUEUE_EXTS session properties. Each entry point wraps the Session and passes
 * the wrapper as both ILog and ISession to its Impl method. Each Impl logs any exception and
 * rethrows it.
 */
using System;
using System.Linq;
using InstallerCustomActions.Common;
using InstallerCustomActions.Common.WindowsFeatures.MSMQ;
using log4net;
using Microsoft.Deployment.WindowsInstaller;

namespace garbenia.IA.CustomActions
{
    public class MSMQCustomActions
    {
        #region CreateQueues
        [CustomAction]
        public static ActionResult CreateQueues(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return CreateQueuesImpl(wrapper, wrapper);
        }

        #endregion

        public static ActionResult CreateQueuesImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // A new MSMQWrapper is created on each call, with the same log and session the
                // action received.
                var msmqWrapper = new MSMQWrapper(log, session);
                // The queue list is recomputed from session properties on every call, so create,
                // delete and permission actions agree only if the properties are unchanged between
                // them.
                string[] myQueues = GetQueues(session);
                msmqWrapper.CreateQueues(myQueues);

                return ActionResult.Success;

            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Creating Queues:\n{0}", e);
                throw;
            }
            #endregion
        }

        #region DeleteQueues
        [CustomAction]
        public static ActionResult DeleteQueues(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return DeleteQueuesImpl(wrapper, wrapper);
        }

        #endregion

        public static ActionResult DeleteQueuesImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                // Deletion uses the same expansion as creation, so it targets the base names plus
                // every suffixed name.
                var msmqWrapper = new MSMQWrapper(log, session);
                string[] myQueues = GetQueues(session);
                msmqWrapper.DeleteQueues(myQueues);

                return ActionResult.Success;

            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Deleting Queues:\n{0}", e);
                throw;
            }
            #endregion
        }

        #region AssignPermissions
        [CustomAction]
        public static ActionResult AssignPermissions(Session session)
        {
            var wrapper = new SessionWrapper(session);
            return AssignPermissionsImpl(wrapper, wrapper);
        }
        #endregion

        public static ActionResult AssignPermissionsImpl(ILog log, ISession session)
        {
            #region TheCode
            try
            {
                var msmqWrapper = new MSMQWrapper(log, session);
                // Permissions are applied to the expanded list, including the names with suffixes,
                // not only the base queues.
                string[] myQueues = GetQueues(session);
                msmqWrapper.AssignPermissions(myQueues);

                return ActionResult.Success;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Error Assigning Permission to Queues:\n{0}", e);
                throw;
            }
            #endregion
        }

        #region HelperMethods
        /// <summary>
        /// Expands MSG_QUEUES with MSG_QUEUE_EXTS. For example, queues "a,b" with extensions
        /// "_x,_y" give a, a_x, a_y, b, b_x, b_y, in that order. Each base name comes first,
        /// followed by its suffixed names. Duplicates are kept, and names are not trimmed.
        /// </summary>
        public static string[] GetQueues(ISession session)
        {
            var result = new System.Collections.Generic.List<string>();

            var queues = session["MSG_QUEUES"];
            // A null extension list is treated as empty, so only the base names are returned.
            var queueExts = session["MSG_QUEUE_EXTS"] ?? "";
            // If MSG_QUEUES is null or empty, the result is an empty array, and the MSMQ calls
            // receive no names.
            if (!string.IsNullOrEmpty(queues))
            {
                // An empty entry, such as one produced by a trailing comma in "a,", is added as an
                // empty base name.
                var queueList = queues.Split(',');
                foreach (var baseQueue in queueList)
                {
                    result.Add(baseQueue);
                    if (!String.IsNullOrEmpty(queueExts))
                    {
                        // The extension string is split again for every base queue. Each suffix is
                        // appended directly, with no separator.
                        queueExts.Split(',').ToList()
                            .ForEach(e => result.Add(baseQueue + e));
                    }
                }
            }

            return result.ToArray();
        }
        #endregion
    }
}
