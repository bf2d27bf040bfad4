namespace Graphics.Objects.ChartObjects
{
	using ConfigSuite.Internationalization;
	using Graphics.Objects.Properties;
	using Kernel;
	using Kernel.Engine;
	using Kernel.Logic;
	using Kernel.Tag;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.DataVisualization.Charting;
	using System.Windows.Media;
	using System.Windows.Shapes;

	/// <summary>
	/// Klasa abstrakcyjna wykresów
	/// </summary>
	public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{
		/// <summary>
		/// Aktualizacja linii siatki
		/// w zależności od włączenia/wyłączenia linii poziomych i pionowych 
		/// </summary>
		public void updateGridLinesVisibility()
		{
			Style lineStyle1 = new Style(typeof(Line));

			lineStyle1.Setters.Add(new Setter(Shape.StrokeProperty, System.Windows.Media.Brushes.Gray));

			Style lineStyle2 = new Style(typeof(Line));

			lineStyle2.Setters.Add(new Setter(Shape.StrokeProperty, System.Windows.Media.Brushes.Gray));

			// Pie charts have no grid axes, so they keep their current axis state; the styles
			// built above are then discarded.
			if (this is GPieGraph)
				return;

			foreach (Axis ax in _chart.ActualAxes)
			{
				// Only DisplayAxis exposes grid line settings; other axis types in ActualAxes are
				// skipped.
				if (!(ax is DisplayAxis))
					continue;

				if (ax.Orientation == AxisOrientation.X)
				{
					(ax as DisplayAxis).ShowGridLines = Config.ShowVerticalLines.Value;

					// The style is cleared when lines are off, so a previously assigned gray style
					// does not linger on the axis.
					if (Config.ShowVerticalLines.Value)
						(ax as DisplayAxis).GridLineStyle = lineStyle1;
					else
						(ax as DisplayAxis).GridLineStyle = null;
				}

				if (ax.Orientation == AxisOrientation.Y)
				{
					(ax as DisplayAxis).ShowGridLines = Config.ShowHorizontalLines.Value;

					if (Config.ShowHorizontalLines.Value)
						(ax as DisplayAxis).GridLineStyle = lineStyle2;
					else
						(ax as DisplayAxis).GridLineStyle = null;
				}
			}
		}

		/// <summary>
		/// Ustawienie powiadomień o zmianie właściwości
		/// </summary>
		/// <returns></returns>
		public override bool SetNotificationChange()
		{
			// If the base class refuses the registration, nothing here is wired either, so no
			// handler is attached twice or to a half-initialised object.
			if (!base.SetNotificationChange())
				return false;

			Config.SetNotificationChanges();

			// Wyszukiwanie konfiguracji ekranu
			Config.RegisterGetScreenTag(GetScreenTags);

			// Ustawienie zdarzenia sprawdzającego poprawność wybranej konfiguracji ekranu
			Config.RegisterScreenTagChangedEvent(Config_ScreenTagChangedEvent);

			// When the application is only being validated, the method stops after the screen tag
			// hooks and subscribes to no property changes, yet still reports success.
			if (LogicalCompiler.ValidatingApplication)
				return true;

			// Opcje konfiguracyjne
			((global::Editors.AbstractPropertyContainer)Config).RegisterOnPropertyChanged(ProcessPropertyChanged);

			// Tytuł wykresu
			Title.RegisterOnPropertyChanged(ProcessPropertyChanged);
			TitleFormat.RegisterOnPropertyChanged(ProcessPropertyChanged);
			TitleHorizontalAlignment.RegisterOnPropertyChanged(ProcessPropertyChanged);

			// Legenda
			LegendFormat.RegisterOnPropertyChanged(ProcessPropertyChanged);
			LegendSize.Height.RegisterOnPropertyChanged(ProcessPropertyChanged);
			LegendSize.Width.RegisterOnPropertyChanged(ProcessPropertyChanged);
			// Both dimensions share one validator, so a negative width or height is rejected with
			// the same message.
			LegendSize.Width.RegisterOnAcceptValueDouble(ValidateLegendSize);
			LegendSize.Height.RegisterOnAcceptValueDouble(ValidateLegendSize);

			// Liczba miejsc po przecinku
			numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);

			// Abstract graph subscribe only one listener
			if (IsSubscribed)
				return true;

			// Runtime never registers the PropertyChanging handlers below; only the designer
			// reacts to values that are about to change.
			if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
				return true;

			((global::Editors.AbstractPropertyContainer)Config).RegisterOnPropertyChanging(ProcessPropertyChanging);
			Title.RegisterOnPropertyChanging(ProcessPropertyChanging);
			TitleFormat.RegisterOnPropertyChanging(ProcessPropertyChanging);
			TitleHorizontalAlignment.RegisterOnPropertyChanging(ProcessPropertyChanging);
			LegendFormat.RegisterOnPropertyChanging(ProcessPropertyChanging);
			LegendSize.Height.RegisterOnPropertyChanging(ProcessPropertyChanging);
			LegendSize.Width.RegisterOnPropertyChanging(ProcessPropertyChanging);
			numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);

			return true;
		}

		/// <summary>
		/// Weryfikacja poprawności właściwości LegendSize
		/// </summary>
		/// <param name="obj">Obiekt właściwości</param>
		/// <param name="currentValue">Wartość właściwości</param>
		/// <param name="newValue">Nowa wartość właściwości</param>
		/// <param name="message">Komunikat błędu</param>
		/// <returns>True jeżeli wartość nowa ok, false w przeciwnym razie</returns>
		private bool ValidateLegendSize(GValidatedPropEditDouble obj, ref double currentValue, double? newValue, ref string message)
		{
			// A null newValue compares false here and is accepted; zero is also accepted, so only
			// values below zero fail.
			if (newValue < 0)
			{
				message = StringTable.LegendSize_Error;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Document object
		/// </summary>
		[Browsable(false)]
		public override IDocumentLogic CompiledObject
		{
			// The compiled document object is held by Config, so reading and writing it here
			// always goes through the configuration.
			get { return Config.CompiledObject; }
			set { Config.CompiledObject = value; }
		}

		/// <summary>
		/// Updating properties flag
		/// </summary>
		[Browsable(false)]
		public bool UpdatingProperties
		{
			// This flag shares its backing field with isLoaded, so setting either changes both.
			get { return isLoaded; }
			set { isLoaded = value; }
		}

		/// <summary>
		/// Obsługa zmiany konfiguracji ekranu
		/// </summary>
		public void Config_ScreenTagChangedEvent()
		{
			// Unsubscribe
			Config.Subscribe(engine, false, this);

			// Zmiana ekranu
			UpdateSeries();

			// Subscribe everytime
			Config.Subscribe(engine, true, this);
		}

		/// <summary>
		/// Aktualizacja serii
		/// </summary>
		public virtual void UpdateSeries()
		{

		}

		/// <summary>
		/// Metoda wyszukujaca konfiguracje ekranu
		/// </summary>
		/// <returns>Słownik zawierający tagi konfiguracji ekranów</returns>
		private Dictionary<string, string> GetScreenTags()
		{
			// Each missing link in the chain yields a new empty dictionary, so callers always
			// receive a non-null result.
			if (ParentDocument == null)
				return new Dictionary<string, string>();

			if (ParentDocument.ScreenTags == null)
				return new Dictionary<string, string>();

			if (ParentDocument.ScreenTags.Dic == null)
				return new Dictionary<string, string>();

			return ParentDocument.ScreenTags.Dic;
		}

		/// <summary>
		/// Subscribe processing external event
		/// </summary>
		public virtual void ProcessEvent(IEvent ev)
		{
		}

		/// <summary>
		/// Update Preview 
		/// </summary>
		public virtual void UpdatePreview()
		{
			// The background is set at once and again through the dispatcher once loading is done,
			// if a dispatcher is available; with none, only the immediate assignment applies.
			_chart.Background = Config.BackgroundColor.SelectedBrush;

			System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;

			if (dispatcher != null)
			{
				dispatcher.InvokeAsync(ApplyBackgroundOnLoad);
			}

			createPlotAreaStyle(Config.PlotAreaColor.SelectedBrush);
			updateGridBorder(Config.ShowGridBorder.Value);
			// Grid lines are refreshed last, after the plot area, legend and title styles have
			// been reapplied.
			updateLegend(null);
			updateTitleStyle();
			SetLegendItemStyle();
			updateRoundValues();
			updateGridLinesVisibility();
		}
	}
}
