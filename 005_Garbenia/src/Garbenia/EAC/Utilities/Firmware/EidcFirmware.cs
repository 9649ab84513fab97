/*
 * Loads an eIDC update package, from a file path or from raw bytes, into lists of download sets
 * grouped by kind. Each constructor first stores the data and its MD5 hex hash. It then builds a
 * name-to-bytes map of the contained files, either the zip entries or the single .bfw or .der
 * file. Next it obtains an instruction dataset, parsed from an XML file inside the zip or
 * generated for a single file. ProcessFiles walks the instruction tables in the order web,
 * database, firmware, certificate, filling the public lists and Has flags, and version and
 * generation are read last from the same tables.
 */
using Garbenia.EAC.Utilities.Controllers;
using Garbenia.EAC.Utilities.eIDCSerialNumber;
using Ionic.Zip;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Garbenia.EAC.Utilities.Firmware
{
	/// <summary>
	/// Instances are fully built only by the path or byte constructors; the log-only constructor
	/// leaves data, files and instructions null and just prepares empty lists.
	/// </summary>
	public class EidcFirmware
	{
		#region Constants

		private const string DBAttrFile = "attributes.cfg";
		/// <summary>
		/// Version written into generated instructions; GetFirmwareVersion treats a row carrying it
		/// as having no version and returns null.
		/// </summary>
		public const string IgnoreVersion = "99.99.99";

		#endregion

		#region Fields

		private readonly byte[] _data;
		private readonly string _hash;
		private readonly UpgradeFileDataSet _instructions;
		private readonly Version _version;
		/// <summary>
		/// Keyed by zip entry name including its folder path (for example "db/Users/a.cfg"), or by
		/// the bare file name for single files; folder matching in the web and database steps
		/// relies on these prefixes.
		/// </summary>
		private readonly Dictionary<string, byte[]> _files;
		private readonly eIDCGeneration _generation;
		/// <summary>
		/// Set only by GetGeneration, to the device type name matching the chosen generation; empty
		/// until then.
		/// </summary>
		private string _device;
		private readonly ILog _log;

		#endregion

		#region Properties

		/// <summary>
		/// Filled by the Process methods, one DownloadSet per instruction row of the matching kind.
		/// </summary>
		public List<DownloadSet> FirmwareFiles;
		public List<DownloadSet> WebFiles;
		public List<DownloadSet> DatabaseFiles;
		public List<DownloadSet> CertificateFiles;

		public string FileName { get; set; }
		public Version Version { get { return _version; } }
		public eIDCGeneration Generation { get { return _generation; } }
		public string Hash { get { return _hash; } }
		public Dictionary<string, byte[]> Files { get { return _files; } }
		public string Device { get { return _device; } }
		public bool IsPlus { get { return this.Generation == eIDCSerialNumber.eIDCGeneration.EIDCPlus; } }
		/// <summary>
		/// Each Has flag is set true by its Process method when a row of that kind is added, and is
		/// never reset to false by this class.
		/// </summary>
		public bool HasCertificateFiles { get; set; }
		public bool HasFirmwareFiles { get; set; }
		public bool HasWebFiles { get; set; }
		public bool HasDatabaseFiles { get; set; }

		#endregion

		#region Constructors
		/// <summary>
		/// The other constructors chain here so that the four lists exist before ProcessFiles
		/// appends to them.
		/// </summary>
		public EidcFirmware(ILog log)
		{
			_log = log;
			this.FirmwareFiles = new List<DownloadSet>();
			this.WebFiles = new List<DownloadSet>();
			this.DatabaseFiles = new List<DownloadSet>();
			this.CertificateFiles = new List<DownloadSet>();
			_device = string.Empty;
		}
		public EidcFirmware(ILog log, string fileName)
			: this(log)
		{
			string method = "EidcFirmware";

			if (string.IsNullOrEmpty(fileName))
			{
				_log.Error(method + " - fileName is null or empty");
				throw new ArgumentNullException(nameof(fileName));
			}

			if (!File.Exists(fileName))
			{
				_log.Error(method + " - " + fileName + " does not exist");
				throw new FileNotFoundException(fileName);
			}

			_log.Info(method + " - Reading firmware file " + fileName);

			var data = File.ReadAllBytes(fileName);

			if (data == null || data.Length == 0)
				throw new ArgumentException(@"No data received", nameof(data));

			_data = data;
			// The hash covers the whole package as read, not the individual files inside it.
			this._hash = this.HashData(_data);

			//make sure we are only working with the name of the file 
			//and not the full path
			var file = new FileInfo(fileName);

			// The extension alone picks the format: a .zip is unpacked and must carry its own XML
			// instructions, while a bare .bfw firmware or .der certificate gets a one-row
			// instruction set generated for it.
			if (file.Extension.Equals(".zip", StringComparison.OrdinalIgnoreCase))
			{
				_files = ExtractFiles();
				_instructions = GetInstructions();
			}
			else if (file.Extension.Equals(".bfw", StringComparison.OrdinalIgnoreCase))
			{
				_files = new Dictionary<string, byte[]>()
				{
					{file.Name, _data}
				};
				this._instructions = CreateFirmwareInstructions(file.Name, false);
			}
			else if (file.Extension.Equals(".der", StringComparison.OrdinalIgnoreCase))
			{
				_files = new Dictionary<string, byte[]>()
				{
					{file.Name, _data}
				};
				this._instructions = CreateFirmwareInstructions(file.Name, true);
			}
			else
				throw new ArgumentException(@"Unsupported firmware file type " + file.Extension, nameof(fileName));

			// Order matters: ProcessFiles and the version and generation lookups all read
			// _instructions and _files, which the branch above has just set.
			ProcessFiles();

			_version = GetFirmwareVersion();
			_generation = GetGeneration();
		}
		/// <summary>
		/// Always treats the bytes as a zip archive, since there is no extension to choose a
		/// single-file path.
		/// </summary>
		public EidcFirmware(ILog log, byte[] data)
			: this(log)
		{
			string method = "EidcFirmware";

			if (data == null || data.Length == 0)
			{
				_log.Error(method + " - data parameter is null or empty");
				throw new ArgumentException(@"No data received", nameof(data));
			}

			_data = data;
			this._hash = this.HashData(_data);
			_files = ExtractFiles();
			_instructions = GetInstructions();
			ProcessFiles();

			_version = GetFirmwareVersion();
			_generation = GetGeneration();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Produces lowercase hex without separators; for example BitConverter output "0A-FF"
		/// becomes "0aff".
		/// </summary>
		private string HashData(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
			{
				string hash = BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();

				_log.Debug("Generated hash is: " + hash);
				return hash;
			}
		}

		/// <summary>
		/// Reads the archive from memory; directory entries are skipped, and a repeated entry name
		/// overwrites the earlier bytes because the dictionary indexer is used.
		/// </summary>
		private Dictionary<string, byte[]> ExtractFiles()
		{
			var files = new Dictionary<string, byte[]>();

			using (MemoryStream ms = new MemoryStream(_data))
			using (ZipFile zip = Ionic.Zip.ZipFile.Read(ms))
			{
				foreach (ZipEntry e in zip)
				{
					if (e.IsDirectory) continue;

					files[e.FileName] = GetBytes(e.OpenReader());
					_log.Info(string.Format("Extracting {0}... {1} bytes", e.FileName, files[e.FileName].Length));
				}
			}

			return files;
		}

		/// <summary>
		/// Copies from the stream's current position to its end.
		/// </summary>
		private byte[] GetBytes(Stream stream)
		{
			using (var memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				return memoryStream.ToArray();
			}
		}

		/// <summary>
		/// Picks one XML file by name preference: first one containing "_full", then "_with", then
		/// "_firmware" (case-insensitive), else the first XML key in dictionary order. For example,
		/// keys "a_firmware.xml" and "b_full.xml" select "b_full.xml".
		/// </summary>
		private UpgradeFileDataSet GetInstructions()
		{
			string method = "GetInstructions";

			_log.Info(method + " - Getting Instructions");

			string instructionsFile = null;

			//first search for instructions that are "Full" Instruction Sets
			var xmlFiles = Files.Keys.Where(k => k.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).ToList();

			if (!xmlFiles.Any())
			{
				throw new ArgumentNullException("No instruction set found");
			}

			instructionsFile = xmlFiles.Where(x => x.ToLower().Contains("_full")).FirstOrDefault();

			//Look for an instructions set with "With" in the name as those files contain other firmware and files
			if (string.IsNullOrEmpty(instructionsFile))
				instructionsFile = xmlFiles.Where(x => x.ToLower().Contains("_with")).FirstOrDefault();

			//if still not found look for any xml file that contains the firmware
			if (string.IsNullOrEmpty(instructionsFile))
				instructionsFile = xmlFiles.Where(x => x.ToLower().Contains("_firmware")).FirstOrDefault();

			//if still empty, then just return whatever instruction set we can find
			if (string.IsNullOrEmpty(instructionsFile))
				instructionsFile = xmlFiles.First();

			if (string.IsNullOrEmpty(instructionsFile))
				throw new ArgumentNullException("No instruction set found");

			// An empty chosen file fails before parsing, even when another XML file in the archive
			// has content.
			if (Files[instructionsFile].Length == 0)
				throw new ArgumentNullException("Instruction file is a zero-byte file");

			// Any parse failure is logged with the file's text decoded as UTF-8 and rethrown as
			// InvalidDataException carrying the original exception.
			try
			{
				UpgradeFileDataSet instructions = new UpgradeFileDataSet();

				using (var stream = new MemoryStream(Files[instructionsFile]))
				{
					instructions = new UpgradeFileDataSet();
					instructions.ReadXml(stream);
				}

				return instructions;
			}
			catch (Exception ex)
			{
				_log.Error(method + @" - Error parsing instruction file. Contents: " + Encoding.UTF8.GetString(Files[instructionsFile]), ex);
				throw new InvalidDataException(@"Invalid instructions file, unable to parse", ex);
			}
		}

		/// <summary>
		/// Builds a one-row instruction set as XML text and parses it through the same ReadXml path
		/// as packaged instructions. The row names the file, generation "EIDC+" and IgnoreVersion,
		/// so Generation becomes EIDCPlus and Version becomes null.
		/// </summary>
		private UpgradeFileDataSet CreateFirmwareInstructions(string filename, bool certificateFile)
		{
			string method = "CreateFirmwareInstructions";

			_log.Info(method + " - Creating Instructions");
			string xmlContents;
			if (certificateFile)
			{
				// SecurityElement.Escape keeps characters such as an ampersand or a quote in the
				// file name from breaking the XML attribute.
				xmlContents = @"<?xml version=""1.0"" standalone=""yes""?>
<UpgradeFileDataSet xmlns=""http://tempuri.org/UpgradeFileDataSet.xsd"">
	<CertificateUpdate d2p1:UpdateFile=""" + System.Security.SecurityElement.Escape(filename) + @""" d2p1:Generation=""EIDC+"" d2p1:Version=""99.99.99"" d2p1:MD5=""0"" xmlns:d2p1=""http://tempuri.org/UpgradeFileDataSet.xsd"" />
</UpgradeFileDataSet>";
			}
			else
			{
				xmlContents = @"<?xml version=""1.0"" standalone=""yes""?>
<UpgradeFileDataSet xmlns=""http://tempuri.org/UpgradeFileDataSet.xsd"">
  <FirmwareUpdate d2p1:UpdateFile=""" + System.Security.SecurityElement.Escape(filename) + @""" d2p1:Generation=""EIDC+"" d2p1:Version=""99.99.99"" d2p1:MD5=""0"" xmlns:d2p1=""http://tempuri.org/UpgradeFileDataSet.xsd"" />
</UpgradeFileDataSet>";

			}

			UpgradeFileDataSet instructions = new UpgradeFileDataSet();

			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlContents)))
			{
				instructions = new UpgradeFileDataSet();
				instructions.ReadXml(stream);
			}

			return instructions;
		}

		/// <summary>
		/// Takes the version from the first firmware row, falling back to the first certificate
		/// row; later rows are never consulted. Returns null when nothing is found or the value
		/// equals IgnoreVersion, otherwise new Version throws on text that is not dotted numbers,
		/// so "1.2.3" parses but "1.x" does not.
		/// </summary>
		private Version GetFirmwareVersion()
		{
			string method = "GetFirmwareVersion";

			if (_instructions == null)
			{
				_log.Error(method + " - Failed to extract firmware instructions");
				throw new InvalidOperationException("Failed to extract firmware instructions");
			}

			//The first encountered FW/Cert update version is used as device version
			string version = string.Empty;

			foreach (UpgradeFileDataSet.FirmwareUpdateRow row in _instructions.FirmwareUpdate)
			{
				version = row.Version;
				break;
			}

			if (string.IsNullOrEmpty(version))
			{
				foreach (UpgradeFileDataSet.CertificateUpdateRow row in _instructions.CertificateUpdate)
				{
					version = row.Version;
					break;
				}
			}

			if (!string.IsNullOrEmpty(version) && version != EidcFirmware.IgnoreVersion)
			{
				_log.Info(method + " - Firmware version: " + version);
				return new Version(version);
			}

			return null;
		}

		/// <summary>
		/// Searches firmware, web, database, then certificate rows, taking the first non-empty
		/// Generation within each table. Only "EIDC+" or "EIDCPlus" in any case gives EIDCPlus; any
		/// other value, including none, gives eIDC32. Also sets _device to match.
		/// </summary>
		private eIDCGeneration GetGeneration()
		{
			string method = "GetGeneration";
			string generation = string.Empty;

			//The first encountered FW/Web/DB update generation is used
			foreach (UpgradeFileDataSet.FirmwareUpdateRow row in _instructions.FirmwareUpdate)
			{
				generation = row.Generation;

				if (!string.IsNullOrEmpty(generation))
					break;
			}

			if (string.IsNullOrEmpty(generation))
			{
				foreach (UpgradeFileDataSet.WebUpdateRow row in _instructions.WebUpdate)
				{
					generation = row.Generation;

					if (!string.IsNullOrEmpty(generation))
						break;
				}
			}

			if (string.IsNullOrEmpty(generation))
			{
				foreach (UpgradeFileDataSet.DatabaseUpdateRow row in _instructions.DatabaseUpdate)
				{
					generation = row.Generation;

					if (!string.IsNullOrEmpty(generation))
						break;
				}
			}

			if (string.IsNullOrEmpty(generation))
			{
				foreach (UpgradeFileDataSet.CertificateUpdateRow row in _instructions.CertificateUpdate)
				{
					generation = row.Generation;

					if (!string.IsNullOrEmpty(generation))
						break;
				}
			}

			//if no generation attribute was found, log and return default eIDC32
			if (string.Equals(generation, "EIDC+", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(generation, "EIDCPlus", StringComparison.OrdinalIgnoreCase))
			{
				_device = PluginNames.EIDCPlus_DeviceType;
				_log.Info(string.Format("{0} - Generation determined to be {1}", method, eIDCGeneration.EIDCPlus));
				return eIDCGeneration.EIDCPlus;
			}
			else
			{
				if (string.IsNullOrEmpty(generation))
					_log.Info(string.Format("{0} - Generation attribute missing, assuming to be {1}", method, eIDCGeneration.eIDC32));
				else
					_log.Info(string.Format("{0} - Generation determined to be {1}", method, eIDCGeneration.eIDC32));

				_device = PluginNames.EIDC_DeviceType;
				return eIDCGeneration.eIDC32;
			}
		}

		/// <summary>
		/// Each step appends to its own list and throws on the first bad row, so a failure stops
		/// the constructor after earlier lists have already been filled.
		/// </summary>
		private void ProcessFiles()
		{
			ProcessWebFiles();
			ProcessDatabaseUpdate();
			ProcessFirmwareUpdate();
			ProcessCertificateUpdate();
		}

		/// <summary>
		/// A row needs UpdateFile or UpdateFolder, and UpdateFile wins when both are set. A folder
		/// gathers every key that starts with the folder text, case-insensitive, so folder "web"
		/// would also match "website/x.htm".
		/// </summary>
		private void ProcessWebFiles()
		{
			string method = "ProcessWebFiles";
			string message;
			var fileNames = new List<string>(this.Files.Keys);

			if (this._instructions.WebUpdate.Count == 0)
			{
				_log.Debug(method + " - No web updates present");
				return;
			}
			else
			{
				foreach (UpgradeFileDataSet.WebUpdateRow row in this._instructions.WebUpdate)
				{
					if (string.IsNullOrEmpty(row.UpdateFile) && string.IsNullOrEmpty(row.UpdateFolder))
					{
						message = "Unable to find the UpdateFile or UpdateFolder attributes for the Web File Update entry";
						_log.Error(method + " - " + message);
						throw new MissingFieldException(message);
					}

					// The set joins WebFiles before its files are attached, so a throw further
					// down leaves a partly filled set in the list.
					var webset = new DownloadSet(FileType.WebPage, row.Generation, row.Version, row.UpdateFolder, row.ReleasedWith);
					WebFiles.Add(webset);
					HasWebFiles = true;

					if (!string.IsNullOrEmpty(row.UpdateFile))
					{
						// The named file must be a key in Files; the dictionary indexer throws
						// KeyNotFoundException for a missing name, unlike the
						// FileNotFoundException used for an empty folder.
						webset.Files.Add(new DownloadFile(FileType.WebPage, row.UpdateFile, this.Files[row.UpdateFile]));
					}

					else if (!string.IsNullOrEmpty(row.UpdateFolder))
					{
						string folder = row.UpdateFolder;
						List<string> folderfiles = fileNames.Where(f => f.StartsWith(folder, StringComparison.OrdinalIgnoreCase)).ToList();

						if (folderfiles.Count == 0)
						{
							message = "Unable to find any web files in the \"" + folder + "\" folder.";
							_log.Error(method + " - " + message);
							throw new FileNotFoundException(message);
						}

						foreach (string file in folderfiles)
							webset.Files.Add(new DownloadFile(FileType.WebPage, file, this.Files[file]));
					}
				}
			}
		}

		/// <summary>
		/// Follows the same row rules as the web step, but each file taken from a folder is also
		/// tagged with a DatabaseType parsed from one segment of its path.
		/// </summary>
		private void ProcessDatabaseUpdate()
		{
			string method = "ProcessDatabaseUpdate";
			string message;
			var fileNames = new List<string>(this.Files.Keys);

			if (this._instructions.DatabaseUpdate.Count == 0)
			{
				_log.Debug(method + @" - No database updates present");
				return;
			}
			else
			{
				foreach (UpgradeFileDataSet.DatabaseUpdateRow row in this._instructions.DatabaseUpdate)
				{
					if (string.IsNullOrEmpty(row.UpdateFile) && string.IsNullOrEmpty(row.UpdateFolder))
					{
						message = "Unable to find the UpdateFile or UpdateFolder attributes for the Database Update entry";
						_log.Error(method + " - " + message);
						throw new MissingFieldException(message);
					}

					DownloadSet dbset = new DownloadSet(FileType.Database, row.Generation, row.Version, row.UpdateFolder, row.ReleasedWith);
					DatabaseFiles.Add(dbset);
					this.HasDatabaseFiles = true;

					if (!string.IsNullOrEmpty(row.UpdateFile))
					{
						dbset.Files.Add(new DownloadFile(FileType.Database, row.UpdateFile, this.Files[row.UpdateFile]));
					}

					else if (!string.IsNullOrEmpty(row.UpdateFolder))
					{
						string folder = row.UpdateFolder;
						List<string> folderfiles = fileNames.Where(f => f.StartsWith(folder, StringComparison.OrdinalIgnoreCase)).ToList();

						if (folderfiles.Count == 0)
						{
							message = "Unable to find any database files in the \"" + folder + "\" folder.";
							_log.Error(method + " - " + message);
							throw new FileNotFoundException(message);
						}

						// The index is worked out once, from the first file, as the segment after
						// the one equal to the folder name's last segment. Every file is assumed to sit at that
						// same depth. For example, folder "db" and entry "db/Users/a.cfg" give
						// index 1, which is "Users".
						int folderIndex = -1;
						foreach (string file in folderfiles)
						{
							var splitfolders = file.Split('/');

							if (folderIndex < 0)
							{
								foreach (string splitfolder in splitfolders)
								{
									folderIndex++;

									if (string.Equals(splitfolder, folder.TrimEnd('/').Split('/').Last(), StringComparison.OrdinalIgnoreCase))
									{
										folderIndex++;
										break;
									}
								}
							}

							// Overwriting folder is possible here because the segment match above
							// reads it only while folderIndex is unset, which happens on the first
							// pass alone.
							folder = splitfolders[folderIndex];
							_log.Info(folder);
							// Enum.Parse as called here is case-sensitive and throws
							// ArgumentException unless the segment matches a DatabaseType member
							// name exactly.
							var dbType = (DatabaseType)Enum.Parse(typeof(DatabaseType), folder);
							// Every file found through a folder gets the Regular subtype.
							dbset.Files.Add(new DownloadFile(FileType.Database, dbType, DatabaseSubType.Regular, file, this.Files[file]));
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike web and database rows, each firmware row needs a single UpdateFile, checked
		/// against Files before use, and gets its own set with no folder or ReleasedWith.
		/// </summary>
		private void ProcessFirmwareUpdate()
		{
			string method = "ProcessFirmwareUpdate";
			string message;

			if (this._instructions.FirmwareUpdate.Count == 0)
			{
				_log.Debug(method + @" - No firmware updates present");
				return;
			}
			else
			{
				foreach (UpgradeFileDataSet.FirmwareUpdateRow row in this._instructions.FirmwareUpdate)
				{
					if (string.IsNullOrEmpty(row.UpdateFile))
					{
						message = "Unable to find the UpdateFile attribute for the Firmware Update entry";
						_log.Error(method + " - " + message);
						throw new MissingFieldException(message);
					}

					if (!this.Files.ContainsKey(row.UpdateFile))
					{
						message = "Unable to find the file " + row.UpdateFile + " in the firmware update file";

						_log.Error(method + " - " + message);
						throw new FileNotFoundException(message);
					}

					var fwset = new DownloadSet(FileType.Firmware, row.Generation, row.Version);

					fwset.Files.Add(new DownloadFile(FileType.Firmware, row.UpdateFile, this.Files[row.UpdateFile]));
					FirmwareFiles.Add(fwset);
					this.HasFirmwareFiles = true;
				}
			}
		}

		/// <summary>
		/// Mirrors the firmware step, except that every certificate file is tagged as a Ca
		/// certificate.
		/// </summary>
		private void ProcessCertificateUpdate()
		{
			string method = "ProcessCertificateUpdate";
			string message;

			if (this._instructions.CertificateUpdate.Count == 0)
			{
				_log.Debug(method + " - No certificate updates present");
				return;
			}
			else
			{
				foreach (UpgradeFileDataSet.CertificateUpdateRow row in this._instructions.CertificateUpdate)
				{
					if (string.IsNullOrEmpty(row.UpdateFile))
					{
						message = "Unable to find the UpdateFile attribute for the Certificate Update entry";
						_log.Error(method + " - " + message);
						throw new MissingFieldException(message);
					}

					if (!this.Files.ContainsKey(row.UpdateFile))
					{
						message = "Unable to find the file " + row.UpdateFile + " in the certificate update file";

						_log.Error(method + " - " + message);
						throw new FileNotFoundException(message);
					}

					var certset = new DownloadSet(FileType.Certificate, row.Generation, row.Version);

					certset.Files.Add(new DownloadFile(FileType.Certificate, CertificateTypes.Ca, row.UpdateFile, this.Files[row.UpdateFile]));
					CertificateFiles.Add(certset);
					this.HasCertificateFiles = true;
				}
			}
		}
		#endregion
	}
}
