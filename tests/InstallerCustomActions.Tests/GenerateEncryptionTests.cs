using System.IO;
using System.Xml;
using garbenia.IA.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace InstallerCustomActions.Tests
{
    public class GenerateEncryptionTests
    {
        [Fact]
        public void GenerateEncryption_writes_key_and_vector_into_ConfigurationProperties()
        {
            var installDir = TestEnvironment.NewFolder();
            Directory.CreateDirectory(Path.Combine(installDir, "Configuration"));
            var xmlPath = Path.Combine(installDir, "Configuration", "ConfigurationProperties.xml");
            File.WriteAllText(xmlPath, "<configuration><properties></properties></configuration>");

            var result = UpdateConfiguration.GenerateEncryption(TestEnvironment.NewSession("INSTALLDIR=" + installDir));

            Assert.Equal(ActionResult.Success, result);
            var xml = new XmlDocument();
            xml.Load(xmlPath);
            Assert.NotEmpty(xml.SelectSingleNode("configuration/properties/encryptionKey").InnerText);
            Assert.NotEmpty(xml.SelectSingleNode("configuration/properties/encryptionInitVector").InnerText);
        }
    }
}
