/*
 * Base for configurations stored as child elements of configuration/properties in an XML file. It
 * finds the file, loads each element's name and text into the base cache, and writes changes by
 * editing and saving the whole file. The found path is cached and cleared on every reset, so each
 * reload searches again. The file is parsed afresh on each load and each write. When no file
 * exists, an empty in-memory document is used, so every value reads as its default.
 */
using Garbenia.EAC.Utilities.CommonEnums;
using Garbenia.EAC.Utilities.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Configuration = Garbenia.EAC.Utilities.Configuration.Configuration;

namespace Garbenia.EAC.Utilities.Configuration
{
	public abstract class XMLFileConfiguration : Configuration
	{
		/// <summary>
		/// Extra directories, relative to IntelliMAccessHome, that are searched in order after the
		/// assembly directory. The list is empty unless a subclass adds entries.
		/// </summary>
		protected List<string> AdditionalFilePaths = new List<string>();

		protected const DeploymentEnvironments DeploymentEnvironment_Default = DeploymentEnvironments.Local;

		private const string XMLRoot = "configuration";
		private const string XMLRootChild1 = "properties";
		private const string XMLPathDivider = "/";

		private const string PropertiesPath = XMLRoot + XMLPathDivider + XMLRootChild1;
		private const string PropertiesPathPrefix = PropertiesPath + XMLPathDivider;
		private const string ConfigurationDirectory = "Configuration";

		private string _XMLFilePath;

		protected XMLFileConfiguration()
			: base()
		{
		}

		protected abstract string XMLFileName { get; }

		protected override string SourceDescription => string.IsNullOrEmpty(XMLFilePath) ? $"{XMLFileNameAndExtension} not found." : XMLFilePath;

		protected override void LoadValues()
		{
			// Only direct children of properties are read, and each element name becomes a
			// lowercased key. Two elements whose names differ only by case make Dictionary.Add
			// throw.
			var properties = XMLDocument.SelectNodes(PropertiesPath + XMLPathDivider + "*");
			foreach (XmlNode property in properties)
			{
				AddValue(property.Name, property.InnerText);
			}
		}

		protected override void InnerSetValue(string propertyName, string value)
		{
			SetXMLValue(propertyName, value);
		}

		protected override void InnerSetValue<T>(string propertyName, T value)
		{
			SetXMLValue(propertyName, AsString(value));
		}

		/// <summary>
		/// Clearing the cached path makes the next access run FindXMLFilePath again, so a file
		/// added after startup is found on the next reload.
		/// </summary>
		protected override void InnerResetValues()
		{
			XMLFilePath = string.Empty;
			base.InnerResetValues();
		}

		/// <summary>
		/// No document is cached: every access reloads and parses the file, or builds the empty
		/// default.
		/// </summary>
		private XmlDocument XMLDocument
		{
			get
			{
				string xmlFilePath = XMLFilePath;

				if (File.Exists(xmlFilePath))
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(xmlFilePath);
					return xmlDocument;
				}
				return CreateDefaultXMLDocument();
			}
		}

		private XmlDocument CreateDefaultXMLDocument()
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement rootElement = xmlDocument.CreateElement(XMLRoot);
			xmlDocument.AppendChild(rootElement);
			XmlElement child1Element = xmlDocument.CreateElement(XMLRootChild1);
			rootElement.AppendChild(child1Element);

