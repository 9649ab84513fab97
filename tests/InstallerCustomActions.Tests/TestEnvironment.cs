using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

// The tests share the process environment, the registry and the stand-ins' log: run them one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallerCustomActions.Tests
{
    /// <summary>
    /// Gives the tests what the README's start command sets up: stubs/bin first on PATH, and the
    /// stand-ins' log (STUB_LOG) in a temporary file. MONO_IOMAP and MONO_REGISTRY_PATH come from
    /// tests.runsettings. Touch this class before running an action so that the processes it
    /// starts inherit these settings.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ica-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string StubLog = Path.Combine(Root, "stubs.log");

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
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

    public static class Output
    {
        /// <summary>What the action writes to standard output (the stand-in Session's log) while it runs.</summary>
        public static string Of(Action action)
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString();
        }
    }
}
