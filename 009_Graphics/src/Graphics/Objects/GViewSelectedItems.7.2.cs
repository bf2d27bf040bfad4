/*
 * Builds the property-editing state for the current selection from its first item.
 * CreateCommomProps clears ActiveProperties and PendingProperties. It makes a working copy of
 * SelectedItems[0] in CurrentItem and wires security and validation events onto that copy. It then
 * reads each browsable property value into ActiveProperties. Each value gets handler registration,
 * an entry in commonProperties, and setup for its own type, such as notification switches,
 * expression containers and accept-value handlers. Beyond the first item, the selection is
 * consulted only for the InitialScreenList and GFont checks.
 */
using ConfigSuite.Security;
using Editors;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        public void CreateCommomProps()
        {
            ActiveProperties.Clear();
            PendingProperties.Clear();

            // After the clears, an empty selection returns here, so both collections stay empty
            // and CurrentItem keeps whatever it held before.
            if (SelectedItems.Count <= 0)
                return;

            // Cloning gives the editor a copy that carries the first item's values. Otherwise
            // Activator.CreateInstance builds a default instance, which needs a public
            // parameterless constructor.
            if (SelectedItems[0] is ICloneable)
                CurrentItem = (SelectedItems[0] as ICloneable).Clone();
            else
                CurrentItem = Activator.CreateInstance(SelectedItems[0].GetType());

            // Validation events are copied from the source onto the copy only when both the source
            // and the copy are AbstractGObject.
            var clone_obj = SelectedItems[0] as AbstractGObject;
            if (CurrentItem is AbstractGObject && clone_obj != null)
                clone_obj.CloneValidationEvents(CurrentItem as AbstractGObject);

            // The copy is given the document returned by GetObjectsParentDocument as its security
            // parent before StartSecurity runs.
            if (CurrentItem is IGraphicObject)
            {
                (CurrentItem as IGraphicObject).ParentSecurity = (IGraphicSecurity)GetObjectsParentDocument();
                (CurrentItem as IGraphicObject).StartSecurity();
            }

            // The screen list is loaded here, before any property is read below, so the values
            // read for a group screen come after this call.
            GGroupScreen gs = CurrentItem as GGroupScreen;
            if (gs != null)
            {
                gs.groupScreen_getScreensList();
            }

            // Filtering on BrowsableAttribute.Yes also matches properties with no Browsable
            // attribute, because Yes is that attribute's default.
            var props = TypeDescriptor.GetProperties(CurrentItem.GetType(), new Attribute[] { BrowsableAttribute.Yes });

            foreach (PropertyDescriptor prop in props)
            {
                object value = prop.GetValue(CurrentItem);
                ActiveProperties.Add(prop.Name, value);

                // Properties marked ExpandableObject skip handler registration and never enter
                // commonProperties.
                if (prop.Attributes.OfType<ExpandableObjectAttribute>().ToList().Count == 0)
                {
                    // Each handler is registered only when the value implements both the
                    // notification interface and ICommonProperty.
                    if (value is INotifyPropertyChanged && value is ICommonProperty)
                        (value as ICommonProperty).RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnItemPropertyChanged));

                    if (value is INotifyPropertyChanging && value is ICommonProperty)
                        (value as ICommonProperty).RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnCommonPropertyChanging));

                    // The first entry for a name is kept. A value that is not ICommonProperty is
                    // stored as null by the as-cast.
                    if (!commonProperties.ContainsKey(prop.Name))
                        commonProperties.Add(prop.Name, value as ICommonProperty);
                }

                // Only the first matching type in this chain runs its setup. A value that fits
                // several listed types is handled by whichever branch comes first.
                if (value is GButtonMomentaryButton)
                {
                    (value as GButtonMomentaryButton).SetNotificationChanges(false);
                }
                else if (value is GButtonToggleButton)
                {
                    (value as GButtonToggleButton).SetNotificationChanges(false);
                }
                else if (value is GButtonContentStyle)
                {
                    (value as GButtonContentStyle).SetNotificationChanges(false);
                }
                else if (value is GAlarmTagEdit)
                {
                    (value as GAlarmTagEdit).SetNotificationChanges(false);
                }
                else if (value is GAlarmPropEdit)
                {
                    // Visibility is changed only when both the AlarmType and GridConfig containers
                    // exist. Otherwise IsVisible keeps its current value.
                    if (PropertyContainers.ContainsKey("AlarmType") && PropertyContainers.ContainsKey("GridConfig"))
                    {
                        GPropCombo gPropCombo = PropertyContainers["AlarmType"] as GPropCombo;
                        int iDX = gPropCombo.SelectedIndex;

                        // For example, selected index 2 gives Collapsed, while 0, 1 or 3 give
                        // Visible.
                        if (iDX.Equals(0) || iDX.Equals(1) || iDX.Equals(3))
                        {
                            (value as GAlarmPropEdit).IsVisible = Visibility.Visible;
                        }
                        else
                        {
                            (value as GAlarmPropEdit).IsVisible = Visibility.Collapsed;
                        }
                    }
                    (value as GAlarmPropEdit).SetNotificationChanges(false);
                }
                else if (value is GMultiTagViewer)
                {
                    (value as GMultiTagViewer).SetNotificationChanges(false);
                }
                else if (value is GSetTags)
                {
                    (value as GSetTags).SetNotificationChanges();
                }
                else if (value is GDashboardTagsDocuments)
                {
                    GDashboardTagsDocuments expPropertyEdit = value as GDashboardTagsDocuments;
                    expPropertyEdit.SetNotificationChanges(false);
                }
                else if (value is GItemList)
                {
                    (value as GItemList).SetNotificationChanges(false);
                }
                else if (value is GTrendDefinitions)
                {
                    (value as GTrendDefinitions).SetNotificationChanges(false);
                    // The parent document is read from the original selected item rather than from
                    // the copy.
                    GDocument parentDoc = (SelectedItems[0] as IGraphicObject).ParentSecurity as GDocument;
                    if (parentDoc != null)
                    {
                        (value as GTrendDefinitions).ScreenTagDic = parentDoc.ScreenTags;
                    }
                }
                else if (value is GTrendShownSettings)
                {
                    (value as GTrendShownSettings).SetNotificationChanges(true);
                }
                else if (value is GLocation)
                {
                    (value as GLocation).SetNotificationChange();
                }
                else if (value is GAlarmEventFilter)
                {
                    (value as GAlarmEventFilter).SetNotificationChange();
                }
                else if (value is GSize)
                {
                    (value as GSize).SetNotificationChange();
                }
                else if (value is GBitmapConfig)
                {
                    (value as GBitmapConfig).SetNotificationChange();
                }
                else if (value is GVideoFileConfig)
                {
                    GVideoFileConfig vfc = value as GVideoFileConfig;
                    if (vfc != null) vfc.SetNotificationChange();
                }
                else if (value is GTabConfig)
                {
                    (value as GTabConfig).SetNotificationChanges(false);
                    (value as GTabConfig).Owner = this.ParentName;
                }
                else if (value is GPropChartConfig)
                {
                    (value as GPropChartConfig).SetNotificationChanges();
                }
                else if (value is GMenuConfig)
                {
                    (value as GMenuConfig).SetNotificationChanges(false);
                }
                else if (value is GBrushes)
                {
                    (value as GBrushes).SetNotificationChanges(false);
                    // Expressions held inside brushes get the original first selected item as
                    // their container. By contrast, a plain GExpr below gets the copy.
                    foreach (var brush in (value as GBrushes).Brushes)
                    {
                        if (brush.Value != null && brush.Value.Expression != null)
                        {
                            // Brush entries with no value or no expression are skipped.
                            brush.Value.Expression.Container = selectedItems[0] as IPropertyContainer;
                        }
                    }
                }
                else if (value is GExpr)
                {
                    GExpr gexpr = value as GExpr;
                    // The expression is bound to the working copy, and its accepted values go to
                    // AcceptExpressionValueHandler.
                    gexpr.Container = CurrentItem as IPropertyContainer;
                    gexpr.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpressionValueHandler));
                }
                else if (value is GValidatedPropCombo && prop.Name.Equals("InitialScreenList"))
                {
                    // The loop stops at the first selected item that is not a GGroupScreen.
                    bool allGroupScreens = true;
                    foreach (IGraphicObject item in selectedItems)
                    {
                        if (!(item is GGroupScreen))
                        {
                            allGroupScreens = false;
                            break;
                        }
                    }

                    // CanSetScreenForSelection is attached only when every selected item is a
                    // group screen and an InitialScreenList descriptor is known.
                    if (allGroupScreens && objectPropertyDescriptors.ContainsKey("InitialScreenList"))
                    {
                        GValidatedPropCombo combo = value as GValidatedPropCombo;
                        combo.RegisterOnAcceptOptionValue(new AcceptOptionValueHandler(CanSetScreenForSelection));
                    }
                }
                else if (value is GPropCache)
                {
                    GPropCache gPropCache = value as GPropCache;
                    if (gPropCache != null) gPropCache.SetNotificationChanges(true);
                }
                else if (value is GFont)
                {
                    GFont value2 = value as GFont;
                    // IsTextBlock starts true and stays true only if every selected item is a
                    // GLabel. For two labels and one other item it ends false.
                    value2.IsTextBlock = true;

                    foreach (IGraphicObject item in selectedItems)
                    {
                        if (!(item is GLabel))
                        {
                            value2.IsTextBlock = false;
                            break;
                        }
                    }
                }
                else if (value is ValidatedPropEditInt)
                {
                    ValidatedPropEditInt pValidatedInteger = value as ValidatedPropEditInt;
                    // Integer values accepted by this editor are routed to AcceptValueIntHandler.
                    if (pValidatedInteger != null) pValidatedInteger.RegisteAcceptValueIntEvent(new AcceptValueIntHandler(AcceptValueIntHandler));
                }

                // This check sits outside the type chain, so drag/drop events are wired for any
                // value implementing IDragDropProperty, whatever branch ran above.
                if (value is IDragDropProperty)
                {
                    (value as IDragDropProperty).ItemMoving += new ItemMovingHandler(NotifyItemsMoving);
                    (value as IDragDropProperty).ItemMoved += new ItemMovingHandler(NotifyItemsMoved);
                }

                // Any ICommonProperty value calls CloneValidationEvents with itself as the
                // argument. This runs after the type-specific setup.
                if (value is ICommonProperty)
                {
                    ICommonProperty icValue = value as ICommonProperty;
                    icValue.CloneValidationEvents(value);
                }
            }
        }
    }
}
