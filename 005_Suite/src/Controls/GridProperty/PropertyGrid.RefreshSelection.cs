/*
 * Brings the toolkit property grid in line with sourceObject. It assigns the object to the grid
 * when the object differs or a multi-selection asks for a forced update, then picks which tag and
 * alarm buttons to show and calls the shown object's pre-display hook. It raises a "Properties"
 * change notification when the object is new or flagged as changed, then applies any pending focus
 * request. The lastObject, hasChanged and focus fields persist between calls, and the focus fields
 * are cleared once used.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Suite;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using TagsEditor.PropertyObjects;
using ScriptEditor;
using WPFHelpers;
using System.Windows.Automation.Peers;
namespace Suite.Controls.GridProperty;

public partial class PropertyGrid : INotifyPropertyChanged
{
    //--------------------------------------------------------------------------
    private void RefreshSelection()
    {
        IPropertyGridActions properties = null;
        bool bShowTagButtons = false;
        bool bTypeChange = false;

        // GViewElement objects are never assigned to the grid here, but they still go through the
        // button and notification steps below.
        if (sourceObject != null && !(sourceObject is GViewElement))
        {
            if (sourceObject != ToolkitGrid.SelectedObject ||
                (sourceObject is GViewSelectedItems && ((GViewSelectedItems)sourceObject).ForceUpdate))
            {
                // Common properties are rebuilt before assignment so the grid reads the current
                // shared set.
                if (sourceObject is GViewSelectedItems)
                {
                    ((GViewSelectedItems)sourceObject).CreateCommomProps();
                }
                if (sourceObject is GViewSelectedItems && ((GViewSelectedItems)sourceObject).ForceUpdate)
                {
                    ((GViewSelectedItems)sourceObject).ForceUpdate = false;
                    // Clearing first makes reassigning the same instance register as a change of
                    // object.
                    ToolkitGrid.SelectedObject = null;
                }
                ToolkitGrid.SelectedObject = sourceObject;
                hasChanged = false;
            }
        }

        if (sourceObject is TDocProperty || sourceObject is TPropertyAlarmHistory)
        {
            bShowTagButtons = true;
        }
        else
        {
            ITagsSettings tagsSettings = sourceObject as ITagsSettings;
            if (tagsSettings != null)
            {
                // Data-type tag settings get no tag buttons.
                bShowTagButtons = !tagsSettings.IsDataType;
            }
        }

        ToolkitGrid.ShowTagButtons = bShowTagButtons;
        if (bShowTagButtons)
        {
            // Exactly one of the two settings buttons is shown: alarm-history objects get the tags
            // button, the others get the alarms button.
            ToolkitGrid.ShowTagsSettingsButton = sourceObject is TPropertyAlarmHistory;
            ToolkitGrid.ShowAlarmsSettingsButton = !ToolkitGrid.ShowTagsSettingsButton;
        }
        else
        {
            ToolkitGrid.ShowAlarmsSettingsButton = false;
            ToolkitGrid.ShowTagsSettingsButton = false;
        }

        properties = ToolkitGrid.SelectedObject as IPropertyGridActions;
        if (properties != null)
        {
            // Exceptions from the hook are swallowed so the refresh still completes.
            try
            {
                properties.OnBeforeShowOnPropertyGrid();
            }
            catch
            {
            }
        }

        bTypeChange = lastObject != sourceObject;
        if (sourceObject != null)
        {
            lastObject = sourceObject;
        }
        else
        {
            // With a null source, lastObject holds a new DummyObject, so each refresh with a null
            // source counts as a type change.
            lastObject = new DummyObject();
        }

        if (propertyChangedHandler != null && bTypeChange)
        {
            propertyChangedHandler.Invoke(this, new PropertyChangedEventArgs("Properties"));
        }
        else if (propertyChangedHandler != null && sourceObject.Changed)
        {
            // Reset before notifying so the same change is not reported again on the next refresh.
            sourceObject.Changed = false;
            propertyChangedHandler.Invoke(this, new PropertyChangedEventArgs("Properties"));
        }

        if (!string.IsNullOrEmpty(focusTagName))
        {
            ToolkitGrid.FocusTagMember(focusTagName);
            // Each pending focus request is cleared after it is applied, so it takes effect only
            // once.
            focusTagName = "";
        }
        if (focusDescriptor != null)
        {
            ToolkitGrid.FocusProperty(focusPropertyName, focusDescriptor, focusCategory, focusId, focusScope);
            focusPropertyName = null;
            focusDescriptor = null;
            focusCategory = null;
            focusId = Guid.Empty;
            focusScope = null;
        }
    }
}
