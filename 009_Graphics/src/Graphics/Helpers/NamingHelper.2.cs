using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Graphics.Models.Document;
using Kernel.Helpers;

namespace Graphics.Helpers;

public abstract class NamingHelper
{
	/// <summary>
	/// Get all names of .gra files and .tplt files, using as parameter currently project path
	/// </summary>
	/// <returns>All names (only the file name or template name not the complete path)</returns>
	public static List<string> GetCurrentProjectGraphicsAndTemplatesNames()
	{
		List<string> list = new List<string>();
		foreach (string item in Paths.GetFiles(Paths.ProjectPath + "Graphics\\", "*.gra", SearchOption.AllDirectories).ToList())
		{
			// Replace removes every ".gra" in the file name, not just the extension.
			string name = Path.GetFileName(item).Replace(".gra", "");
            if (!list.Contains(name))
            {
                list.Add(name);
            }
        }
		foreach (string item2 in Paths.GetFiles(Paths.ProjectPath + "Templates\\", "*.tplt", SearchOption.AllDirectories).ToList())
		{
			string name2 = Path.GetFileName(item2).Replace(".tplt", "");
			if (!list.Contains(name2))
			{
				list.Add(name2);
			}
		}
		return list;
	}

	/// <summary>
	/// Get all names of .gra files and .tplt files, using as parameter currently project path
	/// </summary>
	/// <returns>All names full paths(with the complete path)</returns>
	public static List<string> GetCurrentProjectGraphicsAndTemplatesFullPaths()
	{
		List<string> list = new List<string>();
		List<string> collection = Paths.GetFiles(Paths.ProjectPath + "Graphics\\", "*.gra", SearchOption.AllDirectories).ToList();
		List<string> collection2 = Paths.GetFiles(Paths.ProjectPath + "Templates\\", "*.tplt", SearchOption.AllDirectories).ToList();
		list.AddRange(collection);
		list.AddRange(collection2);
		return list;
	}

	/// <summary>
	/// Get all screen tags names
	/// </summary>
	public static List<string> GetCurrentProjectScreenTagsNames(string path)
	{
		List<string> list = new List<string>();
		// Both branches load the same way; the whole document is deserialized just to read screen
		// tag keys, and it is closed and disposed before returning.
		if (path.EndsWith(".gra"))
		{
			GDocument gDocument = new GDocument(deserializeFull: true).Open(path) as GDocument;
			{
				foreach (string key in gDocument.ScreenTags.Dic.Keys)
				{
					list.Add(key);
				}
				gDocument.Close();
				gDocument.Dispose();
				return list;
			}
		}
		GDocument gDocument2 = new GDocument(deserializeFull: true).Open(path) as GDocument;
		{
			foreach (string key2 in gDocument2.ScreenTags.Dic.Keys)
			{
				list.Add(key2);
			}
			gDocument2.Close();
			gDocument2.Dispose();
			return list;
		}
	}

	/// <summary>
	/// Can use this document name?
	/// </summary>
	/// <param name="path">Document path</param>
	/// <param name="name">New name to use with this name</param>
	/// <returns>true if occurs, else false</returns>
	public static bool CanUseDocumentName(string path, string name)
	{
		// The comparison is case-sensitive, following List.Contains on the tag keys.
		if (GetCurrentProjectScreenTagsNames(path).Contains(name))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Can use this document name?
	/// </summary>
	/// <param name="document">Document </param>
	/// <param name="name">New name to use with this name</param>
	/// <returns>true if occurs, else false</returns>
	public static bool CanUseDocumentName(GDocument document, string name)
	{
		if (GetCurrentProjectScreenTagsNames(document).Contains(name))
		{
			return false;
		}
		return true;
	}

	public static List<string> GetCurrentProjectScreenTagsNames(GDocument document)
	{
		return document.ScreenTags.Dic.Keys.ToList();
	}

	/// <summary>
	/// Case-insensitive check only against the document name: "Tank" and "TANK" clash, so false is
	/// returned.
	/// </summary>
	public static bool CanUseTagName(string documentName, string name)
	{
		if (documentName.ToLower() == name.ToLower())
		{
			return false;
		}
		return true;
	}
}
