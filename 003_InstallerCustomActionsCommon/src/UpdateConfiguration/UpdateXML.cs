using System;
using System.Security.Cryptography;
using System.Xml;
using log4net;
using System.IO;

namespace InstallerCustomActions.Common.UpdateConfiguration
{
    public class UpdateXML : IUpdateXML
    {
        private readonly ILog _log;

        public UpdateXML(ILog log)
        {
            _log = log;
        }
        
        /// <summary>
        /// Writes a newly generated key and vector into Configuration\ConfigurationProperties.xml
        /// under the install directory. Any values already there are replaced, and every call
        /// produces different ones.
        /// </summary>
        public void GenerateEncryption(string sInstallDir)
        {
            var rij = new RijndaelManaged();
            rij.GenerateIV();
            rij.GenerateKey();

            var xmlDoc = new XmlDocument();

            string path = Path.Combine(sInstallDir, @"Configuration\ConfigurationProperties.xml");
            try
            {
                // A failed load is only logged, not rethrown; the empty document then has no
                // properties to update.
                xmlDoc.Load(path);
            }
            catch
            {
                _log.Debug("Unable to Load ConfigurationProperties.xml. It has been uninstalled by older version and not yet installed by new installer. ");
            }

            var node = xmlDoc.SelectSingleNode("configuration/properties");
            if (node == null)
            {
                // Nothing to write into until the new installer puts the file in place.
                rij.Dispose();
                return;
            }
            var keynode = xmlDoc.SelectSingleNode("configuration/properties/encryptionKey");
            if (keynode == null)
            {
                // Missing elements are appended as children of configuration/properties.
                keynode = xmlDoc.CreateElement("encryptionKey");
                node.AppendChild(keynode);
            }
            // RijndaelManaged generates a 256-bit key by default, which encodes to 44 base64
            // characters.
            keynode.InnerXml = Convert.ToBase64String(rij.Key);

            var ivnode = xmlDoc.SelectSingleNode("configuration/properties/encryptionInitVector");
            if (ivnode == null)
            {
                ivnode = xmlDoc.CreateElement("encryptionInitVector");
                node.AppendChild(ivnode);
            }
            ivnode.InnerXml = Convert.ToBase64String(rij.IV).Substring(0, 16);
            rij.Dispose();

            // A file that cannot be written fails the step; the caller logs it.
            xmlDoc.Save(path);
        }
    }
}
