using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace InstallerCustomActions.Tests
{
    /// <summary>
    /// Runs every test with the settings the README's commands use: MONO_IOMAP=all for the
    /// backslash paths, Mono's file-backed registry in a temporary folder, and stubs/bin first on
    /// PATH with the stand-ins' log in a temporary file.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ica-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string StubLog = Path.Combine(Root, "stubs.log");

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("STUB_LOG", StubLog);
            var stubBin = Path.Combine(RepositoryRoot, "stubs", "bin");
            Environment.SetEnvironmentVariable("PATH", stubBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>A new empty folder under the test root.</summary>
        public static string NewFolder()
        {
            var path = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A stand-in installer session holding the given NAME=VALUE properties.</summary>
        public static Session NewSession(params string[] properties)
        {
            var session = new Session();
            foreach (var pair in properties)
            {
                var split = pair.IndexOf('=');
                session[pair.Substring(0, split)] = pair.Substring(split + 1);
            }
            return session;
        }

        public static string ReadStubLog()
        {
            return File.Exists(StubLog) ? File.ReadAllText(StubLog) : string.Empty;
        }
    }
}
