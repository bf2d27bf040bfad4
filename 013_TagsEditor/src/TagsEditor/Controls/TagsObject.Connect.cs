using DriverEditor;
using Memento;
using Microsoft.Win32;
using System.Collections.Generic;
using TagsEditor.Controls.TagsList;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;

#nullable disable
namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable, IComponentConnector, IStyleConnector
    {
        void DescendingMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;

            this.UpdateSortIndicator(menuItem, ListSortDirection.Descending);
        }

        void UpdateSortIndicator(MenuItem menuItem, ListSortDirection direction)
        {
            if (menuItem == null)
                return;
            string columnName = GetMenuItemText(menuItem);
            if (string.IsNullOrEmpty(columnName))
                return;
            if (this.tagsView == null || this.tagsView.SortDescriptions.Count <= 0)
                return;
            Grid content = menuItem.Icon as Grid;
            if (content == null)
                return;
            Rectangle rectangle = WPFHelper.FindVisualChild<Rectangle>(content);
            if (rectangle == null)
                return;
            columnName = GetColumnPropertyName(columnName);
            SortDescription sortDescription = this.tagsView.SortDescriptions[0];
            if (sortDescription.Direction == direction && sortDescription.PropertyName == "Data." + columnName)
                rectangle.Visibility = Visibility.Visible;
            else
                rectangle.Visibility = Visibility.Collapsed;
        }

        void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem key = sender as MenuItem;
            if (key == null)
                return;
            string str = GetMenuItemText(key);
            if (!string.IsNullOrEmpty(str))
            {
                key.Tag = str;
                this.menuItems.Add(key);
            }
            else
                return;
        }

        public void SelectColumn_Click(object sender, RoutedEventArgs e)
        {
            DataGridColumnHeader originalSource = e.OriginalSource as DataGridColumnHeader;
            if (originalSource == null)
                return;
            this.dgTags.SelectedCells.Clear();
            foreach (object item in dgTags.Items)
            {
                this.dgTags.SelectedCells.Add(new DataGridCellInfo(item, originalSource.Column));
            }
        }

        void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox = sender as ComboBox;
                if (comboBox == null)
                    return;
                DataWrapper<TagWrapper> dataContext = comboBox.DataContext as DataWrapper<TagWrapper>;
                if (dataContext == null)
                    return;
                if (comboBox.Tag == null)
                    return;
                if (comboBox.Tag.ToString() == "Dimension")
                {
                    if (dataContext.Data.Dimension == comboBox.SelectedIndex)
                        return;
                    if (!dataContext.Data.IsCloning)
                        dataContext.Data.Dimension = comboBox.SelectedIndex;
                }
                else if (comboBox.Tag.ToString() == "Type")
                {
                    if (comboBox.SelectedItem == null)
                        return;
                    if (dataContext.Data.Type != comboBox.SelectedItem.ToString())
                        dataContext.Data.Type = comboBox.SelectedItem.ToString();
                }
            }
            catch
            {
            }
        }

        void DynamicCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null || checkBox.DataContext == null)
                return;
            DataWrapper<TagWrapper> dataContext = checkBox.DataContext as DataWrapper<TagWrapper>;
            if (dataContext == null || dataContext.Data == null)
                return;
            TagWrapper tag = dataContext.Data;
            tag.Dynamic = checkBox.IsChecked.Value;
            checkBox.IsChecked = new bool?(dataContext.Data.Dynamic);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.isDisposed)
                return;
            if (disposing)
            {
                if (this.cellValues != null)
                {
                    this.cellValues.Clear();
                    this.cellValues = null;
                }
                if (this.menuItems != null)
                {
                    this.menuItems.Clear();
                    this.menuItems = null;
                }
                if (this.dgTags != null)
                {
                    this.dgTags.BeginningEdit -= new EventHandler<DataGridBeginningEditEventArgs>(this.OnBeginningCellEdit);
                    this.dgTags.PreviewKeyDown -= new KeyEventHandler(this.DgTags_PreviewKeyDown);
                    this.dgTags.PreviewKeyUp -= new KeyEventHandler(this.ResetPasteKeyState);
                    this.dgTags.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(this.HandleSelectedCellsChanged);
                }
                this.DataContextChanged -= new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
            }
            this.isDisposed = true;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
                return;
            this.contentLoaded = true;
            Uri resourceLocator = new Uri("/TagsEditor;V4.1.5.0;component/controls/tagsobject.xaml", UriKind.Relative);
            Application.LoadComponent((object)this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.dgTags = (DataGridFix)target;
                return;
            }
            this.contentLoaded = true;
        }
    }
}
