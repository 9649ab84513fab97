using System;
using System.Linq;
using System.Messaging;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace InstallerCustomActions.Tests.Windows
{
    /// <summary>
    /// The queue actions through Mono's System.Messaging, whose queues live in this process.
    /// </summary>
    public class QueueActionsTests
    {
        private static readonly string Name = @".\private$\ica" + Guid.NewGuid().ToString("N");
        private static readonly string[] Queues = new[] { "_a", "_a.x", "_a.y", "_b", "_b.x", "_b.y" }.Select(q => Name + q).ToArray();

        private static Session QueueSession()
        {
            return TestEnvironment.NewSession("MSG_QUEUES=" + Name + "_a," + Name + "_b", "MSG_QUEUE_EXTS=.x,.y");
        }

        [Fact]
        public void CreateQueues_creates_each_queue_with_and_without_each_extension()
        {
            Assert.Equal(ActionResult.Success, MSMQCustomActions.CreateQueues(QueueSession()));

            Assert.All(Queues, q => Assert.True(MessageQueue.Exists(q), q));
        }

        /// <summary>
        /// Mono deletes a queue through a RabbitMQ broker (none here): each refusal is logged and
        /// the next queue is tried.
        /// </summary>
        [Fact]
        public void DeleteQueues_tries_each_queue_up_to_Monos_broker_bound_Delete()
        {
            MSMQCustomActions.CreateQueues(QueueSession());
            var result = ActionResult.Failure;

            var output = Output.Of(() => result = MSMQCustomActions.DeleteQueues(QueueSession()));

            Assert.Equal(ActionResult.Success, result);
            Assert.All(Queues, q => Assert.True(output.Contains("Failed to delete " + q + ":") || !MessageQueue.Exists(q), q));
        }

        /// <summary>
        /// SetPermissions is not implemented by Mono (nor is the advapi32 SID lookup, which falls
        /// back to the account names): its exception is logged per queue and the action succeeds.
        /// </summary>
        [Fact]
        public void AssignPermissions_up_to_Monos_missing_SetPermissions_still_succeeds()
        {
            MSMQCustomActions.CreateQueues(QueueSession());
            var result = ActionResult.Failure;

            var output = Output.Of(() => result = MSMQCustomActions.AssignPermissions(QueueSession()));

            Assert.Equal(ActionResult.Success, result);
            Assert.Equal(Queues.Length, output.Split('\n').Count(l => l.Contains("### Exception The method or operation is not implemented.")));
        }
    }
}
