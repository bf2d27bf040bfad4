/*
 * Handles copying, event wiring, runtime reset and engine subscription for a grid that shows
 * several tags per row. Clone builds a copy whose property objects and tag properties are replaced
 * with clones taken from this instance. InitializeCacheFunctions registers row handlers at once if
 * the data grid is loaded, or defers them to a one-shot Loaded handler. SetObjectInitValues
 * restores column visibility and script-changed cells, then clears the row filter and, in some
 * cases, the selection. Subscribe walks every row under a lock to subscribe its tags and detach
 * item handlers, and on deactivation releases the tag event.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Containers;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// Multitag Viewer object to show multiple tag contemporarily
    /// </summary>
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region ITag methods

        /// <summary>
        /// Returns null instead of throwing when any step fails, so callers must check for null.
        /// </summary>
        public override object Clone()
        {
            object clone = null;
            ITagProperty itm = null;
            try
            {
                // The base clone is taken first, then each property object is replaced by a clone
                // of this instance's value, so editing the copy's properties does not change this
                // object's property objects.
                clone = base.Clone();
                (clone as MultiTagViewer).tagProperties = new List<ITagProperty>();
                (clone as MultiTagViewer).SpaceBetweenCells = SpaceBetweenCells.Clone() as GPropEditDouble;
                (clone as MultiTagViewer).RowHeight = RowHeight.Clone() as GPropEditDoubleMinMax;
                (clone as MultiTagViewer).Font = Font.Clone() as GFont;
                (clone as MultiTagViewer).SelectedGridIndex = SelectedGridIndex.Clone() as GExpr;
                (clone as MultiTagViewer).SelectedIndex = SelectedIndex.Clone() as GExpr;
                (clone as MultiTagViewer).Config = Config.Clone() as GMultiTagViewer;
                (clone as MultiTagViewer).LineStyle = LineStyle.Clone() as GPropBrush;
                (clone as MultiTagViewer).SelectedLineStyle = SelectedLineStyle.Clone() as GPropBrush;
                (clone as MultiTagViewer).AlternatedLineStyle = AlternatedLineStyle.Clone() as GPropBrush;
                (clone as MultiTagViewer).Background = Background.Clone() as GPropBrush;
                (clone as MultiTagViewer).HeaderForeground = HeaderForeground.Clone() as GPropBrush;
                (clone as MultiTagViewer).HeaderBackground = HeaderBackground.Clone() as GPropBrush;
                (clone as MultiTagViewer).BorderColor = BorderColor.Clone() as GPropBrush;
                (clone as MultiTagViewer).ShowGridLines = ShowGridLines.Clone() as GPropBool;
                (clone as MultiTagViewer).ShowHeader = ShowHeader.Clone() as GPropBool;
                (clone as MultiTagViewer).NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
                (clone as MultiTagViewer).Esign = Esign.Clone() as GEsignConfig;
                // The tag property list on the clone is a new list filled with a clone of each
                // item, in the same order.
                for (int i = 0; i < tagProperties.Count; i++)
                {
                    itm = tagProperties[i];
                    (clone as MultiTagViewer).tagProperties.Add(itm.Clone() as TagProperty);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged only when running in runtime mode and is otherwise
                // swallowed.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.VIEWER, ex);

                // A partly built clone is discarded rather than returned half-initialised.
                clone = null;
            }

            return clone;
        }

        /// <summary>
        /// Initialize event functions to manage the various event of gfx objects
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            // Row handlers need the grid's rows, so registration waits for Loaded when the grid is
            // not loaded yet.
            if (dataGrid.IsLoaded)
                RegisterRowHandlers();
            else
            {
                // Removing before adding keeps repeated calls from attaching OnLoaded more than
                // once, since the delegates compare equal on the same target and method.
                dataGrid.Loaded -= new RoutedEventHandler(OnLoaded);
                dataGrid.Loaded += new RoutedEventHandler(OnLoaded);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RegisterRowHandlers();
            // The handler detaches itself so later Loaded events do not register the row handlers
            // again.
            dataGrid.Loaded -= new RoutedEventHandler(OnLoaded);
        }

        public override void CloneValidationEvents(object target)
        {
            base.CloneValidationEvents(target);
            // The name refers to the target being configured; if it is not a MultiTagViewer, only
            // the base events are copied.
            MultiTagViewer src = target as MultiTagViewer;
            if (src == null)
                return;
            Config.CloneValidationEvents(src.Config);
        }

        /// <summary>
        /// Resetting initial values for the proc object
        /// </summary>
        public override void SetObjectInitValues()
        {
            int i, j;
            MultiTagViewerRow row;
            ItemObjects.GItemImage tb;
            MultiTagViewerItem itm;
            bool visible;
            base.SetObjectInitValues();
            if (dataGrid == null)
                return;
            for (i = 0; i < dataGrid.Items.Count; i++)
            {
                row = dataGrid.Items[i] as MultiTagViewerRow;

                for (j = 0; j < Config.ColumnsFields.Count; j++)
                {
                    itm = Config.ColumnsFields[j];

                    visible = itm.IsVisible.ExpressionBool;
                    // Visibility is changed only when it differs from the expression's current
                    // value, avoiding needless column updates.
                    if (IsColumnVisible(j) != visible)
                        SetColumnVisibility(j, visible);

                    // Only rows flagged as changed by a script get their configured background and
                    // image back; the flag is cleared after all columns of the row are handled.
                    if (row.HasItemChangedByScript)
                    {
                        ChangeBackground(i, itm.Path, itm.Background.SelectedBrushDesc);

                        tb = itm.GraphicObject as ItemObjects.GItemImage;
                        if (tb != null)
                            ChangeImageSource(i, itm.Path, tb.SrcFile.Path);
                    }
                }

                row.HasItemChangedByScript = false;
            }

            // Removing the filter makes every row visible again.
            if (dataGrid.Items.Filter != null)
                dataGrid.Items.Filter = null;

            ///////////////////INDICE/////////////////////

            if (selectedArrayIndex != null)
            {
                // Selection is cleared only when the index has no tag expression; a tag-driven
                // index keeps its selection.
                if (selectedArrayIndex.LogicalExpr == null || !selectedArrayIndex.LogicalExpr.HasTagExpression)
                {
                    dataGrid.UnselectAll();
                    dataGrid.UnselectAllCells();
                }
            }
        }

        /// <summary>
        /// Method for dynamics subscriptions from the Engine
        /// </summary>
        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            if (rows != null)
            {
                // Locking rows keeps this walk from overlapping other code that locks the same
                // list.
                lock (rows)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        var row = rows[i];
                        row.subscribe(e, activate);
                        // Reset makes the enumeration start from the first item on every call.
                        row.Reset();
                        while (row.MoveNext())
                        {
                            var item = row.Current;
                            // The column key is the item's position in ColumnsFields as text, and
                            // the row number is offset by StartIndex, so row 0 with StartIndex 5
                            // subscribes as row 5.
                            SubscribeTag(e, activate, item.Value.MultiTagItem, this, config.ColumnsFields.IndexOf(item.Value.MultiTagItem).ToString(), i + Config.StartIndex);

                            // Item handlers are detached whether activating or deactivating.
                            item.Value.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSourcePropertyChanged));
                            item.Value.UnregisterOnGetGridCellEvent(new MultiTagViewerRowItemWrapper.GetGridCellHandler(FindRowCell));
                            item.Value.UnregisterOnUpdateTextBoxEvent(new MultiTagViewerRowItemWrapper.UpdateTextBox(OnUpdateTextBox));
                            item.Value.unhookOnPropertyChanged();
                        }
                    }
                }
            }

            if (!activate)
            {
                // The tag event subscription is released once and nulled so a later deactivation
                // does not repeat it.
                if (tagProperty != null && tagEvent != null)
                {
                    tagProperty.Subscribe(tagEvent, false, false);
                    tagEvent = null;
                }

                // Stored column visibility is dropped on deactivation.
                columnVisibilityOnOpen = null;
            }
        }

        #endregion ITag methods
    }
}
