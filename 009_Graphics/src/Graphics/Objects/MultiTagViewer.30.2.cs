using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Kernel.Tag;
using Kernel.Helpers;
using Graphics.Objects.Properties;
using ConfigSuite.Internationalization;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Kernel.Messages;
using Graphics.Objects.Adorners;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
#if false // repeat of MultiTagViewer.32.cs
        protected override FrameworkElement CreateComponent()
        {
            try
            {
                if (disposed)
                    return null;

                // The grid and its adorner are built once; later calls only reapply the font.
                if (dataGrid == null)
                {
                    adornedControl = new();
                    adornedControl.AdornerContent = new Resources.LoadingWait();

                    dataGrid = new DataGridFix();
                    dataGrid.Resources = new ResourceDictionary();

                    #region Aplica il formato della griglia
                    // stile per lbl nella griglia: ottimizza la griglia con spaziatura più piccola
                    var lblStyle = new Style(typeof(TextBlock));
                    var marginSetter = new Setter(FrameworkElement.MarginProperty, new Thickness(0));
                    lblStyle.Setters.Add(marginSetter);
                    dataGrid.Resources.Add("TextBlockMargin", lblStyle);

                    // stile per txt nella griglia: ottimizza la griglia con spaziatura più piccola
                    var txtStyle = new Style(typeof(TextBox));
                    marginSetter = new Setter(FrameworkElement.MarginProperty, new Thickness(0));
                    txtStyle.Setters.Add(marginSetter);
                    dataGrid.Resources.Add("TextBoxMargin", txtStyle);

                    // stile per button nella griglia: ottimizza la griglia con spaziatura più piccola
                    var btnStyle = new Style(typeof(Button));
                    marginSetter = new Setter(FrameworkElement.MarginProperty, new Thickness(0));
                    btnStyle.Setters.Add(marginSetter);
                    dataGrid.Resources.Add("ButtonMargin", btnStyle);

                    // stile generico per sfondo delle righe in base alla preferenze configurate
                    var rowStyle = new Style(typeof(DataGridRow));
                    var bgSetter = new Setter(Control.BackgroundProperty, LineStyle.PGBackground);
                    rowStyle.Setters.Add(bgSetter);
                    // The row style is stored under the row type so it applies to every row.
                    dataGrid.Resources.Add(typeof(DataGridRow), rowStyle);
                    #endregion

                    dataGrid.IsReadOnly = false;

                    adornedControl.Content = dataGrid;
                }

                // A negative family index keeps the current family; the rest of the font is still
                // loaded.
                if (font.FamilyIndex >= 0)
                {
                    dataGrid.FontFamily = font.FontFamilyCollection.ElementAt(font.FamilyIndex);
                }
                font.Load(dataGrid);

                return adornedControl;
            }
            catch (Exception e)
            {
                // Failures return null instead of propagating; they are logged only at runtime.
                if (RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Designer, e);
                return null;
            }
        }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // In the designer the handler runs synchronously on the calling thread.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                HandleSourcePropertyChanged(obj, e);
                return;
            }

            // At runtime the handler is queued on the control's dispatcher rather than run inline,
            // so the change reaches the grid on the UI thread; if DispatcherObject is null the
            // change is dropped.
            DispatcherObject?.BeginInvoke(new Action(() => HandleSourcePropertyChanged(obj, e)));
        }
#endif

        private void OnRemoveClick(object a, RoutedEventArgs b)
		{
			ITypeString v;
			var theLock = rows;
			bool takenLock = false;
			string[] path;

			if (dynamicVector == null)
				return;

			v = dynamicVector.Add(false, true);
			path = config.DataSource.Trim().Split('.');

			// A vector is reduced to its sample element before rows are built from it.
			if (v is AbstractVector)
				v = ((AbstractVector)v).getSample();

			// A tag manager is resolved along the DataSource path split on dots, e.g. "A.B.C"
			// gives three segments.
			if (v is TagManager)
				v = ResolveTypeString(v, path);

            try
			{
				// The rows collection is the lock object; Exit runs only if Enter actually took
				// the lock, so an exception during Enter leaves no unmatched release.
				Monitor.Enter(theLock, ref takenLock);
                rows.Add(v, Config.StartIndex);
                // The row just appended is subscribed to the engine while still under the lock,
                // before any other thread can add another row.
                rows.Last().subscribe(_engine, true);
            }
			finally
			{
				if (takenLock)
				{
					Monitor.Exit(theLock);
				}
			}

			// The filter is reapplied only when filter values exist, so an empty or null list
			// leaves the rows unfiltered.
			if (cellValues != null && cellValues.Count > 0)
			{
				//il filtro di default deve entrare in vigore quando preme il Pulsante
				Filter(cellValues);
			}
		}
		
		private void OnRemoveTagClick(object a, RoutedEventArgs b)
		{
			RemoveSelectedTag(a, b, true);
		}

#if false // repeat of MultiTagViewer.32.cs
		private void RemoveSelectedTag(object a, RoutedEventArgs b, bool isAll)
		{
			MultiTagViewerRow selectedItem = dataGrid.SelectedItem as MultiTagViewerRow;
			int idx;

			// With nothing selected, an empty grid and a missing selection are logged as separate
			// errors.
			if (selectedItem == null)
			{
				if (rows.Count == 0)
				{
					RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Designer, StringTable.RemoveDynamicTagWithoutElements);
					return;
				}

				RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Designer, string.Format(StringTable.RemoveUnselectedTagError, Name.Text));
				return;
			}

			// The row's own Index, not its grid position, identifies the tag in the dynamic
			// vector.
			idx = selectedItem.Index;
			ViewerTagManager.RemoveTagFromDynamicVector(expressionText, idx, isAll, false);
		}
#endif
	}
}
