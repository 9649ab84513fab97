/*
 * Contract for MSMQ setup: installing it, creating, deleting and permissioning queues, checking
 * pending reboots, and showing manual install instructions.
 */
using System.Windows.Forms;

namespace InstallerCustomActions.Common.WindowsFeatures.MSMQ
{
	public interface IMSMQ
	{

        void CreateQueues(string[] queuesToCreate);
        void DeleteQueues(string[] queuesToDelete);
        void AssignPermissions(string[] queuesToAssign);
        void InstallMSMQ();
        void CheckForPendingReboot();
		DialogResult LaunchInstallMSMQInstructions();

	}

}
