/*
 * Copies the multi-tag grid viewer, defers row-handler registration until its data grid is loaded,
 * and restores row and column display state when the object is initialized. It also subscribes
 * every row's tag items with an engine. Clone starts from the base copy and then replaces each
 * configurable property with the result of that property's own Clone. Subscribe walks the shared
 * rows list under a lock. On deactivation it also drops the event tag subscription and the cached
 * column visibility values.
 */
using System;
using System.Collections.Generic;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using WPFHelpers.Collections;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System.ComponentModel;
using System.Windows;
using Kernel.Engine;
using System.Windows.Controls;
using ConfigSuite;
using System.Security;
using ConfigSuite.Helpers;
using Kernel.Messages;
using Graphics.Objects.ItemObjects;
using System.Linq.Expressions;


namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {

        public override object Clone()
        {
            int n = 0;
            ITagProperty tagClone = null;
            Object retVal = null;
            try
            {
                MultiTagViewer clone = (MultiTagViewer)base.Clone();

                clone.RowHeight = this.RowHeight.Clone() as GPropEditDoubleMinMax;
                clone.NumberOfDecimals = this.NumberOfDecimals.Clone() as GNumberOfDecimals;
                clone.SpaceBetweenCells = this.SpaceBetweenCells.Clone() as GPropEditDouble;
                clone.Esign = this.Esign.Clone() as GEsignConfig;

                // A fresh list keeps the copy from sharing the original's list. Each entry is
                // cloned through ICloneable, so an entry that is not ICloneable makes the call
                // throw, and the catch below turns that into a null result.
                clone.tagProperties = new List<ITagProperty>();
                for (n = 0; n < this.tagProperties.Count; n++)
                {
                    tagClone = this.tagProperties[n];
                    clone.tagProperties.Add((ITagProperty)((tagClone as ICloneable).Clone() as TagProperty));
                }

                clone.Config = this.Config.Clone() as GMultiTagViewer;
                clone.Font = this.Font.Clone() as GFont;

                clone.ShowGridLines = this.ShowGridLines.Clone() as GPropBool;

                clone.LineStyle = this.LineStyle.Clone() as GPropBrush;
                clone.AlternatedLineStyle = this.AlternatedLineStyle.Clone() as GPropBrush;
                clone.SelectedLineStyle = this.SelectedLineStyle.Clone() as GPropBrush;
                
                clone.SelectedIndex = this.SelectedIndex.Clone() as GExpr;
                clone.SelectedGridIndex = this.SelectedGridIndex.Clone() as GExpr;

                clone.ShowHeader = this.ShowHeader.Clone() as GPropBool;
                clone.Background = this.Background.Clone() as GPropBrush;
                clone.HeaderBackground = this.HeaderBackground.Clone() as GPropBrush;
                clone.HeaderForeground = this.HeaderForeground.Clone() as GPropBrush;
                clone.BorderColor = this.BorderColor.Clone() as GPropBrush;

                retVal = clone;
            }
            catch (Exception ex)
            {
                // Any failing step yields null rather than a half-built copy. The error is logged
                // only when running in runtime mode.
                retVal = null;

                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log( ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Application , ex);
            }
            return retVal;
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // An already loaded grid will not raise Loaded again, so the handlers must be
            // registered directly.
            if (dataGrid.IsLoaded)
            {
                this.RegisterRowHandlers();
            }
            else
            {
                // Removing before adding keeps repeated calls from attaching the handler twice.
                // Removal by a new delegate works because delegates compare by target and method.
                dataGrid.Loaded -= new RoutedEventHandler(Object_Loaded);
                dataGrid.Loaded += new RoutedEventHandler(Object_Loaded);
            }
        }
        private void Object_Loaded(object sender, RoutedEventArgs e)
        {
            this.RegisterRowHandlers();
            // Detaching after the first run makes this a one-shot handler.
            dataGrid.Loaded -= new RoutedEventHandler(Object_Loaded);
        }

        public override void CloneValidationEvents( object target)
        {
            // The cast is taken first so the base always runs, even when the target is another
            // type; only the Config part is skipped then.
            MultiTagViewer b = target as MultiTagViewer;

            base.CloneValidationEvents(target);
            if (b == null) return;

            Config.CloneValidationEvents(b.Config);
        }

        public override void SetObjectInitValues()
        {
            int i = 0;
            MultiTagViewerRow dgrow;
            MultiTagViewerItem currentitem;
            bool colvisibility;
            GItemImage Item;

            base.SetObjectInitValues();

            // Nothing below applies when no grid has been built.
            if (dataGrid == null) return;

            for (i = 0; i < dataGrid.Items.Count; i++)
            {
                // Every grid item is expected to be a MultiTagViewerRow, since the result is used
                // without a null check.
                dgrow = dataGrid.Items[i] as MultiTagViewerRow;
                // Rows changed by script have each column's background and, for image columns, the
                // image source reapplied from the column configuration before the flag is cleared.
                if (dgrow.HasItemChangedByScript)
                {
                    for (int j = 0; j < Config.ColumnsFields.Count; j++)
                    {
                        currentitem = Config.ColumnsFields[j];
                        ChangeBackground(i, currentitem.Path, currentitem.Background.SelectedBrushDesc);
                        Item = currentitem.GraphicObject as GItemImage;
                        if (Item != null)
                            ChangeImageSource(i, currentitem.Path, Item.SrcFile.Path);
                        colvisibility = currentitem.IsVisible.ExpressionBool;
                        // Visibility is set only when it differs. For example, column 2 shown
                        // while its IsVisible expression is false gets hidden. Later rows then
                        // find it already matching.
                        if (IsColumnVisible(j) != colvisibility)
                            SetColumnVisibility(j, colvisibility);
                    }
                    dgrow.HasItemChangedByScript=false;
                }
                else
                {
                      for (int j = 0; j < Config.ColumnsFields.Count; j++)
                      {
                           currentitem = Config.ColumnsFields[j];
                           colvisibility = currentitem.IsVisible.ExpressionBool;
                           if (IsColumnVisible(j) != colvisibility)
                               SetColumnVisibility(j, colvisibility);
                      }
                      dgrow.HasItemChangedByScript=false;
                }            }


            // Clearing any filter makes every item show again.
            if (dataGrid.Items != null && dataGrid.Items.Filter != null)
            {
                dataGrid.Items.Filter = null;
            }

            // Selection is left alone when there is no selected array index, or when that index is
            // bound to a tag expression. Otherwise both row and cell selection are cleared.
            if (selectedArrayIndex == null) return; 

            if (selectedArrayIndex.LogicalExpr != null)
            {
                if (selectedArrayIndex.LogicalExpr.HasTagExpression)
                {
                    return;
                }
            }

            dataGrid.UnselectAll();
            dataGrid.UnselectAllCells();
        }


        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            if (rows != null)
            {
                // The rows list is shared, so it is locked while every row and its items are
                // visited.
                lock (rows)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        MultiTagViewerRow row = rows[i];
                        // The row is subscribed first, then its item enumerator is reset so
                        // MoveNext starts from the first item.
                        row.subscribe(e, activate);
                        row.Reset();

                        while (row.MoveNext())
                        {
                            KeyValuePair<Guid, MultiTagViewerRowItemWrapper> current = row.Current;
                            // Each item is keyed by its column position as a string, and the row
                            // number is offset by Config.StartIndex. For example, row 0 with
                            // StartIndex 5 uses index 5.
                            SubscribeTag(e, activate, current.Value.MultiTagItem, this, config.ColumnsFields.IndexOf(current.Value.MultiTagItem).ToString(), i + Config.StartIndex);

                            // These handlers are removed here whether activating or deactivating.
                            current.Value.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSourcePropertyChanged));
                            current.Value.UnregisterOnGetGridCellEvent(new MultiTagViewerRowItemWrapper.GetGridCellHandler(CustomItem_GetGridCell));
                            current.Value.UnregisterOnUpdateTextBoxEvent(new MultiTagViewerRowItemWrapper.UpdateTextBox(HandleUpdateTextBox));
                            current.Value.unhookOnPropertyChanged();
                        }
                    }
                }
            }

            if (!activate)
            {
                if (tagProperty != null && tagEvent != null)
                {
                    // The event tag subscription is cancelled and the reference cleared, so a
                    // second deactivation does not repeat it.
                    tagProperty.Subscribe(tagEvent, false, false);
                    tagEvent = null;
                }

                // Cached column visibility is discarded on deactivation.
                colVisOnOpenValues = null;
            }
        }
    }
   
}
