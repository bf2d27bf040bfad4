/*
 * Builds one shared object that stands for the whole selection, so the selection can be edited
 * through a single set of properties. It clones the first selected item, or creates a new object
 * of its type, and copies security and validation wiring onto it. It then walks each browsable
 * property of that object and caches each value by name. Values not marked expandable get change
 * and changing callbacks and are recorded as common properties. Per-type branches then set
 * notification mode or link a value to owners, documents, expressions or validators, and drag-drop
 * events are forwarded.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

using Editors;
using ConfigSuite;
using Microsoft.Win32;
using ConfigSuite.Security;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Security;
using Kernel;
using KernelP = Kernel.Properties;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, Kernel.Helpers.ICommonObject
    {
        /// <summary>
        /// Rebuilds the shared object and its per-property caches from the current selection, and
        /// registers this class's callbacks on each property value.
        /// </summary>
        public void CreateCommomProps()
        {
            // Both caches are emptied before the empty-selection check, so an empty selection
            // leaves them empty rather than holding values from an earlier selection.
            extraValuesByName.Clear();
            cachedValues.Clear();

            // With nothing selected the method returns here, and commonObject keeps whatever it
            // held before.
            if (SelectedItems.Count <= 0)
                return;

            // A clone starts the shared object with the first item's values; the Activator path
            // gives default values instead and needs a public parameterless constructor.
            if (SelectedItems[0] is ICloneable)
                commonObject = (SelectedItems[0] as ICloneable).Clone();
            else
                commonObject = System.Activator.CreateInstance(SelectedItems[0].GetType());

            // Validation events are copied from the first item only when both it and the shared
            // object are AbstractGObject.
            AbstractGObject aag = commonObject as AbstractGObject;
            if (aag != null)
            {
                AbstractGObject parmAGO = SelectedItems[0] as AbstractGObject;
                if (parmAGO != null)
                    parmAGO.CloneValidationEvents(aag);
            }

            // ParentSecurity is assigned before StartSecurity is called on the shared object.
            if (commonObject is IGraphicObject)
            {
                (commonObject as IGraphicObject).ParentSecurity = GetObjectsParentDocument();
                (commonObject as IGraphicObject).StartSecurity();
            }

            // The screens-list call runs before the property loop, so anything it sets is already
            // in place when the property values are read below.
            if (commonObject is GGroupScreen)
                (commonObject as GGroupScreen).groupScreen_getScreensList();

            // Only properties marked Browsable(true) are visited.
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(commonObject.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
            {
                Object value = descriptor.GetValue(commonObject);

                // The raw value of every visited property is cached, whether or not it is
                // expandable.
                extraValuesByName.Add(descriptor.Name, value);

                // Properties marked ExpandableObject are cached but get no change or changing
                // callbacks and are not added to commonProperties.
                if (descriptor.Attributes.OfType<Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObjectAttribute>().ToList().Count == 0)
                {
                    // delegates de controle de validação e acceptValue das propriedades
                    if (value is System.ComponentModel.INotifyPropertyChanged && value is Kernel.Helpers.ICommonProperty)
                        (value as Kernel.Helpers.ICommonProperty).RegisterOnPropertyChanged(OnItemPropertyChanged);
                    if (value is System.ComponentModel.INotifyPropertyChanging && value is Kernel.Helpers.ICommonProperty)
                        (value as Kernel.Helpers.ICommonProperty).RegisterOnPropertyChanging(OnCommonPropertyChanging);

                    // commonProperties is not cleared in this method, so this check keeps the
                    // first entry stored for a name. A value that is not ICommonProperty is stored
                    // as null.
                    if (!commonProperties.ContainsKey(descriptor.Name))
                        commonProperties.Add(descriptor.Name, value as Kernel.Helpers.ICommonProperty);
                }


                // Propaga NotifyObject
                if (value is GFont)
                {
                    (value as GFont).IsTextBlock = true;
                    // IsTextBlock stays true only when every selected item is a GLabel. For
                    // example, two labels plus one other item turn it false.
                    foreach (IGraphicObject item in selectedItems)
                    {
                        if (!(item is GLabel))
                        {
                            (value as GFont).IsTextBlock = false;
                            break;
                        }
                    }
                }
                else if (value is GDashboardTagsDocuments)
                    (value as GDashboardTagsDocuments).SetNotificationChanges(false);
                else if (value is GPropChartConfig)
                    (value as GPropChartConfig).SetNotificationChanges();
                else if (value is GLocation)
                    (value as GLocation).SetNotificationChange();
                else if (value is GSize)
                    (value as GSize).SetNotificationChange();
                else if (value is GTabConfig)
                {
                    (value as GTabConfig).SetNotificationChanges(false);
                    (value as GTabConfig).Owner = ParentName;
                }
                else if (value is GAlarmPropEdit)
                {
                    // Visibility is changed only when both notifiers exist. AlarmType index 0, 1
                    // or 3 shows the editor and any other index, such as 2, collapses it.
                    if (notifiersByName.ContainsKey("AlarmType") && notifiersByName.ContainsKey("GridConfig"))
                    {
                        GPropCombo alarmType = notifiersByName["AlarmType"] as GPropCombo;
                        if (alarmType.SelectedIndex.Equals(0) || alarmType.SelectedIndex.Equals(1) || alarmType.SelectedIndex.Equals(3))
                            (value as GAlarmPropEdit).IsVisible = Visibility.Visible;
                        else
                            (value as GAlarmPropEdit).IsVisible = Visibility.Collapsed;
                    }
                    (value as GAlarmPropEdit).SetNotificationChanges(false);
                }
                else if (value is GAlarmEventFilter)
                    (value as GAlarmEventFilter).SetNotificationChange();
                else if (value is GAlarmTagEdit)
                    (value as GAlarmTagEdit).SetNotificationChanges(false);
                else if (value is GTrendDefinitions)
                {
                    (value as GTrendDefinitions).SetNotificationChanges(false);
                    // Screen tags come from the first selected item's parent, and only when that
                    // parent is a GDocument.
                    GDocument document = ((IGraphicObject)selectedItems[0]).ParentSecurity as GDocument;
                    if (document != null)
                        (value as GTrendDefinitions).ScreenTagDic = document.ScreenTags;
                }
                else if (value is GTrendShownSettings)
                    (value as GTrendShownSettings).SetNotificationChanges(true);
                else if (value is GMultiTagViewer)
                    (value as GMultiTagViewer).SetNotificationChanges(false);
                else if (value is GItemList)
                    (value as GItemList).SetNotificationChanges(false);
                // BRUSH
                else if (value is GBrushes)
                {
                    (value as GBrushes).SetNotificationChanges(false);
                    // Brush expressions use the first selected item as their container, unlike the
                    // GExpr branch below, which uses the shared object.
                    foreach (var pair in (value as GBrushes).Brushes)
                    {
                        if (pair.Value != null && pair.Value.Expression != null)
                            pair.Value.Expression.Container = selectedItems[0] as IPropertyContainer;
                    }
                }
                else if (value is GBitmapConfig)
                    (value as GBitmapConfig).SetNotificationChange();
                else if (value is GVideoFileConfig)
                    (value as GVideoFileConfig).SetNotificationChange();
                else if (value is GMenuConfig)
                    (value as GMenuConfig).SetNotificationChanges(false);
                else if (value is GButtonContentStyle)
                    (value as GButtonContentStyle).SetNotificationChanges(false);
                else if (value is GButtonToggleButton)
                    (value as GButtonToggleButton).SetNotificationChanges(false);
                else if (value is GButtonMomentaryButton)
                    (value as GButtonMomentaryButton).SetNotificationChanges(false);
                else if (value is GSetTags)
                    (value as GSetTags).SetNotificationChanges();
                // EXPRESSÃO
                else if (value is GExpr)
                {
                    // A property that is itself an expression is bound to the shared object, and
                    // accepted values are routed through AcceptCommonExpression.
                    GExpr aValidatedPropEditExpr = value as GExpr;
                    aValidatedPropEditExpr.Container = commonObject as IPropertyContainer;
                    aValidatedPropEditExpr.RegisterOnAcceptExpressionValueEvent(AcceptCommonExpression);
                }
                // delegate OnAcceptOptionValue  usa lista de descrições 
                else if (value is GValidatedPropCombo && descriptor.Name.Equals("InitialScreenList"))
                {
                    // CanSetScreenFor is registered only when every selected item is a
                    // GGroupScreen and a descriptor cache entry for InitialScreenList exists. One
                    // item of any other type blocks it.
                    bool allGroupScreens = true;
                    foreach (IGraphicObject item in selectedItems)
                    {
                        if (!(item is GGroupScreen))
                        {
                            allGroupScreens = false;
                            break;
                        }
                    }

                    if (allGroupScreens && descriptorCaches.ContainsKey("InitialScreenList"))
                        (value as GValidatedPropCombo).RegisterOnAcceptOptionValue(CanSetScreenFor);
                }
                else if (value is GPropCache)
                    (value as GPropCache).SetNotificationChanges(true);
                else
                {
                    // Only values that matched none of the branches above reach this check, so the
                    // refresh-time validator is attached just to those that are
                    // ValidatedPropEditInt.
                    ValidatedPropEditInt intEditor = value as ValidatedPropEditInt;
                    if (intEditor != null)
                        intEditor.RegisteAcceptValueIntEvent(ValidateRefreshTimeLimit);
                }

                // Drag-drop forwarding is separate from the type chain, so any value implementing
                // IDragDropProperty gets both handlers.
                if (value is IDragDropProperty)
                {
                    (value as IDragDropProperty).ItemMoving += new ItemMovingHandler(NotifyItemMoving);
                    (value as IDragDropProperty).ItemMoved += new ItemMovingHandler(NotifyItemMoved);
                }

                if (value is Kernel.Helpers.ICommonProperty)
                    (value as Kernel.Helpers.ICommonProperty).CloneValidationEvents(value);
            }
        }
    }
}
