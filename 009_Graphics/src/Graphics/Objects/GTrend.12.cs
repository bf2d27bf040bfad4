using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics.Objects
{
	public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{
		#region Properties

#if false // repeat of GTrend.13.2.cs
		[OrderCategory( 9999 )]
		[AttributeDescription( "Description_GTrend_Converter" )]
		[AttributeCategory( "Category_Converter" )]
		public GTrendConverter Converter {get { return converter; } }

		[AttributeTooltip( "PropertyGrid_Config_TrendConfiguration" )]
		[AttributeDescription( "Description_TrendDefinitions" )]
		[AttributeDisplayName( "DisplayName_TrendDefinitions" )]
		[OrderCategory( 1 )]
		[AttributeCategory( "Category_Configuration" )]
		public GTrendDefinitions TrendDefinitions
		{
			get { return trendDefinitions; }
			set
			{
				trendDefinitions = value;
			}
		}

		[System.ComponentModel.Browsable (false)]
		[AttributeDisplayName( "DisplayName_BackgroundColor" )]
		[AttributeDescription( "Description_BackgroundColor" )]
		[AttributeTooltip( "PropertyGrid_Brushes_Background" )]
		public GPropBrush Background
		{
			get { return backgroundBrush; }
			set
			{
				SetChanging("TRBackground");
				backgroundBrush = value;

				SetChanged("Background");
			}
		}

		[System.ComponentModel.Browsable (false)]
		[AttributeDisplayName( "DisplayName_PlotAreaBrush" )]
		[AttributeDescription( "Description_PlotAreaBrush" )]
		[AttributeTooltip( "PropertyGrid_Brushes_PlotArea" )]
		public GPropBrush PlotAreaBrush
		{
			get { return plotAreaBrush; }
			set
			{
				SetChanging("TRPlotAreaBrush");
				plotAreaBrush = value;
				SetChanged("PlotAreaBrush");
			}
		}

		[AttributeDisplayName( "DisplayName_TrendShownSettings" )]
		[AttributeDescription( "Description_TrendShownSettings" )]
		[AttributeTooltip( "PropertyGrid_Config_TrendCustomizeArea" )]
		[AttributeCategory( "Category_Configuration" )]
		[OrderCategory( 2 )]
		public GTrendShownSettings TrendShownSettings
		{
			get { return trendShownSettings; }
			set
			{
				trendShownSettings = value;
			}
		}
#endif
		#endregion

		#region (Private methods)

		private void AddSpectrumPenas(IPena owner, string suffix, SolidColorBrush color, TimeSpan interval, DateTime initialDate)
		{
			GPropBrush prop = new GPropBrush();
			// Spectrum pens use half the owner's alpha, truncated: alpha 255 becomes 127.
			prop.SelectedBrush = new SolidColorBrush (System.Windows.Media.Color.FromArgb ((byte)(color.Color.A * 0.5), color.Color.R, color.Color.G, color.Color.B));
			var pen = new Pena(prop);
			pen.Tag = owner.Tag + "_" + suffix;
			pen.ShowInLegend = false;
			pen.IsSpc = true;
			pen.InitializeSource(suiteTrend.trendObject.Plotter, interval, initialDate);
			List<IPena> colFinal;
			// Each owner keeps a single list of spectrum pens, created on first use.
			if (suiteTrend.trendObject.DicPenasSpc.ContainsKey (owner)) {
				colFinal = suiteTrend.trendObject.DicPenasSpc[owner];
			} else {
				colFinal = new List<IPena>();
				suiteTrend.trendObject.DicPenasSpc.Add (owner, colFinal);
			}
			colFinal.Add(pen);
			suiteTrend.trendObject.DicPenasSpc[owner] = colFinal;
			suiteTrend.trendObject.AddPena(pen, true);
		}

		/// <summary>
		/// Polls once a second and writes a date tag only when it differs from the chart period. It
		/// skips while the trend waits for tag changes.
		/// </summary>
		private void SynchronizeTagsLoop()
		{
			// Mantem as TAGs de data inicial e final iguais ao periodo do grafico
			try
			{
				while (!disposed)
				{
					cancellationToken.ThrowIfCancellationRequested();

					if (suiteTrend != null && !suiteTrend.trendObject.WaitingTagChanges)
					{
						if (initialDateTag != null && initialDateTag.ValueDateTime != suiteTrend.trendObject.InitialDate)
						{
							initialDateTag.Value = suiteTrend.trendObject.InitialDate;
						}

						// The waiting flag is checked again because it can change after the start
						// date is written.
						if (endDateTag != null && endDateTag.ValueDateTime != suiteTrend.trendObject.EndDate && !suiteTrend.trendObject.WaitingTagChanges)
						{
							endDateTag.Value = suiteTrend.trendObject.EndDate;
						}
					}

					System.Threading.Thread.Sleep(1000);
				}
			}
			catch (OperationCanceledException)
			{
				// After cancellation the source is cleared so no stale source remains.
				cancellationSource = null;
			}
		}

		// INICIA A THREAD DE EXECUCAO DE ATUALIZACAO DAS TAGS INICIAL E FINAL
		private void StartUpdateTask()
		{
			cancellationSource = new CancellationTokenSource();
			cancellationToken = cancellationSource.Token;
			Task.Run(OnUpdateRequested, cancellationToken);
		}

		// CANCELA AS THREADS QUE ATUALIZA A TAG
		private void StopUpdateTask()
		{
			if (cancellationSource != null)
			{
				cancellationSource.Cancel();
				cancellationSource = null;
			}
		}

#if false // repeat of GTrend.13.2.cs
		public void ProcessEvent( IEvent ev )
		{
			if (disposed)
				return;

			// Events whose info is not a tag property are ignored, as are Aux values other than
			// the two date names.
			ITagProperty prop = ev.Info as ITagProperty;

			if (prop == null)
				return;

			if (ev.Aux == "TagInitialDate")
			{
				UpdateInitialDate(prop.ValueDateTime);
			}
			else if (ev.Aux == "TagEndDate")
			{
				UpdateEndDate(prop.ValueDateTime);
			}
		}
#endif

		private void OnPlotMouseMove(object sender, MouseEventArgs e)
		{
			if (suiteTrend == null) return;

			// Mouse input is swallowed for two seconds after lastMouseActionTime, and whenever the
			// trend refuses mouse actions. For example, an action at 10:00:00 blocks moves until
			// 10:00:02.
			if (lastMouseActionTime.AddSeconds(2) > DateTime.Now || !suiteTrend.trendObject.CanHandleMouseAction)
			{
				e.Handled = true;
				return;
			}

			// The viewport is flagged as changing scale before the move is passed to the
			// navigation.
			suiteTrend.trendObject.Plotter.Viewport.IsChangingScale = true;
			suiteTrend.trendObject.Plotter.MouseNavigation.HandleMouseMove(e);
		}

		private void OnPreviewMouseDown(object sender, MouseEventArgs e)
		{
			if (suiteTrend == null) return;

			if (lastMouseActionTime.AddSeconds(2) > DateTime.Now || !suiteTrend.trendObject.CanHandleMouseAction)
			{
				e.Handled = true;
			}
		}

#if false // repeat of GTrend.13.2.cs
		private void AttachMouseHandlers (object sender, RoutedEventArgs args)
		{
			// Handlers go on the navigation's parent, so a preview mouse-down can be marked
			// handled before navigation acts on it.
			Mouse.AddPreviewMouseDownHandler (suiteTrend.trendObject.Plotter.MouseNavigation.Parent, OnPreviewMouseDown);
			Mouse.AddMouseMoveHandler (suiteTrend.trendObject.Plotter.MouseNavigation.Parent, OnPlotMouseMove);
		}

		private void OnDataSourceChanged(DataSourceChangedArgs args)
		{
			Pena pen = (Pena)args.pen;

			// A starting change detaches the pen and stores its graph in args. The finishing call
			// then reloads history for the current period, reattaches that graph and restarts the
			// pen thread.
			if (args.isStarting)
			{
				args.graph = suiteTrend.trendObject.RemoveSourceFromLineGraph(pen);
				suiteTrend.StopPenaThread (ref pen);
			}
			else
			{
				pen.GetHistory(suiteTrend.trendObject.InitialDate, suiteTrend.trendObject.EndDate, suiteTrend.trendObject.Interval, suiteTrend.trendObject.Dispatcher);
				suiteTrend.trendObject.AddSourceToLineGraph(args.graph, pen);
				suiteTrend.StartPenaThread (ref pen);
			}
		}

		public override System.Windows.Size getDefaultSize ()
		{
			return new System.Windows.Size (400, 400);
		}

		public override System.Windows.Size getMinimumSize ()
		{
			// The trend cannot be sized below 145 by 100.
			return new System.Windows.Size (145, 100);
		}

		public override object Clone()
		{
			GTrend obj = (GTrend)base.Clone ();

			// Property objects are replaced with clones, so the copy does not hold the same
			// instances as this object.
			obj.TrendDefinitions = TrendDefinitions.Clone () as GTrendDefinitions;

			obj.Background = Background.Clone () as GPropBrush;
			obj.PlotAreaBrush = PlotAreaBrush.Clone () as GPropBrush;

			obj.NumberOfDecimals = NumberOfDecimals.Clone () as GNumberOfDecimals;
			obj.TrendShownSettings = TrendShownSettings.Clone () as GTrendShownSettings;
			return obj;
		}

		/// <summary>
		/// Encapsulamento da interface de scripts
		/// </summary>
		/// <returns></returns>
		public override Type getScriptWrapper ()
		{
			return typeof(IGTrend);
		}
		/// <summary>
		/// Encapsulamento da instancia de scripts
		/// </summary>
		/// <returns></returns>
		public override IAbstractGObject getScriptWrapperObject ()
		{
			return new ScriptGTrend (this);
		}
#endif

		#endregion
	}
}