			return xmlDocument;
		}

		private string XMLFileNameAndExtension => $"{XMLFileName}.xml";

		protected virtual bool CreateXMLFileIfNotFound => false;

		private string XMLFilePath
		{
			get
			{
				// An empty result means nothing was found, and that is not cached, so the search
				// repeats on each access until a file appears.
				if (string.IsNullOrEmpty(_XMLFilePath))
				{
					_XMLFilePath = FindXMLFilePath();
				}
				return _XMLFilePath;
			}
			set
			{
				_XMLFilePath = value;
			}
		}

		/// <summary>
		/// Search order is: the assembly's directory, then each AdditionalFilePaths entry under
		/// IntelliMAccessHome, then home/Configuration/&lt;environment&gt;, then
		/// home/Configuration, then home itself. The first existing file wins.
		/// </summary>
		private string FindXMLFilePath()
		{
			string candidatePath = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), XMLFileNameAndExtension);
			string configFilePath = candidatePath;

			if (Logger.IsDebugEnabled) { Logger.Debug($"Looking for configuration file as {candidatePath}"); };
			if (!File.Exists(candidatePath))
			{


				foreach (string aPath in AdditionalFilePaths)
				{
					candidatePath = Path.Combine(EnvironmentConfiguration.IntelliMAccessHome, aPath, XMLFileNameAndExtension);
					if (Logger.IsDebugEnabled) { Logger.Debug($"Looking for configuration file as {candidatePath}"); };
					if (File.Exists(candidatePath))
					{
						// Stops at the first existing file. If none exists, candidatePath is left
						// at the last path tried, and the check below continues the search.
						break;
					}
				}



				if (!File.Exists(candidatePath))
				{
					string environment;
					// Development maps to the folder "dev" and Development26 to "dev26". Any other
					// environment uses its enum name, so Local searches Configuration/Local.
					if (EnvironmentConfiguration.DeploymentEnvironment == DeploymentEnvironments.Development)
					{
						environment = "dev";
					}
					else if (EnvironmentConfiguration.DeploymentEnvironment == DeploymentEnvironments.Development26)
					{
						environment = "dev26";
					}
					else
					{
						environment = EnvironmentConfiguration.DeploymentEnvironment.ToString();
						}
					candidatePath = Path.Combine(EnvironmentConfiguration.IntelliMAccessHome, ConfigurationDirectory, environment, XMLFileNameAndExtension);
					if (Logger.IsDebugEnabled) { Logger.Debug($"Looking for configuration file as {candidatePath}"); };
					if (!File.Exists(candidatePath))
					{
						candidatePath = Path.Combine(EnvironmentConfiguration.IntelliMAccessHome, ConfigurationDirectory, XMLFileNameAndExtension);
						if (Logger.IsDebugEnabled) { Logger.Debug($"Looking for configuration file as {candidatePath}"); };
						if (!File.Exists(candidatePath))
						{
							candidatePath = Path.Combine(EnvironmentConfiguration.IntelliMAccessHome, XMLFileNameAndExtension);
						}
					}
				}
			}
			if (!File.Exists(candidatePath))
			{
				if (Logger.IsDebugEnabled) { Logger.Debug($"Configuration file not found for {XMLFileNameAndExtension}"); };
				if (CreateXMLFileIfNotFound)
				{

					// A created file always goes in the assembly's directory, the first candidate,
					// not under IntelliMAccessHome.
					candidatePath = configFilePath;
					CreateDefaultXMLFile(candidatePath);
				}
			}
			if (!File.Exists(candidatePath))
			{
				// The empty result is what SourceDescription reports as "<name>.xml not found."
				return String.Empty;
			}
			return candidatePath;
		}

		private void CreateDefaultXMLFile(string path)
		{
			var xmlDocument = CreateDefaultXMLDocument();
			SaveXMLFile(xmlDocument, path);
		}

		private void SaveXMLFile(XmlDocument xmlDocument, string filePath)
		{
			xmlDocument.Save(filePath);
			if (Logger.IsDebugEnabled) { Logger.Debug($"Configuration values saved to {filePath}."); };
		}

		private void SetXMLValue(string propertyName, string value)
		{
			XmlDocument xmlDocument = XMLDocument;
			// The property name is used as-is in the XPath and as the element name, so it must be
			// a valid XML name. Unlike reads, this match is case-sensitive.
			XmlNode xmlNode = xmlDocument.SelectSingleNode(PropertiesPathPrefix + propertyName);

			// this should be a property set element - versus the actual value itself
			if (xmlNode == null)
			{
				xmlNode = xmlDocument.CreateElement(propertyName);
				xmlDocument.SelectSingleNode(PropertiesPath).AppendChild(xmlNode);
			}
			xmlNode.InnerText = value;

			// Rewrites the whole file. The base SetValue then resets the cache, so the next read
			// reloads the saved file.
			SaveXMLFile(xmlDocument, this.XMLFilePath);
		}
	}
}
