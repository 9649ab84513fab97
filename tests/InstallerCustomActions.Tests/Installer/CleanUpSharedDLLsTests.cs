using System.IO;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;
using SharedDlls = InstallerCustomActions.Common.CleanUpSharedDll.CleanUpSharedDll;

namespace InstallerCustomActions.Tests.Installer
{
    public class CleanUpSharedDLLsTests
    {
        [Fact]
        public void CleanUpSharedDLLs_removes_the_entries_and_files_under_the_listed_folders_only()
        {
            var listed = TestEnvironment.NewFolder();
            var other = TestEnvironment.NewFolder();
            Directory.CreateDirectory(Path.Combine(listed, "sub"));
            var inListed = Path.Combine(listed, "sub", "a.dll");
            var inOther = Path.Combine(other, "b.dll");
            // This file sits in the listed folder but gets no registry value. It surviving shows
            // that deletion follows the registry entries, not whatever files the folder holds.
            var notShared = Path.Combine(listed, "c.dll");
            foreach (var file in new[] { inListed, inOther, notShared })
                File.WriteAllText(file, "x");
            using (var key = Registry.LocalMachine.CreateSubKey(SharedDlls.sharedKeyPath))
            {
                // Each full file path is its own value name under the key, so the action has to
                // match value names against the listed folder, including its subfolders.
                key.SetValue(inListed, 1, RegistryValueKind.DWord);
                key.SetValue(inOther, 1, RegistryValueKind.DWord);
            }

            // The property names only the first folder, so the second folder's entry is the
            // control that must be left in both the registry and on disk.
            var result = CleanUpSharedDLLCustomActions.CleanUpSharedDLLs(TestEnvironment.NewSession("SHARED_DLL_DIRECTORIES=" + listed));

            Assert.Equal(ActionResult.Success, result);
            using (var key = Registry.LocalMachine.OpenSubKey(SharedDlls.sharedKeyPath))
            {
                Assert.Null(key.GetValue(inListed));
                Assert.NotNull(key.GetValue(inOther));
            }
            Assert.False(File.Exists(inListed));
            Assert.True(File.Exists(inOther));
            Assert.True(File.Exists(notShared));
        }
    }
}
