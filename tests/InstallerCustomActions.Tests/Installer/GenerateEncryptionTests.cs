/*
 * Checks the custom action that rewrites the encryption settings in
 * Configuration\ConfigurationProperties.xml under INSTALLDIR. One test seeds the file with an old
 * key and no vector and checks the values that replace them. The other leaves the install folder
 * empty to show that the action still succeeds and creates nothing.
 */
using System;
using System.IO;
using System.Xml;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace InstallerCustomActions.Tests.Installer
{
    public class GenerateEncryptionTests
    {
        [Fact]
        public void GenerateEncryption_replaces_key_and_vector_in_ConfigurationProperties()
        {
            var installDir = TestEnvironment.NewFolder();
            Directory.CreateDirectory(Path.Combine(installDir, "Configuration"));
            var xmlPath = Path.Combine(installDir, "Configuration", "ConfigurationProperties.xml");
            // The seed has an encryptionKey but no encryptionInitVector, so the vector assert
            // below also shows that a missing element gets added.
            File.WriteAllText(xmlPath, "<configuration><properties><encryptionKey>old</encryptionKey></properties></configuration>");

            var result = UpdateConfiguration.GenerateEncryption(TestEnvironment.NewSession("INSTALLDIR=" + installDir));

            Assert.Equal(ActionResult.Success, result);
            var xml = new XmlDocument();
            xml.Load(xmlPath);
            // The new key must be Base64 text that decodes to exactly 32 bytes; the old plain
            // "old" text would fail here.
            Assert.Equal(32, Convert.FromBase64String(xml.SelectSingleNode("configuration/properties/encryptionKey").InnerText).Length);
            // The vector is checked only by its text length of 16 characters, not decoded.
            Assert.Equal(16, xml.SelectSingleNode("configuration/properties/encryptionInitVector").InnerText.Length);
            // Exactly one key element shows the old one was replaced, not joined by a second.
            Assert.Single(xml.SelectNodes("configuration/properties/encryptionKey"));
        }

        [Fact]
        public void GenerateEncryption_without_ConfigurationProperties_writes_nothing()
        {
            var installDir = TestEnvironment.NewFolder();

            Assert.Equal(ActionResult.Success, UpdateConfiguration.GenerateEncryption(TestEnvironment.NewSession("INSTALLDIR=" + installDir)));
            // Not even a Configuration folder may appear when the file is absent.
            Assert.Empty(Directory.GetFileSystemEntries(installDir));
        }
    }
}
