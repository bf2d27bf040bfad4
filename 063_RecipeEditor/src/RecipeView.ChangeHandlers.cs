/*
 * Reacts to selection and property-change notifications for the recipe view. Selecting the view
 * hands subscribers a cached property container for the recipe document. Adding smart items to the
 * smart configuration hooks this view's change handlers into that configuration and its items.
 * Those handlers recolor anchors in the smart editor and mark the document dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Editors;
using Kernel;
using RecipeEditor.Objects;
using RecipeEditor.Objects.Properties;
using WPFHelpers;
using WPFHelpers.Controls;
using AnchorItem = RecipeEditor.Objects.Properties.AnchorItem;
using SmartItem = RecipeEditor.Objects.Properties.SmartItem;

namespace RecipeEditor { public partial class RecipeView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged {

/// <summary>
/// The event args are ignored; subscribers get the document's property container as sender and null
/// arguments.
/// </summary>
public void OnSelected(BoolEventArgs e)
{
    if(selectedHandler != null)
        selectedHandler(getPropertyForDoc(), null);
}

/// <summary>
/// Created on first call and cached, so later calls return the same container; the cast throws if
/// Document is not a RecipeDocument.
/// </summary>
public IPropertyContainer getPropertyForDoc()
{
    if(_docProps == null)
        _docProps = new RecipeDocProperty((RecipeDocument)Document);
    return _docProps;
}

/// <summary>
/// Show the properties of the document in the Property window
/// </summary>
public event MouseButtonEventHandler Selected {
		// Lock-free add: if another thread replaced selectedHandler between the read and the
		// exchange, the loop rereads and combines again.
		add {
			MouseButtonEventHandler	h;
			MouseButtonEventHandler	v;

			do {
				h = selectedHandler;
				v = (MouseButtonEventHandler)Delegate.Combine(h, value);
			} while (h != Interlocked.CompareExchange(ref selectedHandler, v, h));
		}
		// Same retry loop as add; removing the last handler leaves selectedHandler null, which
		// OnSelected checks before invoking.
		remove {
			MouseButtonEventHandler	h;
			MouseButtonEventHandler	v;

			do {
				h = selectedHandler;
				v = (MouseButtonEventHandler)Delegate.Remove(h, value);
			} while (h != Interlocked.CompareExchange(ref selectedHandler, v, h));
		}
	}

private void AnchorBrushChanged(SmartItem item, Brush brush, AnchorItem anchor = null)
{
    if(item == null)
        return;
    if(anchor != null)
    {
        settings.SetAnchorBackgroundColor(anchor.Line + item.Line, null, anchor.Token, rtbSmartEditor);
        return;
    }
    if(String.IsNullOrEmpty(item.ValueAnchored))
        return;
    settings.ColorAnchors(true, rtbSmartEditor, item, (brush == null) ? "Remove" : "Changed");
}

/// <summary>
/// Maneja los eventos de cambios en los Smart Items
/// </summary>
/// <param name="sender">ObservableCollection[SmartItem]</param>
/// <param name="e"> Evento con los valores cambiados</param>
private void SmartItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
{
    // Only Add actions whose first new element is a SmartItem go further; removals and other
    // actions are ignored.
    if(e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        return;
    if(e.NewItems.Count <= 0)
        return;
    if(!(e.NewItems[0] is SmartItem))
        return;
    Settings.SmartConfig.SetNotficationChanges();
    Settings.SmartConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
    Settings.SmartConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
    // Registers on every item now in the collection, not only the newly added ones.
    foreach(SmartItem item in Settings.SmartConfig.SmartItems)
        item.RegisterBrushEditorEvent(AnchorBrushChanged);
}


protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
{
    SmartItem smartitem = null;
    AnchorItem anchoritem = null;
    // A direct TypeIndex change only calls TypeChange; no anchor coloring happens for it.
    if(e.PropertyName == "TypeIndex")
        TypeChange();
    else if(e is PHIPropertyChangedEventArgs)
    {
        PHIPropertyChangedEventArgs e2 = e as PHIPropertyChangedEventArgs;
        if(e2.ChildObject is SmartItem)
            smartitem = e2.ChildObject as SmartItem;
        else
        if(e2.ChildObject is AnchorItem)
            anchoritem = e2.ChildObject as AnchorItem;
        else if(e2.ChildObject is object[])
        {
            // For an array, the second element overrides the first when both are the same type;
            // [SmartItem, AnchorItem] sets both variables.
            object[] array = e2.ChildObject as object[];
            if(array.Length != 0)
            {
                if(array[0] is SmartItem)
                    smartitem = array[0] as SmartItem;
                else
                if(array[0] is AnchorItem)
                    anchoritem = array[0] as AnchorItem;
            }
            if(array.Length > 1)
            {
                if(array[1] is SmartItem)
                    smartitem = array[1] as SmartItem;
                else if (array[1] is AnchorItem)
                    anchoritem = array[1] as AnchorItem;
            }
        }
        // Any of these sub-properties recolors all anchors of the smart item, passing the change
        // type through.
        if((e2.SubPropertyName == "ValueAnchored" || e2.SubPropertyName == "TypeIndex" || e2.SubPropertyName == "Quant1" || e2.SubPropertyName == "UntilEnd1" || e2.SubPropertyName == "Quant2" || e2.SubPropertyName == "UntilEnd2" || e2.SubPropertyName == "Anchors" || e2.SubPropertyName == "SmartItems") && smartitem != null)
            settings.ColorAnchors(true, rtbSmartEditor, smartitem, e2.ChangedType);
        else
        if(e2.SubPropertyName == "Anchor" && smartitem != null && anchoritem != null)
        {
            if(e2.ChangedType == "Remove")
                settings.SetAnchorBackgroundColor(anchoritem.Line + smartitem.Line, null, anchoritem.Token, rtbSmartEditor);
            else
            {
                // Non-empty anchors turn Lime when the item's anchors are unique and Yellow
                // otherwise; a "Remove" change instead clears only the removed anchor.
                Boolean okanchors = settings.IsAnchorsUnique(smartitem, rtbSmartEditor, true);
                foreach(AnchorItem anchor in smartitem.Anchors)
                {
                    if(anchor.IsEmpty())
                        continue;
                    if(okanchors)
                        settings.SetAnchorBackgroundColor(anchor.Line + smartitem.Line, Brushes.Lime, anchor.Token, rtbSmartEditor);
                    else
                        settings.SetAnchorBackgroundColor(anchor.Line + smartitem.Line, Brushes.Yellow, anchor.Token, rtbSmartEditor);
                }
            }
        }
    }
    // Every other property, TypeIndex included, marks the document dirty; skipping IsDirty keeps
    // the handler from reacting to its own change.
    if(e.PropertyName != "IsDirty" && e.PropertyName != "Name" && e.PropertyName != "Path" && e.PropertyName != "FullName" && e.PropertyName != "RelativeFolder" && e.PropertyName != "Folder")
        Document.IsDirty = true;
}
}}
