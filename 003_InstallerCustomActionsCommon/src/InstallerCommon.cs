using Microsoft.Deployment.WindowsInstaller;

namespace InstallerCustomActions.Common
{
	public class InstallerCommon
    {
        public static void UpdateProgressMessage(ISession session, string custActionName, string prefixText, string message)
        {
            // A Record with field count 2 still has field 0 as the template slot, so fields 0 to 2
            // are all valid.
            Record record = new Record(2);
            record[0] = custActionName;
            record[1] = prefixText;
            record[2] = message;

            // ActionStart with this record updates the progress dialog's action name and text.
            session.Message(InstallMessage.ActionStart, record);
        }
    }
}
