/*
 * Sets up Microsoft Message Queuing (MSMQ) for a Windows Installer custom action. It creates
 * queues, deletes them and sets their permissions through System.Messaging. InstallMSMQ picks an
 * install route for the running Windows version, writes an answer or unattend file to the temp
 * folder when the route needs one, and starts a tool through ExecuteProcess: sysocmgr, dism or
 * pkgmgr. The tool's exit code goes into _msmqInstallResult and into the MSMQ_INSTALL_RESULT
 * session property. MSMQInstalled and the reboot check both read that field, so their answers
 * reflect an install only after InstallMSMQ has run on the same instance. When MSMQ is still
 * missing, LaunchInstallMSMQInstructions shows manual steps for the detected version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Messaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InstallerCustomActions.Common.WindowsFeatures.OSVersionEx;
using log4net;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace InstallerCustomActions.Common.WindowsFeatures.MSMQ
{
    /// <summary>
    /// Keeps a logger and an installer session given by the caller. The session supplies fallback
    /// tool paths and receives the install result. Several methods catch their exceptions and log
    /// them instead of throwing, so the log is often the only trace of a failure.
    /// </summary>
    public class MSMQWrapper : IMSMQ
    {
        #region MSMQ requires a specific return code after install load library

        private readonly ILog _log;
        private readonly ISession _session;

        /// <summary>
        /// Exit code that marks an install that finished but needs a restart. MSMQInstalled and
        /// RebootPendingString both compare _msmqInstallResult with it, and the comparison is
        /// checked before anything else.
        /// </summary>
        private const int MSMQNeedsReboot = 3010;

        /// <summary>
        /// Win32 LoadLibrary, called only by MSMQInstalled to test whether the MSMQ runtime DLL in
        /// the system directory can be loaded.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        static extern IntPtr LoadLibrary(string lpFileName);

        //MSMQ install
        private int _msmqInstallResult = -1;

        /// <summary>
        /// Lines of an INF-style [Components] answer file that switch on a set of IIS components,
        /// one "name = on" entry per line.
        /// </summary>
        private string[] _XpIis = new[]{"[Components]",
        "iis_common = on",
        "iis_inetmgr = on",
        "iis_www = on",
        "iis_ftp = on",
        "iis_htmla = on",
        "iis_webdav = on",
        "iis_nntp = on",
        "iis_smtp = on",
        "iis_asp = on",
        "iis_serversideincludes = on",
        "aspnet = on",
        "iis_internetdataconnector = on",
        "fp_extensions = on"
        };

        /// <summary>
        /// Answer file for the sysocmgr route on XP and Server 2003. InstallMSMQ writes these lines
        /// unchanged, one per line, to the temp file that it passes with /u.
        /// </summary>
        private string[] _XpMsmq = new[]{"[Components]",
        "msmq_core = on",
        "msmq_localstorage = on",
        "msmq_ADIntegrated = on",
        "msmq_triggersservice = on",
        "msmq_httpsupport = on"
        };

        /// <summary>
        /// Unattend XML used for Windows 8, 8.1, 7 and Vista. The version and processorArchitecture
        /// lines are found with Array.IndexOf, which needs an exact match including the four
        /// leading tabs, so editing those two entries breaks the lookup. The replacement is written
        /// into this array itself.
        /// </summary>
        private string[] _Win7Msmq = new[]{"<?xml version=\"1.0\" ?> ",
        "<unattend xmlns=\"urn:schemas-microsoft-com:unattend\" ",
        "	xmlns:wcm=\"http://schemas.microsoft.com/WMIConfig/2002/State\">",
        "	<servicing> ",
        "		<!-- Install a selectable update in a package that is in the Windows Foundation namespace --> ",
        "		<package action=\"configure\"> ",
        "			<AssemblyIdentity ",
        "				name=\"Microsoft-Windows-Foundation-Package\"",
        "				version=",// the version is put here at runtime
        "				language=\"neutral\"",
        "				processorArchitecture=",// the processor architecture is put here at runtime
        "				publicKeyToken=\"31bf3856ad364e35\"",
        "				versionScope=\"nonSxS\"",
        "			/>",
        "		<selection name=\"MSMQ-Container\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-Server\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-Triggers\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-HTTP\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-Multicast\" state=\"true\"/> ",
        "		</package> ",
        "	</servicing> ",
        "</unattend>"
        }; // InstallMSMQ fills in "version" and "processorArchitecture" at runtime.

        /// <summary>
        /// Unattend XML for Server 2008 and 2008 R2. It matches the client template except that it
        /// selects MSMQ-ADIntegration instead of MSMQ-Container. Its two placeholder lines follow
        /// the same exact-match rule.
        /// </summary>
        private string[] _Server2008Msmq = new[]{"<?xml version=\"1.0\" ?> ",
        "<unattend xmlns=\"urn:schemas-microsoft-com:unattend\" ",
        "	xmlns:wcm=\"http://schemas.microsoft.com/WMIConfig/2002/State\">",
        "	<servicing> ",
        "		<!-- Install a selectable update in a package that is in the Windows Foundation namespace --> ",
        "		<package action=\"configure\"> ",
        "			<AssemblyIdentity ",
        "				name=\"Microsoft-Windows-Foundation-Package\"",
        "				version=",// the version is put here at runtime
        "				language=\"neutral\"",
        "				processorArchitecture=",// the processor architecture is put here at runtime
        "				publicKeyToken=\"31bf3856ad364e35\"",
        "				versionScope=\"nonSxS\"",
        "			/>",
        "		<selection name=\"MSMQ-Server\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-ADIntegration\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-Triggers\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-HTTP\" state=\"true\"/> ",
        "		<selection name=\"MSMQ-Multicast\" state=\"true\"/> ",
        "		</package> ",
        "	</servicing> ",
        "</unattend>"
        }; // InstallMSMQ fills in "version" and "processorArchitecture" at runtime.
        
        /// <summary>
        /// Client feature names, including MSMQ-Container, in the form dism's /featurename option
        /// takes.
        /// </summary>
        private string[] _Win7_MSMQ_List = new[]{"MSMQ-Container",
        "MSMQ-Server",
        "MSMQ-ADIntegration",
        "MSMQ-Triggers",
        "MSMQ-HTTP",
        "MSMQ-Multicast"};
        
        /// <summary>
        /// Feature names that InstallMSMQ enables one by one, in this order, with dism
        /// /enable-feature on versions that the template branches don't match.
        /// </summary>
        private string[] _Server2008_MSMQ_List = new[]{"MSMQ-Server",
        "MSMQ-ADIntegration",
        "MSMQ-Triggers",
        "MSMQ-HTTP",
        "MSMQ-Multicast"};
        
        #endregion



        /// <summary>
        /// Stores both dependencies without checking them. A null logger or session fails only when
        /// a method first uses it.
        /// </summary>
        public MSMQWrapper(ILog log, ISession session)
        {
            _log = log;
            _session = session;
        }

        /// <summary>
        /// Each entry is a MessageQueue path, for example .\private$\orders. Paths that already
        /// exist are only logged. Nothing is caught here, so an invalid path or a missing MSMQ
        /// stops the loop and the exception reaches the caller. A null array throws at the foreach.
        /// </summary>
        public void CreateQueues(string[] queuesToCreate)
        {
            foreach (var queueItem in queuesToCreate)
            {
                _log.DebugFormat("processing {0} queue", queueItem);
                if (!MessageQueue.Exists(queueItem))
                {
                    // The second argument true makes the new queue transactional, so messages must
                    // be sent to it inside a transaction.
                    MessageQueue.Create(queueItem, true);
                    _log.DebugFormat("Created " + queueItem + "...");
                }
                else
                {
                    _log.DebugFormat("The " + queueItem + " already exists.");
                }
            }
        }

        /// <summary>
        /// Each path is handled in its own try block, so a failed delete is logged and the
        /// remaining paths are still processed. A path that doesn't exist is skipped, but the
        /// "Deleting" line is still logged for it.
        /// </summary>
        public void DeleteQueues(string[] queuesToDelete)
        {
            foreach (string item in queuesToDelete)
            {
                try
                {
                    if (MessageQueue.Exists(item))
                    {
                        MessageQueue.Delete(item);
                    }
                    _log.DebugFormat("Deleting " + item + "...");
                }
                catch (Exception exc)
                {
                    _log.DebugFormat("Failed to delete {0}:{1}", item, exc.Message);
                }
            }
        }

        /// <summary>
        /// For each queue, builds a new three-entry access list and replaces the queue's
        /// permissions with it. One WindowsRole is shared across the loop. A failure on one queue
        /// is logged and the loop moves on to the next.
        /// </summary>
        public void AssignPermissions(string[] queuesToAssign)
        {
            WindowsRole role = new WindowsRole();

            foreach (string item in queuesToAssign)
            {
                try
                {
                    MessageQueue messageQueue = new MessageQueue(item);
                    AccessControlList dacl = new AccessControlList();
                    string userName = string.Empty;
                    try
                    {
                        // GetRoleName turns the given code into an account name. If it throws for
                        // any reason, the fixed account name in the catch block is used instead,
                        // so a trustee name is always set.
                        userName = role.GetRoleName("SY");
                    }
                    catch
                    {
                        userName = "SYSTEM";
                    }

                    // The first entry gives this account full control of the queue.
                    MessageQueueAccessControlEntry ace = new MessageQueueAccessControlEntry(new Trustee(userName), MessageQueueAccessRights.FullControl, AccessControlEntryType.Allow);

                    dacl.Add(ace);
                    string administratorsName = string.Empty;
                    try
                    {
                        administratorsName = role.GetRoleName("BA");
                    }
                    catch
                    {
                        administratorsName = "Administrators";
                    }
                    // The second account also gets full control.
                    ace = new MessageQueueAccessControlEntry(new Trustee(administratorsName), MessageQueueAccessRights.FullControl, AccessControlEntryType.Allow);
                    dacl.Add(ace);
                    string everyoneName = string.Empty;

                    try
                    {
                        everyoneName = role.GetRoleName("WD");
                    }
                    catch
                    {
                        everyoneName = "Everyone";
                    }
                    // DeleteMessage together with PeekMessage makes up the receive right, so the
                    // third account can send, peek and receive. It can also delete journal
                    // messages and read the queue's properties and permissions. It is not given
                    // SetQueuePermissions, TakeQueueOwnership or DeleteQueue.
                    ace = new MessageQueueAccessControlEntry(new Trustee(everyoneName), MessageQueueAccessRights.DeleteJournalMessage | MessageQueueAccessRights.DeleteMessage | MessageQueueAccessRights.GetQueuePermissions | MessageQueueAccessRights.GetQueueProperties | MessageQueueAccessRights.PeekMessage | MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow);
                    dacl.Add(ace);
                    // SetPermissions replaces the queue's access list with these three entries. If
                    // this call throws, the catch block runs, which skips both Dispose and the
                    // success log line for this queue.
                    messageQueue.SetPermissions(dacl);
                    messageQueue.Dispose();
                    _log.Debug("Assigning permissions to: " + item + "...");
                }
                catch (Exception exc)
                {
                    _log.DebugFormat("### Exception {0}", exc.Message);
                }
            }
        }

        /// <summary>
        /// Chooses a command and its arguments by Windows version, then runs that command once at
        /// the end and records its exit code. The XP and Server 2003 route uses sysocmgr with an
        /// INF answer file. The Vista, 7, 8, 8.1 and Server 2008 route applies the unattend XML
        /// with dism, or with pkgmgr when dism.exe is missing. Every other version enables features
        /// one by one with dism. Exceptions are logged, not thrown.
        /// </summary>
        public void InstallMSMQ()
        {
            ExecuteProcess proc = new ExecuteProcess();
            // These session properties give fallback tool paths. They are used only if building
            // the path in the system directory throws, and only if the named file exists.
            string dism = _session["DISM_EXE"];
            string packageMgr = _session["PKG_MANAGER_EXE"];
            string sysOceMgr = _session["SYSOCMGR_EXE"];
            // All routes share this answer file and derive their log path from it. For example,
            // C:\Temp\IA_MSMQ.txt gives the log path C:\Temp\IA_MSMQLog. The old file is deleted
            // first and any error from the delete is ignored.
            string tmpFile = Path.Combine(Path.GetTempPath(), "IA_MSMQ.txt");
            try
            {
                File.Delete(tmpFile);
            }
            catch
            {
            }
            try
            {
                _log.Debug("Checking for Microsoft Message Queueing Service...");
                _log.Debug("Installing Microsoft Message Queueing Service...");
                string Command = string.Empty;
                string CommandArgs = string.Empty;
                // XP and Server 2003 route: write the sysocmgr answer file, then locate sysocmgr.
                if (SystemInfo.Version == WindowsVersion.WindowsXP || SystemInfo.Version == WindowsVersion.WindowsServer2003 || SystemInfo.Version == WindowsVersion.WindowsServer2003R2)
                {
                    try
                    {
                        // A failure writing the file is only logged. The command is still chosen
                        // and run afterwards, possibly against a missing or partial file.
                        using (TextWriter txtWriter = new StreamWriter(tmpFile))
                        {
                            foreach (string line in _XpMsmq)
                            {
                                txtWriter.WriteLine(line);
                            }
                            txtWriter.Flush();
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.DebugFormat("An exception has occurred trying to create the MSMQ install unattend file: {0}", exc.Message);
                    }
                    try
                    {
                        // Prefers the full path in the system directory, otherwise the bare name
                        // is left for the process start to resolve. If the catch block runs and
                        // the session path doesn't exist, Command stays empty.
                        if (File.Exists(Path.Combine(Environment.SystemDirectory, "sysocmgr.exe")))
                        {
                            Command = Path.Combine(Environment.SystemDirectory, "sysocmgr.exe");
                        }
                        else
                        {
                            Command = "sysocmgr";
                        }
                    }
                    catch
                    {
                        if (File.Exists(sysOceMgr))
                        {
                            Command = _session["SYSOCMGR_EXE"];
                        }
                    }

                    // %WINDIR% is passed unexpanded inside the arguments. Whether it gets expanded
                    // depends on how ExecuteProcess starts the process. /u names the answer file
                    // written above.
                    CommandArgs = string.Format("/i:%WINDIR%\\inf\\sysoc.inf /u:\"{0}\"", tmpFile);
                }
                else
                {
                    string[] unattendLines = null;
                    // Windows 8, 8.1, 7 and Vista get the client template, and Server 2008 and
                    // 2008 R2 get the server template. For any other version unattendLines stays
                    // null, and the condition below sends it to the per-feature dism branch.
                    if (SystemInfo.Version == WindowsVersion.Windows8 || SystemInfo.Version == WindowsVersion.Windows81)
                    {
                        unattendLines = _Win7Msmq;
                    }
                    else if ((SystemInfo.Version == WindowsVersion.Windows7) || (SystemInfo.Version == WindowsVersion.WindowsVista))
                    {
                        unattendLines = _Win7Msmq;
                    }
                    else if ((SystemInfo.Version == WindowsVersion.WindowsServer2008) || (SystemInfo.Version == WindowsVersion.WindowsServer2008R2))
                    {
                        unattendLines = _Server2008Msmq;
                    }
                    if ((SystemInfo.Version == WindowsVersion.Windows8) || (SystemInfo.Version == WindowsVersion.Windows81) || (SystemInfo.Version == WindowsVersion.WindowsVista) || (SystemInfo.Version == WindowsVersion.WindowsServer2008) || (SystemInfo.Version == WindowsVersion.WindowsServer2008R2) || (SystemInfo.Version == WindowsVersion.Windows7))
                    {
                        try
                        {
                            int index = Array.IndexOf(unattendLines, "\t\t\t\tprocessorArchitecture=");
                            unattendLines[index] = string.Format("\t\t\t\tprocessorArchitecture=\"{0}\"", Is64BitOS ? "amd64" : "x86");

                            index = Array.IndexOf(unattendLines, "\t\t\t\tversion=");
                            unattendLines[index] = string.Format("\t\t\t\tversion=\"{0}\"", RegeditVersionNumber);
                            TextWriter writer = new StreamWriter(tmpFile);
                            foreach (string line in unattendLines)
                            {
                                writer.WriteLine(line);
                            }
                            writer.Flush();
                            writer.Close();
                        }
                        catch (Exception exc)
                        {
                            _log.DebugFormat("An exception has occurred trying to create the MSMQ install unattend file: {0}", exc.Message);
                        }

                        // dism is used when dism.exe exists in the system directory, otherwise
                        // pkgmgr. Inside this branch the inner check repeats the outer one, so
                        // Command is the full dism path unless building the path throws.
                        if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")))
                        {
                            try
                            {
                                if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")))
                                {
                                    Command = Path.Combine(Environment.SystemDirectory, "dism.exe");
                                }
                                else
                                {
                                    Command = "dism";
                                }
                            }
                            catch
                            {
                                if (File.Exists(dism))
                                {
                                    Command = _session["DISM_EXE"];
                                }
                            }

                            // /online targets the running Windows, /norestart stops dism from
                            // restarting the machine, /logpath sets the log file, and
                            // /apply-unattend applies the XML written above.
                            CommandArgs = string.Format("/online /norestart /logpath:\"{0}\" /apply-unattend:\"{1}\"", Path.Combine(Path.GetDirectoryName(tmpFile), Path.GetFileNameWithoutExtension(tmpFile) + "Log"), tmpFile);
                        }
                        else
                        {

                            try
                            {
                                if (File.Exists(Path.Combine(Environment.SystemDirectory, "pkgmgr.exe")))
                                {
                                    Command = Path.Combine(Environment.SystemDirectory, "pkgmgr.exe");
                                }
                                else
                                {
                                    Command = "pkgmgr";
                                }
                            }
                            catch
                            {
                                if (File.Exists(packageMgr))
                                {
                                    Command = _session["PKG_MANAGER_EXE"];
                                }
                            }

                            // pkgmgr takes the unattend file with /n and the log file with /l.
                            // /norestart keeps it from restarting the machine.
                            CommandArgs = string.Format("/n:\"{0}\" /l:\"{1}\" /norestart", tmpFile, Path.Combine(Path.GetDirectoryName(tmpFile), Path.GetFileNameWithoutExtension(tmpFile) + "Log"));
                        }
                    }
                    else
                    {
                        // Used for every version that no branch above matched, including Server
                        // 2012. Each feature in _Server2008_MSMQ_List gets its own dism run.
                        // result2012 is only logged, so the loop's exit codes never reach
                        // _msmqInstallResult.
                        var featureList = _Server2008_MSMQ_List;
                        int result2012 = 0;

                        //Get dism from SYSTEM32
                        try
                        {
                            if (File.Exists(Path.Combine(Environment.SystemDirectory, "dism.exe")))
                            {
                                Command = Path.Combine(Environment.SystemDirectory, "dism.exe");
                            }
                            else
                            {
                                Command = "dism";
                            }
                        }
                        catch
                        {
                            if (File.Exists(dism))
                            {
                                Command = _session["DISM_EXE"];
                            }
                        }

                        //Install Features individually
                        foreach (string feature in featureList)
                        {
                            // /all also enables any parent features the named feature depends on.
                            // Every run writes to the same log path.
                            CommandArgs = string.Format("/online /norestart /logpath:\"{0}\" /enable-feature /featurename:{1} /all", Path.Combine(Path.GetDirectoryName(tmpFile), Path.GetFileNameWithoutExtension(tmpFile) + "Log"), feature);
                            result2012 = proc.Start(Command, CommandArgs, true);
                            _log.DebugFormat("Install feature {0} Result is {1}", feature, result2012.ToString());
                        }

                        // After the loop, CommandArgs is set to enable MSMQ-Server once more. That
                        // run, started below, supplies this branch's stored install result.
                        CommandArgs = string.Format("/online /norestart /logpath:\"{0}\" /enable-feature /featurename:MSMQ-Server /all", Path.Combine(Path.GetDirectoryName(tmpFile), Path.GetFileNameWithoutExtension(tmpFile) + "Log"));
                                                
                    }

                }
                // The single launch shared by all routes, with the command and arguments chosen
                // above. Its exit code is stored in the field that MSMQInstalled and RebootPending
                // read, and is published as a string session property, for example "3010". If
                // Start throws, the field keeps its previous value and the property is not set.
                _msmqInstallResult = proc.Start(Command, CommandArgs, true);
                _session["MSMQ_INSTALL_RESULT"] = _msmqInstallResult.ToString();
                _log.DebugFormat("MSMQ Install Result is {0}", _msmqInstallResult.ToString());
            }
            catch (System.Exception ex)
            {
                _log.DebugFormat("Exception running MSMQ install: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Only warns with an OK box when a reboot looks pending. It neither blocks nor aborts the
        /// install, so the caller decides what to do next.
        /// </summary>
        public void CheckForPendingReboot()
        {
            if (RebootPending)
            {
                var message = "Please restart your computer before continuing the installation, then run the installer again.";
                var caption = "WARNING! The operating system needs to be rebooted.";
                new MessageBoxWrapper().Show(message, caption, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Joins the instruction lines for this version with newlines into one message. It is shown
        /// with only an OK button, and the box's DialogResult is returned.
        /// </summary>
        public DialogResult LaunchInstallMSMQInstructions()
        {
            MessageBoxWrapper wrapper = new MessageBoxWrapper();
            string caption = "WARNING! Microsoft Message Queuing (MSMQ) is required to continue..";
            List<string> installMSMQInstructions = InstallMSMQInstructions;
            string message = string.Join(Environment.NewLine, installMSMQInstructions);
            return wrapper.Show(message, caption, MessageBoxButtons.OK);
        }

        #region "Properties"

        private bool Is64BitOS
        {
            get
            {
                return Environment.Is64BitOperatingSystem;
            }
        }

        /// <summary>
        /// A stored result equal to MSMQNeedsReboot counts as installed without probing. Otherwise
        /// it loads mqrt.dll from the system directory and reports whether a handle came back.
        /// LoadLibrary signals a missing DLL by returning IntPtr.Zero, so the usual false result
        /// comes from the last line, not from the catch blocks.
        /// </summary>
        public bool MSMQInstalled
        {
            get
            {
                // _msmqInstallResult is -1 until InstallMSMQ stores an exit code, so before an
                // install this check always falls through to the DLL probe.
                if (_msmqInstallResult == MSMQNeedsReboot)
                {
                    return true;
                }

                IntPtr msmqLibrary = IntPtr.Zero;

                try
                {
                    msmqLibrary = LoadLibrary(Path.Combine(System.Environment.SystemDirectory, "mqrt.dll"));
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }

                return msmqLibrary != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Used as the version value in the unattend XML. It prefers the Version string under HKLM
        /// Software\Microsoft\DataAccess. If that key is missing, it formats regedit.exe's file
        /// version as major.minor.build.private. If the key exists but Version is missing or isn't
        /// a string, it returns null, and the XML line becomes version="".
        /// </summary>
        private string RegeditVersionNumber
        {
            get
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\DataAccess");
                if (key != null)
                {
                    return (key.GetValue("Version") as string);
                }
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "regedit.exe"));
                return string.Format("{0}.{1}.{2}.{3}", versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
            }
        }

        /// <summary>
        /// True whenever RebootPendingString found any reason, since that property returns an empty
        /// string only when every check comes up empty.
        /// </summary>
        private bool RebootPending
        {
            get
            {
                return (RebootPendingString.Length > 0);
            }
        }

        /// <summary>
        /// Checks in a fixed order and returns a description of the first reason found. The order
        /// is: this instance's install result, the PendingFileRename and FileRenameOperations
        /// subkeys, the PendingFileRenameOperations value, machine RunOnce values, RunOnceEx
        /// subkeys, per-user RunOnce values, the Windows Update RebootRequired value and the
        /// UpdateExeVolatile flags.
        /// </summary>
        private string RebootPendingString
        {
            get
            {
                if (_msmqInstallResult == MSMQNeedsReboot)
                {
                    return "MSMQ Needs Reboot to complete installation";
                }
                // Each using statement governs the if that follows it, so the key is disposed
                // after its check. A missing key opens as null and that check is skipped.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager\PendingFileRename"))
                if (key != null)
                {
                    string[] subKeyNames = key.GetSubKeyNames();
                    if (subKeyNames.Length > 0)
                    {
                        return string.Format(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Session Manager\PendingFileRename has {0} entries in it", subKeyNames.Length);
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager\FileRenameOperations"))
                if (key != null)
                {
                    string[] subKeyNames = key.GetSubKeyNames();
                    if (subKeyNames.Length > 0)
                    {
                        return string.Format(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Session Manager\FileRenameOperations has {0} entries in it", subKeyNames.Length);
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager"))
                if (key != null)
                {
                    // PendingFileRenameOperations is read as a string array. A missing value, or
                    // one of another type, becomes an empty array and does not count.
                    string[] entries = key.GetValue("PendingFileRenameOperations") as string[] ?? new string[0];
                    if (entries.Length > 0)
                    {
                        return string.Format(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Session Manager\PendingFileRenameOperations has {0} entries in it", entries.Length);
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnce"))
                if (key != null)
                {
                    // Machine RunOnce counts its value names, while RunOnceEx, below, counts its
                    // subkeys.
                    string[] entries = key.GetValueNames();
                    if (entries.Length > 0)
                    {
                        return string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\RunOnce has {0} entries in it", entries.Length);
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnceEx"))
                if (key != null)
                {
                    string[] subKeyNames = key.GetSubKeyNames();
                    if (subKeyNames.Length > 0)
                    {
                        return string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\RunOnceEx has {0} entries in it", subKeyNames.Length);
                    }
                }
                // Per-user RunOnce values also count. This check reads the current user's hive
                // rather than the machine's.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnce"))
                if (key != null)
                {
                    string[] entries = key.GetValueNames();
                    if (entries.Length > 0)
                    {
                        return string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\RunOnce has {0} entries in it", entries.Length);
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update"))
                if (key != null)
                {
                    object requiredValue = key.GetValue("RebootRequired");
                    if (requiredValue != null)
                    {
                        // Any positive RebootRequired value counts, while 0 does not. A value that
                        // Convert.ToInt32 can't convert throws out of the property.
                        if (Convert.ToInt32(requiredValue) > 0)
                        {
                            return string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\RunOnce\RebootRequired is True");
                        }
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Updates\UpdateExeVolatile"))
                if (key != null)
                {
                    object flags = key.GetValue("Flags");
                    if (flags != null)
                    {
                        // Only the two lowest bits are tested. Flags of 1, 2 or 3 count as
                        // pending, while 4 gives 4 & 3 = 0 and is ignored.
                        if ((Convert.ToInt32(flags) & 3) > 0)
                        {
                            return string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\UpdatesUpdateExeVolatile\Flags value is {0}", flags);
                        }
                    }
                }
                // The empty result is what makes RebootPending false.
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a new list on each call: a shared heading, then numbered steps for the detected
        /// version. The first branch that matches returns, so each version gets exactly one set of
        /// steps.
        /// </summary>
        public List<string> InstallMSMQInstructions
        {
            get
            {
                var instructions = new List<string>();
                instructions.Add("To install Microsoft Message Queuing, please follow the instructions below:");
                // Server 2012 and 2012 R2 are walked through Server Manager's Add Roles and
                // Features wizard, with a note about an alternate source path.
                if (SystemInfo.Version == WindowsVersion.WindowsServer2012 || SystemInfo.Version == WindowsVersion.WindowsServer2012R2)
                {
                    instructions.Add(" 1. Open Windows Server Manager, click on the Dashboard, and select \"(2) Add roles and features\".");
                    instructions.Add(" 2. Click the 'Next' button on the optional \"Before you begin\" page if it is displayed.");
                    instructions.Add(" 3. Ensure that the\"Role-based or feature-based installed\" radio button is selected, and click the 'Next' button.");
                    instructions.Add(" 4. Ensure that your server is selected, and click the 'Next' button to go to the 'Server Roles' page.");
                    instructions.Add(" 5. At the 'Server Roles' page, click the 'Next' button to go to the 'Features' page.");
                    instructions.Add(" 6. At the 'Features' page, click the triangle next to the 'Message Queuing' option to view its children.");
                    instructions.Add(" 7. Click the triangle next to the 'Message Queueing Services' to view its children.");
                    instructions.Add(" 8. Click all the checkboxes directly underneath the 'Message Queueing Services' option.");
                    instructions.Add("    NOTE: When you check the 'HTTP Support' checkbox, an 'Add Roles and Features Wizard' popup dialog may appear.");
                    instructions.Add("    If it appears, click the 'Add Features' button to continue.");
                    instructions.Add("    You do NOT need to select the 'Message Queuing DCOM Proxy' checkbox.");
                    instructions.Add(" 9. Click the 'Next' button to go to the 'Web Server Role (IIS)' page.");
                    instructions.Add("10. Click the 'Next' button to go to the 'Select Role Services' page.");
                    instructions.Add("11. Click the 'Next' button to go to the 'Confirm installation selections' page.");
                    instructions.Add("    IMPORTANT: At the 'Confirm installation selections' page, if there is a yellow text box at the top that is asking");
                    instructions.Add("        \"Do you need to specify an alternate source path? ...\"");
                    instructions.Add("    Then insert your Windows installation media/DVD and click the 'Specify an alternate source path' link at the bottom of the page");
                    instructions.Add("12. Click the 'Install' button to complete the installation.");
                    return instructions;

                }
                // XP goes through Add/Remove Windows Components and needs the installation CD.
                if (SystemInfo.Version == WindowsVersion.WindowsXP)
                {
                    instructions.Add(" 1. Open the Windows Control Panel and double-click 'Add or Remove Programs'.");
                    instructions.Add(" 2. Click the 'Add/Remove Windows Components' button in the left pane.");
                    instructions.Add(" 3. A 'Windows Component Wizard' popup dialog will appear.");
                    instructions.Add(" 4. Check the 'Message Queuing' checkbox and then click the 'Details...' button.");
                    instructions.Add(" 5. A 'Message Queuing' Details popup dialog box will appear.");
                    instructions.Add(" 6. Ensure that all checkboxes in the 'Message Queuing' Details window are checked, and click the 'OK' button.");
                    instructions.Add(" 7. Click the 'Next' button to complete the installation.");
                    instructions.Add("    NOTE: You must have your Windows XP SP2 or SP3 installation CD inserted in your CD drive to complete the installation.");
                    return instructions;

                }
                // Server 2003 selects Message Queuing under Application Server, along with the IIS
                // and ASP.NET items listed.
                if (SystemInfo.Version == WindowsVersion.WindowsServer2003 || SystemInfo.Version == WindowsVersion.WindowsServer2003R2)
                {
                    instructions.Add(" 1. Open the Windows Control Panel and double-click 'Add or Remove Programs'.");
                    instructions.Add(" 2. Click the 'Add/Remove Windows Components' button in the left pane.");
                    instructions.Add(" 3. A 'Windows Component Wizard' popup dialog will appear.");
                    instructions.Add(" 4. Ensure that the 'Application Server' checkbox is checked.");
                    instructions.Add(" 5. Click on the 'Application Server' name, and click the 'Details...' button.");
                    instructions.Add(" 6. An 'Application Server' popup dialog will appear.  Ensure the following checkbox items are checked:");
                    instructions.Add("        Application Server Console.");
                    instructions.Add("        ASP.NET");
                    instructions.Add("        Internet Information Services (IIS)");
                    instructions.Add("        Message Queuing");
                    instructions.Add(" 7. Click on the 'Internet Information Services (IIS)' name, and click the 'Details...' button.");
                    instructions.Add(" 8. An 'Internet Information Services (IIS)' Details popup dialog box will appear.");
                    instructions.Add(" 9. Ensure that all checkboxes in the Internet Information Services (IIS)' Details window are checked.");
                    instructions.Add("10. Click on the 'World Wide Web Service' name, and click the 'Details...' button.");
                    instructions.Add("11. A 'World Wide Web Service' popup dialog will appear.");
                    instructions.Add("12. Ensure that all checkboxes are checked, and press the 'OK' button to close the window.");
                    instructions.Add("13. Press the 'OK' button on the 'Internet Information Services (ISS)' dialog to close the window.");
                    instructions.Add("14. Press the 'OK' button on the 'Application Server' dialog to close the window.");
                    instructions.Add("15. Click the 'Next' button to complete the installation.");
                    instructions.Add("    NOTE: You must have your Windows 2003 installation CD inserted in your CD drive to complete the installation.");
                    return instructions;

                }
                // Server 2008 and 2008 R2 add three named Message Queuing child items through the
                // Features node.
                if (SystemInfo.Version == WindowsVersion.WindowsServer2008 || SystemInfo.Version == WindowsVersion.WindowsServer2008R2)
                {
                    instructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'.");
                    instructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    instructions.Add(" 3. Select the 'Features' item in the tree view on the left.");
                    instructions.Add(" 4. Click the 'Add Features' link in the right side viewing pane.");
                    instructions.Add(" 5. Click the '+' sign next to the 'Message Queuing' option to view its children.");
                    instructions.Add(" 6. Click the '+' sign next to the 'Message Queuing Services' option and select the following child items:");
                    instructions.Add("        Message Queuing Server");
                    instructions.Add("        Message Queuing Triggers");
                    instructions.Add("        HTTP Support");
                    instructions.Add(" 7. Click the 'Install' button to complete the installation.");
                    return instructions;

                }
                // Vista, 7, 8 and 8.1 share the same selection steps and differ only in the
                // wording of the first two steps.
                if (SystemInfo.Version == WindowsVersion.WindowsVista)
                {
                    instructions.Add(" 1. Open the Windows Control Panel and double-click 'Programs and Features'.");
                    instructions.Add(" 2. Click the 'Turn Windows features on or off' link in the left pane.");
                    instructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
                    instructions.Add(" 4. Click the '+' sign next to the 'Microsoft Message Queue (MSMQ) Server' option to view its children.");
                    instructions.Add(" 5. Click the '+' sign next to the 'Microsoft Message Queue (MSMQ) Server Core' option and select ALL child checkboxes (including any children's children).");
                    instructions.Add(" 6. Do not check the 'MSMQ DCOM Proxy' option.");
                    instructions.Add(" 7. Click the 'OK' button complete the installation.");
                    return instructions;

                }
                if (SystemInfo.Version == WindowsVersion.Windows7)
                {
                    instructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
                    instructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    instructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
                    instructions.Add(" 4. Click the '+' sign next to the 'Microsoft Message Queue (MSMQ) Server' option to view its children.");
                    instructions.Add(" 5. Click the '+' sign next to the 'Microsoft Message Queue (MSMQ) Server Core' option and select ALL child checkboxes (including any children's children).");
                    instructions.Add(" 6. Do not check the 'MSMQ DCOM Proxy' option.");
                    instructions.Add(" 7. Click the 'OK' button complete the installation.");
                    return instructions;

                }
                if (SystemInfo.Version == WindowsVersion.Windows8 || SystemInfo.Version == WindowsVersion.Windows81)
                {
                    instructions.Add(" 1. Open the Windows Control Panel and click 'Programs and Features'");
                    instructions.Add(" 2. Click the 'Turn Windows Features On or Off' link in the upper left corner of the control panel.");
                    instructions.Add(" 3. A 'Windows Features' popup dialog will appear.");
                    instructions.Add(" 4. Click the '+' sign next to the 'Microsoft Message Queue (MSMQ) Server' option to view its children.");
                    instructions.Add(" 5. Click the '+' sign next to the 'Microsoft Message Queue (MSMQ) Server Core' option and select ALL child checkboxes (including any children's children).");
                    instructions.Add(" 6. Do not check the 'MSMQ DCOM Proxy' option.");
                    instructions.Add(" 7. Click the 'OK' button complete the installation.");
                    return instructions;

                }
                // Fallback for unmatched versions. The heading and both steps sit in a single
                // element separated by Environment.NewLine, so after string.Join the shown text
                // looks the same as a multi-line list.
                List<string> defaultInstructions = new List<string>();
                defaultInstructions.Add("To install Microsoft Message Queuing, please follow the instructions below:" + Environment.NewLine + " 1. Open the Windows Control Panel." + Environment.NewLine + " 2. Go to Add/Remove Programs.");
                return defaultInstructions;
            }
        }

        #endregion




    }

}
