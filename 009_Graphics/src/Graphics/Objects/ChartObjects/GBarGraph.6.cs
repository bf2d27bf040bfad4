/*
 * Tears down, reloads and recolors a bar chart control. A reload rebuilds series only while
 * isReloading is set, the object isn't disposed and this call creates the name-keyed mutex; errors
 * are swallowed and isReloading is then cleared.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.ChartObjects;

public partial class GBarGraph : GAbstractGraph
{
	/// <summary>
	/// Emits a script line calling tagChanged_ plus the control's name, so a name of Bar1 gives
	/// tagChanged_Bar1(); with tabs and newline.
	/// </summary>
	public override string HTMLScreenTagChanged => "\t\t\ttagChanged_" + Name.Text + "();\n";

	public override string getIndex()
	{
		return "bar";
	}

	protected override void Dispose(bool disposing)
	{
		if (disposed)
		{
			return;
		}
		if (disposing)
		{
			exponentialConverter = null;
			cancellationSource?.Cancel();
			chartDispatcher = null;
			if (seriesList != null)
			{
				for (int index = 0; index < seriesList.Count; index++)
				{
					seriesList[0] = null;
				}
				seriesList.Clear();
				seriesList = null;
			}
		}
		base.Dispose(disposing);
		// Set after base disposal so any later Dispose call returns at once.
		disposed = true;
	}

	private void OnInitialized()
	{
		RunReloadWatcher();
	}

	private void ReloadChartGuarded()
	{
		if (disposed || !isReloading)
		{
			return;
		}
		Mutex mutex = null;
		try
		{
			bool createdNew = true;
			// Appending the control's name keys the mutex per chart, so differently named charts
			// don't block each other's rebuild.
			mutex = new Mutex(true, RELOAD_CHART_MUTEX + Name.Text, out createdNew);
			if (createdNew)
			{
				RebuildSeries();
			}
		}
		catch
		{
		}
		finally
		{
			try
			{
				if (mutex != null)
				{
					mutex.Dispose();
					mutex.Close();
					mutex.ReleaseMutex();
					mutex = null;
				}
			}
			catch
			{
			}
			isReloading = false;
		}
	}

	private void OnFirstTaskCompleted(Task t)
	{
		updateAxisColor();
	}

	private void OnSecondTaskCompleted(Task t)
	{
		updateAxisColor();
	}

	private void UpdateAxesForeground()
	{
		if (disposed)
		{
			return;
		}
		foreach (IAxis axis in _chart.ActualAxes)
		{
			((Control)axis).Foreground = Config.AxisColor.SelectedBrush;
		}
	}
}
