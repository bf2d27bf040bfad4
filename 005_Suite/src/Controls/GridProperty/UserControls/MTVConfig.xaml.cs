/*
 * Connects a list of multi-tag viewer rows to a background and a foreground color picker. When a
 * row is selected, OnItemSelectionChanged records its image object. For text rows it then calls
 * ApplyDynamicState, which pushes the row's static or dynamic color settings into both pickers
 * while their change handler is detached. SetCurrentBackground and SetCurrentForeground write a
 * chosen brush onto currentItem and, for image brushes, store the picture path.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties.BrushControl;
using Graphics.Objects.ItemObjects;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for MTVConfig.xaml
    /// </summary>
    public partial class MTVConfig : UserControl, INotifyPropertyChanged, IPGUserControl
    {
        /// <summary>
        /// Mirrors each side's IsDynamic choice onto the item and loads the matching picker. A
        /// static side copies the item's own colors, expression text and brush. A dynamic side
        /// takes its expression from the GExpr behind BackgroundDynamicSource or
        /// ForegroundDynamicSource.
        /// </summary>
        private void ApplyDynamicState(MultiTagViewerItem i, bool backgroundIsDynamic, bool foregroundIsDynamic)
        {
            // The handler stays detached for the whole method, so the DynamicColors,
            // DynamicExpression and SelectedBrush assignments below do not reach
            // ColorPicker_PropertyChanged.
            cmbBackgroundColor.PropertyChanged -= ColorPicker_PropertyChanged;
            cmbForegroundColor.PropertyChanged -= ColorPicker_PropertyChanged;
            if (!backgroundIsDynamic)
            {
                i.Background.IsDynamic = false;
                if (i.GraphicObject is GItemText)
                    ((GItemText)i.GraphicObject).IsDynamic = false;
                cmbBackgroundColor.DynamicColors = i.Background.DynamicColors;
                cmbBackgroundColor.DynamicExpression = i.Background.Expression.Expression;
                cmbBackgroundColor.SelectedBrush = i.Background.SelectedBrush;
            }
            else
            {
                i.Background.IsDynamic = true;
                if (i.GraphicObject is GItemText)
                    ((GItemText)i.GraphicObject).IsDynamic = true;
                // The colors are assigned only when the picker holds a different collection
                // reference.
                if (cmbBackgroundColor.DynamicColors != i.Background.DynamicColors)
                    cmbBackgroundColor.DynamicColors = i.Background.DynamicColors;
                // Each image entry gets a new BitmapImage built from its stored PathPicture, so
                // the picture is reloaded whenever the row is applied. Entries with an empty path
                // keep their current source.
                foreach (DynamicColorColumns c in cmbBackgroundColor.DynamicColors)
                    if (c.Color is ImageBrush)
                        if (!string.IsNullOrEmpty(c.PathPicture))
                            ((ImageBrush)c.Color).ImageSource = new BitmapImage(new Uri(c.PathPicture));
                // The cast requires BackgroundDynamicSource to be a GExpr; any other type throws
                // InvalidCastException.
                if (cmbBackgroundColor.DynamicExpression != ((GExpr)i.BackgroundDynamicSource).Expression)
                    cmbBackgroundColor.DynamicExpression = ((GExpr)i.BackgroundDynamicSource).Expression;
                cmbBackgroundColor.SelectedBrush = i.Background.SelectedBrush;
            }
            if (!foregroundIsDynamic)
            {
                i.Foreground.IsDynamic = false;
                // This runs after the background branch, so the text object's IsDynamic ends up
                // holding the foreground flag.
                if (i.GraphicObject is GItemText)
                    ((GItemText)i.GraphicObject).IsDynamic = false;
                cmbForegroundColor.DynamicColors = i.Foreground.DynamicColors;
                cmbForegroundColor.DynamicExpression = i.Foreground.Expression.Expression;
                cmbForegroundColor.SelectedBrush = i.Foreground.SelectedBrush;
            }
            else
            {
                i.Foreground.IsDynamic = true;
                if (i.GraphicObject is GItemText)
                    ((GItemText)i.GraphicObject).IsDynamic = true;
                if (cmbForegroundColor.DynamicColors != i.Foreground.DynamicColors)
                    cmbForegroundColor.DynamicColors = i.Foreground.DynamicColors;
                foreach (DynamicColorColumns c in cmbForegroundColor.DynamicColors)
                    if (c.Color is ImageBrush)
                        if (!string.IsNullOrEmpty(c.PathPicture))
                            ((ImageBrush)c.Color).ImageSource = new BitmapImage(new Uri(c.PathPicture));
                if (cmbForegroundColor.DynamicExpression != ((GExpr)i.ForegroundDynamicSource).Expression)
                    cmbForegroundColor.DynamicExpression = ((GExpr)i.ForegroundDynamicSource).Expression;
                cmbForegroundColor.SelectedBrush = i.Foreground.SelectedBrush;
            }
            // Reattached only after both pickers are fully loaded, so later user edits reach the
            // handler again.
            cmbBackgroundColor.PropertyChanged += ColorPicker_PropertyChanged;
            cmbForegroundColor.PropertyChanged += ColorPicker_PropertyChanged;
        }



        /// <summary>
        /// Does nothing when there is no current item or no background, or when the same brush
        /// instance is already selected. In that last case the picture path is not rewritten
        /// either.
        /// </summary>
        void SetCurrentBackground(Brush value)
        {
            if (currentItem != null)
            {
                if (currentItem.Background == null)
                    return;
                if (currentItem.Background.SelectedBrush == value)
                    return;
                currentItem.Background.SelectedBrush = value;
                if (value is ImageBrush)
                    currentItem.Background.UriToPicture = ((ImageBrush)value).ImageSource.ToString().Replace("file:///", "");
            }
        }

        /// <summary>
        /// Follows the same rules as SetCurrentBackground, applied to the foreground.
        /// </summary>
        void SetCurrentForeground(Brush value)
        {

            if (currentItem != null)
            {
                if (currentItem.Foreground == null)
                    return;
                if (currentItem.Foreground.SelectedBrush == value)
                    return;
                currentItem.Foreground.SelectedBrush = value;
                if (value is ImageBrush)
                    currentItem.Foreground.UriToPicture = ((ImageBrush)value).ImageSource.ToString().Replace("file:///", "");
            }

        }


        #region Eventos_WPF

        void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // A null selection, such as when the list is cleared, leaves all state as it was.
            if (ItemsList.SelectedItem == null)
                return;
            MultiTagViewerItem item = (MultiTagViewerItem)ItemsList.SelectedItem;
            // SelectedImage becomes null for rows whose graphic object is not a GItemImage.
            SelectedImage = item.GraphicObject as GItemImage;
            // Only text items reload the pickers. Other rows leave the
            // pickers showing their previous contents.
            if (item.GraphicObject is GItemText)
                ApplyDynamicState(item, item.Background.IsDynamic, item.Foreground.IsDynamic);
            // Raised for every non-null selection, including rows that skipped the picker reload.
            RaisePropertyChanged("DynamicColorsVisibility");

        }
        #endregion Eventos_WPF


    }
}
