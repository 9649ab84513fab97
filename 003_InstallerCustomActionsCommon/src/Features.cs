/*
 * Theme feature names, each one a key for the session's feature collection.
 */
namespace InstallerCustomActions.Common
{
	public class Features
	{
		public const string Theme_torriFen = "Theme_torriFen";
		public const string Theme_Calberex = "Theme_Calberex";
		public const string Theme_SCBlack = "Theme_SCBlack";
		public const string Theme_Garbenia = "Theme_Garbenia";

	}
}
