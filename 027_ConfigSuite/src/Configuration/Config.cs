/*
 * Keeps application settings in an appsettings.json file beside the running assembly, read through
 * Microsoft.Extensions.Configuration and held in one static root. The first get or set loads the
 * file lazily. When the file is missing or unreadable, a new one is built from hard-coded defaults
 * overlaid with values from the newest legacy user.config folder. Each set rewrites the whole file
 * from the loaded root through WriteConfigurationFile, which backs up the old file, writes the new
 * one, reparses it and restores the backup if the result fails to load. Exceptions caught while
 * writing are recorded in a dump file.
 */
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System;
using System.IO;
using System.Text;

namespace ConfigSuite.Configuration
{
    public class Config
    {
        /// <summary>
        /// Loaded settings shared by every caller. It is null until InitializeConfiguration
        /// succeeds, and it stays null if the FormatException recovery also fails.
        /// </summary>
        private static IConfigurationRoot configurationRoot;
        /// <summary>
        /// Folder that holds appsettings.json. While it is empty it is unresolved, and
        /// initialization then sets it to the executing assembly's directory.
        /// </summary>
        private static string basePath = "";
        /// <summary>
        /// Set while WriteConfigurationFile runs, so a nested call returns without touching the
        /// file.
        /// </summary>
        private static bool isWriting;

		// Loads configuration file.
		public static void InitializeConfiguration()
		{
			try
			{
				if (string.IsNullOrEmpty(basePath))
				{
					basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				}

				// A missing file is created first, so the builder below has a file to read.
				if (!File.Exists(basePath + "/appsettings.json"))
				{
					MigrateLegacySettings();
				}

				configurationRoot = new ConfigurationBuilder()
					.SetBasePath(basePath)
					.AddJsonFile("appsettings.json")
					.Build();
			}
			catch (FormatException)
			{
				// A FormatException comes from content the JSON loader cannot parse. The file is
				// overwritten from defaults and legacy values and reloaded, and any failure here
				// is swallowed, which leaves configurationRoot unset.
				try
				{
					MigrateLegacySettings();
					configurationRoot = new ConfigurationBuilder()
						.SetBasePath(basePath)
						.AddJsonFile("appsettings.json")
						.Build();
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
				// Any other failure discards the existing file before rebuilding it, and
				// exceptions from this path reach the caller.
				if (File.Exists(basePath + "/appsettings.json"))
				{
					File.Delete(basePath + "/appsettings.json");
				}
				MigrateLegacySettings();
				configurationRoot = new ConfigurationBuilder()
						.SetBasePath(basePath)
						.AddJsonFile("appsettings.json")
						.Build();
			}
		}

		// Imports settings from the most recently used legacy user.config file.
		private static void MigrateLegacySettings()
		{
			// With no legacy folder there is nothing to import, so a file with only the defaults
			// is written.
			string text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Quamelin";
			if (!Directory.Exists(text))
			{
				WriteConfigurationFile(GetDefaultValues());
				return;
			}

			string[] directories = Directory.GetDirectories(text, "Suite.exe_Url*");
			// Starting from DateTime's minimum lets any real access time win. When two times are
			// equal, the first directory found is kept.
			DateTime lastAccessTime = default(DateTime);
			string latestDirectory = null;

			for (int i = 0; i < directories.Length; i++)
			{
				string path = directories[i];
				DirectoryInfo directoryInfo = new DirectoryInfo(path);

				if (directoryInfo.LastAccessTime > lastAccessTime)
				{
					lastAccessTime = directoryInfo.LastAccessTime;
					latestDirectory = path;
				}
			}

			// Legacy values overlay the defaults: a legacy TimeFormat of 24H replaces 12H, and a
			// key that is not among the defaults is added.
			var dictionary = GetDefaultValues();

			if (latestDirectory != null)
			{
				string path3 = latestDirectory + "\\1.0.0.0\\user.config";
				if (File.Exists(path3))
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(path3);
					XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("setting");

					foreach (XmlNode node in elementsByTagName)
					{
						// The first attribute is taken as the setting name and the first child's
						// text as its value. Nodes lacking either are skipped.
						if (node.Attributes.Count > 0 && node.Attributes[0].Value != null && node.FirstChild != null)
						{
							if (dictionary.ContainsKey(node.Attributes[0].Value))
							{
								dictionary[node.Attributes[0].Value] = node.FirstChild.InnerText;
							}
							else
							{
								dictionary.Add(node.Attributes[0].Value, node.FirstChild.InnerText);
							}
						}
					}
				}
			}

			WriteConfigurationFile(dictionary);
		}

