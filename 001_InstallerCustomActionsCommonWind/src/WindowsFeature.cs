/*
 * Enables Windows optional features listed in installer properties, choosing the property and the
 * tool from the OS major and minor version. The constructor maps the version to the private
 * NTVersion enum once, and EnableFeatures switches on it: versions 603, 602 and 601 go to DISM,
 * and 600 goes to pkgmgr. The DISM path enables every feature that is not yet installed in one
 * batch, re-queries each one through WMI Win32_OptionalFeature, and retries the rest one at a
 * time. It stops with a message box at the first feature that still is not enabled. Process
 * launching goes through IExecuteProcess so it can be replaced.
 */
namespace InstallerCustomActions.Common.WindowsFeatures
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Windows.Forms;

    public class WindowsFeature : IWindowsFeature
    {
        private readonly log4net.ILog _log;
        private readonly ISession _session;
        private readonly NTVersion _osNTVersion;
        private readonly IExecuteProcess _executeProcess;

        /// <summary>
        /// Uses the real ExecuteProcess.
        /// </summary>
        public WindowsFeature(log4net.ILog log, ISession session) : this(log, session, new ExecuteProcess())
        {
        }

        public WindowsFeature(log4net.ILog log, ISession session, IExecuteProcess executeProcess)
        {
            _log = log;
            _session = session;
            NTVersion version;

            // Concatenates the major version, a literal 0 and the minor version, e.g. 6.1 gives
            // "601", which parses to Win7_2008R2. TryParse also accepts numbers that match no
            // member, e.g. 10.0 gives "1000", so the IsDefined check is what maps such values to
            // NotSupported. A failed parse leaves 0, which is NotSupported.
            Enum.TryParse(
                string.Format("{0}0{1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor),
                out version);
            _osNTVersion = Enum.IsDefined(typeof(NTVersion), version) ? version : NTVersion.NotSupported;

            _executeProcess = executeProcess;
        }

        public bool IsOSSupported
        {
            get { return _osNTVersion != NTVersion.NotSupported; }
        }

        public bool EnableFeatures()
        {
            _log.Debug("+WindowsFeature.EnableFeatures");
            if (!IsOSSupported)
            {
                _log.ErrorFormat("Enable Features does not support OS: {0}", Environment.OSVersion.VersionString);
                return false;
            }
            // Logs the numeric value, e.g. 601.
            _log.InfoFormat("Enabling Features for NT version: {0}", (int)_osNTVersion);
            bool retVal = false;

            // Every member except NotSupported has a case, and NotSupported has already returned
            // above.
            switch (_osNTVersion)
            {
                case NTVersion.Win81_2012R2:
                    retVal = DismEnableFeatures(_session["FEATURES_WIN81_2012R2"]);
                    break;
                case NTVersion.Win8_2012:
                    retVal = DismEnableFeatures(_session["FEATURES_WIN8_2012"]);
                    break;
                case NTVersion.Win7_2008R2:
                    retVal = DismEnableFeatures(_session["FEATURES_WIN7_2008R2"]);
                    break;
                case NTVersion.Vista_2008:
                    retVal = PkgMgrEnableFeatures(_session["FEATURES_VISTA_2008"]);
                    break;
            }
            _log.Debug("-WindowsFeature.EnableFeatures");
            return retVal;
        }

        private bool DismEnableFeatures(string delimitedfeatures)
        {
            _log.Debug("+WindowsFeature.DismEnableFeatures");

            // Only 601 and later reach DISM from EnableFeatures; this guard returns false for
            // anything older.
            if (_osNTVersion < NTVersion.Win7_2008R2)
            {
                _log.ErrorFormat("DismEnableFeatures does not support OS version: {0}", Environment.OSVersion.VersionString);
                return false;
            }

            var dismWorkingDirectory = Constants.WindowsSysnative;
            var dismEnableArgs = "/online /norestart /enable-feature";

            // On 602 and later, /all also enables the parent features that the named features
            // depend on; 601 gets no /all.
            if (_osNTVersion >= NTVersion.Win8_2012)
            {
                dismEnableArgs = string.Format("{0} /all", dismEnableArgs);
            }

            var dismBaseArgs = dismEnableArgs;

            // An InstallState of 1 means enabled. Any other value, including the 0 that
            // GetInstallState returns on error, counts as still to do. Names are used exactly as
            // split, including any spaces.
            var remainingFeatures = delimitedfeatures.Split(',').Where(featureName => GetInstallState(featureName) != 1).ToList();

            if (remainingFeatures.Any())
            {
                _log.DebugFormat("Enabling features as a batch. Feature names: {0}", string.Join(",", remainingFeatures));

                // For "A,B" on 602, the arguments become "/online /norestart /enable-feature /all
                // /featurename:A /featurename:B".
                dismEnableArgs = string.Format("{0} /featurename:{1}", dismEnableArgs, string.Join(" /featurename:", remainingFeatures));
                // The DISM exit code is only logged; success is judged by the WMI re-query below.
                var result = _executeProcess.Start("DISM", dismEnableArgs, true, dismWorkingDirectory);
                _log.InfoFormat("DISM enable all features result: {0}", result);
            }

            remainingFeatures.Clear();
            // The second WMI pass finds what the batch left unenabled; if nothing remains,
            // enableSucceeded stays true and the loop is skipped.
            remainingFeatures = delimitedfeatures.Split(',').Where(featureName => GetInstallState(featureName) != 1).ToList();
            bool enableSucceeded = true;

            if (remainingFeatures.Any())
            {
                _log.InfoFormat("Failed to enable features as a batch. Proceeding to enable features one at a time.");
                foreach (var featureName in remainingFeatures)
                {
                    InstallerCommon.UpdateProgressMessage(_session, "EnableWindowsFeatures", "", string.Format("Enabling Windows feature: {0}...", featureName));
                    // Built from dismBaseArgs rather than dismEnableArgs, so each retry names a
                    // single feature instead of extending the batch string.
                    dismEnableArgs = string.Format("{0} /featurename:{1}", dismBaseArgs, featureName);
                    var result = _executeProcess.Start("DISM", dismEnableArgs, true, dismWorkingDirectory);
                    _log.InfoFormat("DISM enable feature result: {0}", result);
                    enableSucceeded = GetInstallState(featureName) == 1;
                    if (!enableSucceeded)
                    {
                        FailedToEnableMessage(featureName);
                        // Stops at the first feature that stays unenabled, so later features are
                        // not attempted and the method returns false.
                        break;
                    }
                }
            }

            _log.Debug("-WindowsFeature.DismEnableFeatures");
            return enableSucceeded;
        }

        /// <summary>
        /// Returns the InstallState of the Win32_OptionalFeature instance with that name. It
        /// returns 0 when the OS is older than 601, when the WMI lookup throws (e.g. for an unknown
        /// name) or when the value does not parse.
        /// </summary>
        private int GetInstallState(string featureName)
        {
            _log.DebugFormat("+WindowsFeature.GetInstallState featureName: {0}", featureName);
            var retVal = 0;
            if (_osNTVersion < NTVersion.Win7_2008R2)
            {
                _log.WarnFormat("GetInstallState only supports NT version {0} and higher.", (int)NTVersion.Win7_2008R2);
            }
            else
            {
                try
                {
                    // ManagementObject binds lazily, so the WMI lookup runs, and can throw, when
                    // Properties is first read inside the try.
                    var featurePath = string.Format("Win32_OptionalFeature.Name='{0}'", featureName);

                    using (ManagementObject optionalFeature = new ManagementObject(new ManagementPath(featurePath)))
                    {
                        foreach (PropertyData property in optionalFeature.Properties)
                        {
                            if (property.Name.Equals("InstallState"))
                            {
                                Int32.TryParse(property.Value.ToString(), out retVal);
                                _log.InfoFormat("{0} install state: {1}.", featurePath, property.Value);
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.ErrorFormat("Exception getting feature install state: {0}", e);
                }
            }
            _log.DebugFormat("-WindowsFeature.GetInstallState featureName: {0}", featureName);
            return retVal;
        }

        private bool PkgMgrEnableFeatures(string delimitedfeatures)
        {
            _log.Debug("+WindowsFeature.PkgMgrEnableFeatures");
            // pkgmgr takes semicolon-separated names after /iu:, e.g. "A,B" becomes /iu:A;B. Its
            // exit code is only logged, and the method returns true regardless.
            delimitedfeatures = delimitedfeatures.Replace(',', ';');
            var pkgMgrWorkingDirectory = Constants.WindowsSysnative;
            var pkgMgrEnableArgs = string.Format("/quiet /norestart /iu:{0}", delimitedfeatures);
            var result = _executeProcess.Start("pkgmgr", pkgMgrEnableArgs, true, pkgMgrWorkingDirectory);
            _log.DebugFormat("pkgmgr enable features result: {0}", result);

            _log.Debug("-WindowsFeature.PkgMgrEnableFeatures");
            return true;
        }

        private void FailedToEnableMessage(string featureName)
        {
            // Shown with a single OK button; DismEnableFeatures then stops and returns false.
            MessageBoxWrapper windowMessage = new MessageBoxWrapper();
            string messageNotification = string.Format("Failed to enable windows feature :{0}.", featureName);
            messageNotification = string.Format("{0}\nThis feature is necessary for this install to complete.", messageNotification);
            windowMessage.Show(messageNotification, "WARNING. Windows Enable Feature", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Each value is the major version times 100 plus the minor version, matching the
        /// constructor's string, which lets the &lt; and &gt;= comparisons in the DISM code order
        /// the versions.
        /// </summary>
        private enum NTVersion
        {
            NotSupported = 0,
            Vista_2008 = 600,
            Win7_2008R2 = 601,
            Win8_2012 = 602,
            Win81_2012R2 = 603
        }
    }
}
