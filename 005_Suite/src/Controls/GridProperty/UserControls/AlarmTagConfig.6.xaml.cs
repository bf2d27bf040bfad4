/*
 * Handles group entry, list key commands and CSV import and export for the alarm tag list in
 * TagsConfiguration.Items. Typing a group name and pressing Enter checks it against TagManager's
 * group names before adding it through ApplyItemChanges. Export writes a version line, a column
 * header and one "name{separator}IsGroup" row per named item. Import reads the same layout back
 * and adds only names not already in the list, with CompoundDo set around the additions.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Win32;
using WPFHelpers.InterfacesWpf;

namespace Suite.Controls.GridProperty.UserControls;

public partial class AlarmTagConfig : UserControl, IPGUserControl
{
	#region BROWSE METHODS

	private void OnGroupNameKeyDown(object sender, KeyEventArgs e)
	{
		if (CanEditItems())
		{
			// Only Enter proceeds, and only while editing is allowed; every other key is left to
			// the text box.
			if (e.Key != Key.Enter)
			{
				return;
			}
		}
		else
		{
			return;
		}
		// Enter while the suggestion drop-down is open is left to the drop-down, so no group is
		// added then.
		if (ptbGroup.ACBox != null && !ptbGroup.ACBox.IsDropDownOpen)
		{
			AddGroup();
		}
	}

	private void OnItemsKeyDown(object sender, KeyEventArgs e)
	{
		// When editing is locked, Delete and F2 are swallowed, but Escape still falls through and
		// can close an open tag picker.
		if (!CanEditItems())
		{
			if (e.Key is Key.Delete or Key.F2)
			{
				e.Handled = true;
				return;
			}
		}
		var item = lsbItemsGroups.SelectedItem as GAlarmItem;
		if (item == null) return;
		// Delete only updates the highlight when the item is not showing its tag picker, so Delete
		// inside the picker does not also act on the list.
		if (e.Key == Key.Delete) { if (item.ShowTagPicker != Visibility.Visible) UpdateHighlight(lsbItemsGroups); }
		else if (e.Key == Key.F2) item.ShowTagPicker = Visibility.Visible;
		else if (e.Key == Key.Escape) { if (item.ShowTagPicker == Visibility.Visible) item.ShowTagPicker = Visibility.Collapsed; }
	}
	
	#endregion
	
	#region ADD METHODS

	private void AddGroup()
	{
		string group;
		if (CanEditItems())
		{
			group = ptbGroup.Valor;
		}
		else
		{
			return;
		}
		// Only names of existing tag groups are accepted; a null or empty name is rejected without
		// logging.
		if (!GroupNameExists(group))
		{
			return;
		}
		currentItem = new GAlarmItem(group, true);
		ApplyItemChanges(true);
		// Clearing the box only after a successful add keeps an unknown name on screen for the
		// user to correct.
		ptbGroup.Valor = "";
	}

	private bool GroupNameExists(string group)
	{
		if (string.IsNullOrEmpty(group)) return false;

		// The match ignores case, so "pumps" matches a group named "Pumps".
		foreach (var name in TagManager.GetTagsGroup(""))
			if (name.ToUpper() == group.ToUpper()) return true;

		Logger.Log(LogLevel.MessageSeverity.Info, $"There is no tags group with the name '{group}'");
		return false;
	}
	#endregion

	#region IMPORT/EXPORT METHODS

	private void ExportTags(object sender, RoutedEventArgs e)
	{
		try
		{
			bool? result;
			string separator;
			
			separator = ProjectSettingsHandler.ExportSeparator;
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter+"|*.csv");
			saveFileDialog.InitialDirectory = Paths.ProjectPath;
			result = saveFileDialog.ShowDialog();
			// The result is checked because cancelling returns false and nothing should be
			// written.
			if (result != null && result==true)
			{
				StreamWriter fichero = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write));
				fichero.WriteLine("Quamelin Smartview version"+separator+ConfigSuite.Configuration.Version.JalleTixVersion);
				fichero.WriteLine("Name"+separator+"IsGroup");
				foreach (var item in TagsConfiguration.Items)
				{
					if (!string.IsNullOrEmpty(item.TagName))
					{
						// bool.ToString writes "True" or "False", which bool.TryParse on import
						// reads back.
						fichero.WriteLine(item.TagName + separator + item.IsGroup.ToString());
					}
				}
				fichero.Close();
			}
		}
		catch (Exception ex)
		{
			Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(string.Format(StringTable.Import_ErrorMessage, ex.Message), ""));
		}
	}

	private void ImportTags(object sender, RoutedEventArgs e)
	{
		if (!CanEditItems()) return;
		try
		{
			bool? result;
			StreamReader fichero;
			int i = 0;
			string separator;
			string[] args;
			StringLine sl;
			
			separator = ProjectSettingsHandler.ExportSeparator;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter+"|*.csv");
			openFileDialog.InitialDirectory = Paths.ProjectPath;
			result = openFileDialog.ShowDialog();
			if (result != null && result==true)
			{
				TagsConfiguration.CompoundDo = true;
				fichero = new StreamReader(new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read));
				var linea = fichero.ReadLine();
				i = 0;
				while (linea != null)
				{
					if (i == 0)
					{
						// Only the first character of the separator splits this version line, and
						// element 1 is the version written by ExportTags.
						sl = new StringLine(linea, separator[0]);
						if (!new ConfigSuite.Configuration.Version().CanImportFile(sl.GetElement(1)))
						{
							// An unsupported version ends the loop at once, so no rows are
							// imported.
							linea = null;
						}
						else
						{
							// Two reads move past the column header to the first data row, and
							// raising i keeps this branch from running again.
							linea = fichero.ReadLine();
							linea = fichero.ReadLine();
							i += 2;
						}
					}
					else if (linea == "Name"+separator+"IsGroup")
					{
						linea = fichero.ReadLine();
					}
					else
					{
						args  = linea.Split(separator, StringSplitOptions.None);
						GAlarmItem item;
						bool isGroup;
						// Rows with fewer than two fields are skipped; with ";" as separator,
						// "Pump1" is ignored, while "Pump1;True" adds a group item.
						if ((args != null) &&(args.Length>1))
						{
							string tagName = args[0];
							// If parsing fails, isGroup is false, so "X;yes" is imported as a tag.
							bool.TryParse(args[1], out isGroup);
							// The duplicate check is case-sensitive, unlike GroupNameExists, so
							// "pump1" is added even when "Pump1" already exists.
							if (TagsConfiguration.Items.FirstOrDefault(existing => existing.TagName == tagName) == null)
							{
								item = new GAlarmItem(tagName, isGroup);
								TagsConfiguration.Items.Add(item);
							}
						}
						linea = fichero.ReadLine();
					}
				}
				fichero.Close();
				TagsConfiguration.CompoundDo = false;
			}
		}
		catch (Exception ex)
		{
			Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(string.Format(StringTable.Import_ErrorMessage, ex.Message), ""));
		}
	}
	#endregion
}
