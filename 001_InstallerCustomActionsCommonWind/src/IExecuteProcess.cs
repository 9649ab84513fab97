namespace InstallerCustomActions.Common.WindowsFeatures
{
	/// <summary>
	/// The interface that should be used for any classes that are designed to execute a process
	/// </summary>
	public interface IExecuteProcess
	{
		/// <summary>
		/// Start the process
		/// </summary>
		/// <param name="exe">The exe.</param>
		/// <param name="args">The args.</param>
		/// <param name="waitForExit">if set to <c>true</c> [wait for exit].</param>
		/// <param name="workingDirectory">The working directory.</param>
		/// <returns></returns>
		int Start(string exe, string args, bool waitForExit, string workingDirectory = null);
	}
}
