/*
 * Assembly-internal contract that generates encryption given an installation directory path.
 */
namespace InstallerCustomActions.Common.UpdateConfiguration
{
    interface IUpdateXML
    {
        void GenerateEncryption(string sInstallDir);
    }
}
