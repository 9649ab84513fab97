/*
 * Windows Installer session operations behind an interface: properties by name, logging, running
 * actions, features and their request states, and installer messages.
 */
namespace InstallerCustomActions.Common
{
    using Microsoft.Deployment.WindowsInstaller;

    public interface ISession
    {
        string this[string property] { get; set; }
        void Log(string msg, params object[] args);
        void DoAction(string action);
        void DoAction(string action, CustomActionData actionData);

        FeatureInfoCollection Features { get; }

        void SetFeatureRequestState(string featureName, InstallState installState);
        MessageResult Message(InstallMessage messageType, Record record);
    }
}
