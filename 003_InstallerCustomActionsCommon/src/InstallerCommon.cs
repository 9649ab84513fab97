using Microsoft.Deployment.WindowsInstaller;

namespace InstallerCustomActions.Common
{
	public class InstallerCommon
    {
        public static void UpdateProgressMessage(ISession session, string custActionName, string prefixText, string message)
        {
            // ActionStart reads field 1 as the action name, field 2 as the text the progress dialog
            // shows and field 3 as the template of later ActionData messages; field 0 is unused.
            Record record = new Record(3);
            record[1] = custActionName;
            record[2] = message;
            record[3] = prefixText;

            session.Message(InstallMessage.ActionStart, record);
        }
    }
}
