/*
 * Exposes the runtime-logger source filters to the window's bindings, with each property reading
 * and writing a setting in ProjectSettingsHandler. Setters store the new value first, then raise
 * change notifications and call updateRuntimeLogger when it is set. SourceDriverAll is a tri-state
 * summary over the three driver flags and the per-driver dictionary: null stands for a partial
 * selection. The getter counts the .drv files under Paths.DriverPath on every read, so each read
 * touches the file system.
 */
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using WPFHelpers.Controls;

namespace OutputTabs;

public partial class LogWindow : DataGridFix, INotifyPropertyChanged
{
	/// <summary>
	/// Returns false when nothing is selected and true when all driver logging is on. A null
	/// dictionary means every driver; otherwise true needs the listed names to total the number of
	/// .drv files on disk, with all three flags set. Any other case returns null.
	/// </summary>
	public bool? SourceDriverAll
	{
		get
		{
			// When RuntimeLoggerSourceAll is set, this box reads false, whatever the driver flags
			// hold.
			if (ProjectSettingsHandler.RuntimeLoggerSourceAll)
			{
				return false;
			}

			bool sourceDriver = ProjectSettingsHandler.RuntimeLoggerSourceDriver;
			bool sourceDriverRead = ProjectSettingsHandler.RuntimeLoggerSourceDriverRead;
			bool sourceDriverWrite = ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite;
			// Starts as true, so an empty dictionary, or one holding only null or empty lists,
			// counts as nothing configured.
			bool sourceNothingConfigured = true;
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured != null)
			{
				foreach (KeyValuePair<string, List<string>?> p in ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured)
				{
					if (p.Value != null && p.Value.Count > 0)
					{
						sourceNothingConfigured = false;
						break;
					}
				}
			}
			else
			{
				// A null dictionary means all drivers are selected, so it never counts as nothing
				// configured.
				sourceNothingConfigured = false;
			}

			// Reached only with a non-null dictionary or a flag set, so a null dictionary with all
			// flags false falls through and returns true.
			if (!sourceDriver && !sourceDriverRead && !sourceDriverWrite && sourceNothingConfigured)
			{
				return false;
			}

			// Source all drivers
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured == null)
			{
				return true;
			}

			// Check for individual sources
			var loggerSourceDrivers = 0;
			// Sums the list lengths without removing duplicates. For example, {"A": [x, y], "B":
			// [z]} gives 3, which must equal the .drv file count.
			foreach (KeyValuePair<string, List<string>?> p in ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured)
			{
				if (p.Value != null)
				{
					loggerSourceDrivers += p.Value.Count;
				}
			}

			// Searches subdirectories too, so drivers in nested folders count toward the total.
			int driverCountInProject = Directory.GetFiles(Paths.DriverPath, "*.drv", SearchOption.AllDirectories).Length;
			if (loggerSourceDrivers == driverCountInProject && sourceDriver && sourceDriverRead && sourceDriverWrite)
			{
				return true;
			}
			// Reached when the counts differ or any of the three flags is false, for example 3
			// names against 4 files.
			return null;
		}
		set
		{
			// A null value, as a three-state checkbox can send, re-reads the getter. The result is
			// true only if the current state is false, so a click on a checked or partial box
			// clears it.
			bool isSelected = value ?? (SourceDriverAll.HasValue && !SourceDriverAll.Value);
			ProjectSettingsHandler.RuntimeLoggerSourceDriver = isSelected;
			ProjectSettingsHandler.RuntimeLoggerSourceDriverRead = isSelected;
			ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite = isSelected;
			if (isSelected)
			{
				// Null here selects every driver, matching how the getter reads a null dictionary.
				ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured = null;
			}
			else
			{
				// An empty dictionary clears the per-driver selection, so the getter then returns
				// false.
				ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured = new Dictionary<string, List<string>?>();
			}

			// Tests the value just stored, so SourceAll is notified only when selecting.
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriver)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceDriverAll));
			// Runs after the settings and notifications are updated, so the logger sees the new
			// state.
			updateRuntimeLogger?.Invoke();
		}
	}

	/// <summary>
	/// Does not notify SourceDriverAll, even though that property reads this same flag.
	/// </summary>
	public bool SourceDriver
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceDriver;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceDriver = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriver)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceDriver));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceDriverRead
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceDriverRead;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceDriverRead = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriverRead)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceDriverRead));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceDriverWrite
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceDriverWrite));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceDriverProtocolAnalyzer
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceDriverProtocolAnalyzer;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceDriverProtocolAnalyzer = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceDriverProtocolAnalyzer)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceDriverProtocolAnalyzer));
			updateRuntimeLogger?.Invoke();
		}
	}

	/// <summary>
	/// The remaining source properties share one pattern: store the flag, notify SourceAll only
	/// when it becomes true, notify the property itself, then call updateRuntimeLogger.
	/// </summary>
	public bool SourceOPCRead
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceOPCRead;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceOPCRead = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceOPCRead)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceOPCRead));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceOPCWrite
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceOPCWrite;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceOPCWrite = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceOPCWrite)
			{
				SetChanged(nameof(SourceAll));
			}

			SetChanged(nameof(SourceOPCWrite));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceTrigger
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceTrigger;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceTrigger = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceTrigger)
			{
				SetChanged(nameof(SourceAll));
			}
			SetChanged(nameof(SourceTrigger));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceUserMessage
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceUserMessage;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceUserMessage = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceUserMessage)
			{
				SetChanged(nameof(SourceAll));
			}
			SetChanged(nameof(SourceUserMessage));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceAudit
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceAudit;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceAudit = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceAudit)
			{
				SetChanged(nameof(SourceAll));
			}
			SetChanged(nameof(SourceAudit));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceTags
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceTags;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceTags = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceTags)
			{
				SetChanged(nameof(SourceAll));
			}
			SetChanged(nameof(SourceTags));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceViewer
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceViewer;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceViewer = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceViewer)
			{
				SetChanged(nameof(SourceAll));
			}
			SetChanged(nameof(SourceViewer));
			updateRuntimeLogger?.Invoke();
		}
	}

	public bool SourceWeb
	{
		get => ProjectSettingsHandler.RuntimeLoggerSourceWeb;
		set
		{
			ProjectSettingsHandler.RuntimeLoggerSourceWeb = value;
			if (ProjectSettingsHandler.RuntimeLoggerSourceWeb)
			{
				SetChanged(nameof(SourceAll));
			}
			SetChanged(nameof(SourceWeb));
			updateRuntimeLogger?.Invoke();
		}
	}

	/// <summary>
	/// Only updates the field, raising no change notification and leaving the logger unrefreshed.
	/// </summary>
	public bool EnableOPC
	{
		get => enableOpc;
		set
		{
			enableOpc = value;
		}
	}

	/// <summary>
	/// Collapsed unless ConfigHelper.HasPIInstalled is true.
	/// </summary>
	public Visibility VisibilityPI
	{
		get
		{
			if (!ConfigHelper.HasPIInstalled)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}
}
