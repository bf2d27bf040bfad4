using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Adorners;
using Graphics.Resources;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Control = System.Windows.Controls.Control;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects
{
#if false // repeat of MultiTagViewer.50.cs
    [DataContract(Namespace = "Graphics.Objects", Name = "MultiTagViewer")]
    [AttributeDisplayName("DisplayName_MultiTagViewer")]
#endif
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Methods to edit code 

        #region Event handlers (space for events)


        #region Add Tag

        private void AddSelectedTag(object sender, RoutedEventArgs e)
        {
            // Without dynamic tags there is nothing to add from, so the click does nothing.
            if (dynamicTags == null)
                return;

            ITypeString tag = dynamicTags.Add(false, true);
            string[] path = config.DataSource.Trim().Split('.');
            // A vector yields its sample tag. A TagManager is then narrowed to the member named by
            // the dot-separated DataSource path.
            if (tag is AbstractVector)
            {
                tag = ((AbstractVector)tag).getSample();
                if (tag is TagManager)
                    tag = ResolveMember(tag, path);
            }
            else if (tag is TagManager)
                tag = ResolveMember(tag, path);

            // The lock on rows keeps the add and the subscribe together, so Last() is the row just
            // added. Exit runs only if Enter actually took the lock.
            bool lockWasTaken = false;
            // Keeps the locked object in a local so Exit releases the same object that Enter
            // locked.
            object temp = rows;
            try
            {
                System.Threading.Monitor.Enter(temp, ref lockWasTaken);
                rows.Add(tag, Config.StartIndex);
                rows.Last<MultiTagViewerRow>().subscribe(_engine, true);
            }
            finally
            {
                if (lockWasTaken) System.Threading.Monitor.Exit(temp);
            }

            // The filter is rerun only when filters exist, so the new row follows the active
            // filter.
            if (filterProperties == null)
                return;
            if (filterProperties.Count <= 0)
                return;

            Filter(filterProperties);
        }

        #endregion // Add Tag


        private void OnRemoveClicked(object sender, RoutedEventArgs e)
        {
            RemoveSelectedTag(sender, e, true);
        }

        private void RemoveSelectedTag(object sender, RoutedEventArgs e, bool fromClick)
        {
            //Obtains the index of the dynamicTag selected to delete
            MultiTagViewerRow multiTagViewerRow = dataGrid.SelectedItem as MultiTagViewerRow;
            // With no selected row nothing is removed. The log tells an empty grid apart from rows
            // that are simply not selected.
            if (multiTagViewerRow == null)
            {
                if (rows.Count != 0)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Exceptn,
                        string.Format(StringTable.RemoveUnselectedTagError, Name.Text));
                }
                else
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Exceptn,
                        StringTable.RemoveDynamicTagWithoutElements);
                }
                return;
            }

            int index = multiTagViewerRow.Index;

            // The row's own Index is passed to the manager rather than its position in the grid.
            ViewerTagManager.RemoveTagFromDynamicVector(dynamicVectorName, index, fromClick, false);
        }

        #endregion // Event handlers

        #endregion // Methods to edit code

        #region Methods to check code

        #region Protected methods


        protected override FrameworkElement CreateComponent()
        {
            try
            {
                if (!disposed)
                {
                    // The grid and adorner are built once. Later calls only reapply the font.
                    if (dataGrid == null)
                    {
                        adorner = new AdornedControl();
                        adorner.AdornerContent = new LoadingWait();
                        dataGrid = new WPFHelpers.Controls.DataGridFix();

                        dataGrid.Resources = new ResourceDictionary();

                        Setter setter;

                        var style = new Style(typeof(Button));
                        setter = new Setter(FrameworkElement.MarginProperty, 0);
                        style.Setters.Add(setter);
                        dataGrid.Resources.Add("ButtonMargin", style);

                        style = new Style(typeof(DataGridRow));
                        setter = new Setter(Control.BackgroundProperty, LineStyle.PGBackground);
                        style.Setters.Add(setter);
                        dataGrid.Resources.Add(typeof(DataGridRow), style);

                        style = new Style(typeof(TextBlock));
                        setter = new Setter(FrameworkElement.MarginProperty, 0);
                        style.Setters.Add(setter);
                        dataGrid.Resources.Add("TextBlockMargin", style);

                        style = new Style(typeof(TextBox));
                        setter = new Setter(FrameworkElement.MarginProperty, 0);
                        style.Setters.Add(setter);
                        dataGrid.Resources.Add("TextBoxMargin", style);

                        dataGrid.IsReadOnly = false;

                        adorner.Content = dataGrid;
                    }

                    // A negative FamilyIndex keeps the grid's current font family.
                    if (font.FamilyIndex >= 0) dataGrid.FontFamily = font.FontFamilyCollection.ElementAt(font.FamilyIndex);
                    font.Load(dataGrid);

                    return adorner;
                }
            }
            catch (Exception exception)
            {
                // Any failure returns null and is logged only at runtime.
                if (Program.IsRuntime) RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Exceptn, exception);
            }

            return null;
        }

        /// <summary>
        /// Process the changes on the properties
        /// </summary>
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Outside runtime, changes are handled at once on the calling thread.
            if (!Program.IsRuntime)
            {
                HandleSourcePropertyChanged(obj, e);
                return;
            }

            Dispatcher dispatcher = DispatcherObject;
            // At runtime a change is dropped when no dispatcher exists. Otherwise it is queued to
            // the UI thread without waiting.
            if (dispatcher == null) return;

            dispatcher.BeginInvoke(new Action(() => HandleSourcePropertyChanged(obj, e)));
        }

        #endregion // Protected methods

        #endregion //Methods to check code

    }
}