        // Returns default configuration file values.
        private static Dictionary<string, string> GetDefaultValues()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("TimeFormat", "12H");
            dictionary.Add("SplashPos", "0,0");
            dictionary.Add("SkinValue", "0");
            dictionary.Add("Separator", "/");
            dictionary.Add("RecentItems", "");
            dictionary.Add("LastProjectDirOpened", "");
            dictionary.Add("LastProject", "");
            dictionary.Add("LastDownloadedDemo", "");
            dictionary.Add("DateFormat", "MM DD YYYY");
            dictionary.Add("LicenseType", "Softkey");
            return dictionary;
        }

		// Gets configuration file value.
		public static string GetConfigurationValue(string key)
		{
			string text = null;

			// Loading is lazy, so the first read triggers initialization.
			if (configurationRoot == null)
				InitializeConfiguration();

			if (configurationRoot != null)
				text = configurationRoot[key];

			// A key absent from the file falls back to its built-in default, so Separator gives
			// "/". A key unknown to both the file and the defaults returns null.
			if (text == null)
			{
				var dictionary = GetDefaultValues();
				if (dictionary.ContainsKey(key))
				{
					return dictionary[key];
				}					
			}
			return text;
		}

		// Sets configuration file values.
		public static void SetConfigurationValue(string key, string value)
		{
			if (configurationRoot == null)
				InitializeConfiguration();

			if (configurationRoot != null)
				try
				{
					// The value is set in memory first, then the whole flattened configuration is
					// written back, so the file mirrors the loaded root.
					configurationRoot[key] = value;

					var list = configurationRoot.AsEnumerable().ToList();
					var dictionary = new Dictionary<string, string>();

					foreach (var item in list)
					{
						dictionary.Add(item.Key, item.Value);
					}

					// Any exception from collecting or writing is swallowed, so the in-memory
					// value can differ from the file.
					WriteConfigurationFile(dictionary);
				}
				catch (Exception)
				{

				}
		}

		// Clones configuration file, writes new file and validates it.
		private static void WriteConfigurationFile(Dictionary<string, string> dictionary)
        {
            // If a write is already in progress, this call returns at once and the data passed in
            // is not written.
            if (isWriting)
			{
				return;
			}

            isWriting = true;

			// The current file is copied aside so it can be restored if the new one fails to write
			// or parse.
			if (File.Exists(Path.Combine(basePath, "appsettings.json")))
			{
				File.Copy(Path.Combine(basePath, "appsettings.json"), Path.Combine(basePath, "appsettings_cloned.json"), true);
			}
			
            try
            {
				using (StreamWriter streamWriter = new StreamWriter(Path.Combine(basePath, "appsettings.json")))
				{
					streamWriter.WriteLine("{");
					foreach (KeyValuePair<string, string> item in dictionary)
					{
						// Values are escaped as JSON strings. If the file still fails to parse, the
						// validation step in finally rolls the file back to the clone.
						streamWriter.WriteLine("\t\"" + item.Key + "\": \"" + EscapeJsonString(item.Value ?? "") + "\",");
					}

					streamWriter.WriteLine("}");
				}
            }
            catch(UnauthorizedAccessException ex)
            {
                // An access failure is only recorded here, but the validation in finally can still
                // restore the clone.
                WriteDumpFile(ex);
            }
            catch (Exception ex)
            {
				if (File.Exists(Path.Combine(basePath, "appsettings_cloned.json")))
				{
					File.Copy(Path.Combine(basePath, "appsettings_cloned.json"), Path.Combine(basePath, "appsettings.json"), true);
				}
				
				WriteDumpFile(ex);
            }
            finally
            {
				try
				{
					// Parsing the file again is the validation step: if it throws, the clone
					// replaces the new file.
					new ConfigurationBuilder()
							.SetBasePath(basePath)
							.AddJsonFile("appsettings.json")
							.Build();
				}
				catch (Exception)
				{
					if (File.Exists(Path.Combine(basePath, "appsettings_cloned.json")))
					{
						File.Copy(Path.Combine(basePath, "appsettings_cloned.json"), Path.Combine(basePath, "appsettings.json"), true);
					}
				}

				// The clone is removed and the flag is cleared whatever happened, so the next
				// write starts fresh.
				if (File.Exists(basePath + "/appsettings_cloned.json"))
				{
					File.Delete(basePath + "/appsettings_cloned.json");
				}

				isWriting = false;
			}
		}

