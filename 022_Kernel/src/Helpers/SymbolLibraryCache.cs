/*
 * Builds a map from each subdirectory name under Paths.SymbolLibraryPath to the ToolTip texts of
 * the .xaml files in that subdirectory. AllSymbolsByCategories builds the map on first read by
 * calling PrepareSearchDictionary. PrepareSearchDictionary hands each directory to DoWork in
 * parallel, and DoWork writes its result into the shared dictionary under a lock. Warmup
 * separately reads the start of each .xaml file and raises IsWarming while it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Kernel.Helpers
{
	public class SymbolLibraryCache
	{
		private bool _isWarming;

		private Dictionary<string, List<string>> _allSymbolsByCategories;

		public bool IsWarming
		{
			get
			{
				return _isWarming;
			}
			set
			{
				_isWarming = value;
			}
		}

		public Dictionary<string, List<string>> AllSymbolsByCategories
		{
			get
			{
				// Built only on the first read; later reads return the same instance.
				if (_allSymbolsByCategories is null)
				{
					PrepareSearchDictionary();
				}
				return _allSymbolsByCategories;
			}
		}

		public void PrepareSearchDictionary()
		{
			string[] directories = Directory.GetDirectories(Paths.SymbolLibraryPath);
			_allSymbolsByCategories = new Dictionary<string, List<string>>();
			// Returns only after every directory has been processed.
			Parallel.ForEach(directories, DoWork);
		}

		public void Warmup()
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			// Reset in the finally block, so it clears even when the scan throws.
			IsWarming = true;
			try
			{
				string[] directories = Directory.GetDirectories(Paths.SymbolLibraryPath);
				for (int i = 0; i < directories.Length; i++)
				{
					string[] files = Directory.GetFiles(directories[i]);
					for (int j = 0; j < files.Length; j++)
					{
						string text = files[j];
						if (text.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
						{
							using FileStream fileStream = new FileStream(text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							byte[] array = new byte[1024];
							// Reads up to 1024 bytes and discards them.
							fileStream.Read(array, 0, array.Length);
						}
					}
				}
				stopwatch.Stop();
			}
			catch
			{
			}
			finally
			{
				IsWarming = false;
			}
		}

		/// <summary>
		/// Returns the first non-empty ToolTip in document order, or an empty string when none
		/// exists or the file fails to parse.
		/// </summary>
		private string GetSymbolToolTip(string filepath)
		{
			string text = null;
			try
			{
				using XmlReader xmlReader = XmlReader.Create(filepath, new XmlReaderSettings
				{
					IgnoreComments = true,
					IgnoreWhitespace = true
				});
				while (xmlReader.Read())
				{
					if (xmlReader.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					if (!xmlReader.HasAttributes)
					{
						continue;
					}
					text = xmlReader.GetAttribute("ToolTip");
					if (string.IsNullOrEmpty(text))
					{
						continue;
					}
					return text;
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		private void DoWork(string directory)
		{
			// The last path segment becomes the key, so "Symbols/Valves" gives "Valves".
			string directoryName = Path.GetFileName(directory);
			List<string> list = new List<string>();
			string[] files = Directory.GetFiles(directory);
			foreach (string text in files)
			{
				if (text.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
				{
					string symbolToolTip = GetSymbolToolTip(text);
					// Empty tooltips are kept too, so the list length equals the .xaml file count.
					list.Add(symbolToolTip);
				}
			}
			Dictionary<string, List<string>> allSymbolsByCategories = _allSymbolsByCategories;
			bool lockTaken = false;
			try
			{
				// Parallel DoWork calls share the dictionary, so writes are serialized.
				Monitor.Enter(allSymbolsByCategories, ref lockTaken);
				_allSymbolsByCategories[directoryName] = list;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(allSymbolsByCategories);
				}
			}
		}
	}
}
