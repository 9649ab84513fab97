/*
 * Contract for turning off a SQL Server 2008 R2 warning.
 */
namespace InstallerCustomActions.Common.WindowsFeatures.SQL_Server
{
	internal interface ISQLServer
	{
		void DisableSQL2008R2Warning();
	}
}