		// Escapes backslashes, quotes and control characters for a JSON string value.
		private static string EscapeJsonString(string value)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': stringBuilder.Append("\\\\"); break;
					case '"': stringBuilder.Append("\\\""); break;
					default:
						if (c < ' ')
							stringBuilder.Append("\\u" + ((int)c).ToString("x4"));
						else
							stringBuilder.Append(c);
						break;
				}
			}
			return stringBuilder.ToString();
		}

		// Dump informations on crash.
		private static void WriteDumpFile(object ex)
		{
			Mutex mutex = null;
			bool flag = false;
			
			// Dumps go beside the assembly, not under basePath. The folder is hidden only when it
			// is first created, and if it cannot be created nothing is logged.
			string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "DumpFiles";
			DateTime dateTime = DateTime.Now;
			try
			{
				try
				{
					if (!Directory.Exists(folder))
					{
						DirectoryInfo directoryInfo = Directory.CreateDirectory(folder);
						directoryInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
					}
				}
				catch
				{
					return;
				}

                // A named mutex shared between processes serializes dump writes. When another
                // holder owns it, this call waits, and flag records ownership so the mutex is
                // released only after it was acquired.
                mutex = new Mutex(true, "DUMP_MUTEX", out bool createdNew);
				if (!createdNew)
					mutex.WaitOne();
				flag = true;

				// There is one file per day, named by the date. The exception is cast from object,
				// and any failure while writing is swallowed.
				using (StreamWriter streamWriter = new StreamWriter(Path.Combine(folder, string.Format("SuiteDump_{0:yyyyMMdd}.dump", dateTime))))
				{
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.AppendLine(string.Format("-------------------------------\t{0:yyyy/MM/dd - HH:mm:ss}\t-------------------------------", dateTime));
					stringBuilder.AppendLine($"\tVersion: {Version.JalleTixVersion}");
					stringBuilder.AppendLine($"\t{((Exception)ex).InnerException}");
					stringBuilder.AppendLine($"\t{((Exception)ex).Message}");
					stringBuilder.AppendLine($"\t{((Exception)ex).StackTrace}");
					stringBuilder.AppendLine(string.Format("-------------------------------------------------------------------------------------"));
					stringBuilder.AppendLine("");
					streamWriter.WriteLine(stringBuilder.ToString());
					streamWriter.Close();
				}
			}
			catch
			{
			}
			finally
			{
				if(mutex != null)
				{
					if (flag)
						mutex.ReleaseMutex();
					mutex = null;
				}
			}
		}

		/// <summary>
		/// Reports whether the static instance field is still unset.
		/// </summary>
		internal static bool HasNoInstance()
		{
			return instance == null;
		}

		internal static Config GetInstance()
		{
			return instance;
		}

		// Object constructor.
		public Config()
		{
		}

		internal static Config instance;
	}
}
