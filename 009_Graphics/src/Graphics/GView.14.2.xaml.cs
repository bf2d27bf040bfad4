#pragma warning disable CS8601, CS8600, CS8625
using Editors;
using Graphics.Objects;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable
    {
        #region SelectedObjects

        /// <summary>
        /// Adds one object to the current selection. Pass moreObjToSelect as true for every object
        /// except the last in a batch, so the panes are notified and the markers recoloured only
        /// once.
        /// </summary>
        public void AddObjectToSelection(IGraphicObject oGraphicObject, bool moreObjToSelect)
        {
            if (null == m_oSelectedObjects)
            {
                return;
            }

            // A duplicate add is ignored, so each object sits in the list only once.
            if (m_oSelectedObjects.Contains(oGraphicObject))
            {
                return;
            }

            if (oGraphicObject.Component.Tag == null)
            {
                Selector.SetIsSelected(oGraphicObject.Component, true);
            }

            m_oSelectedObjects.Add(oGraphicObject);

            if (!moreObjToSelect)
            {
                if (m_oSelectedObjects.Count == 1)
                {
                    // With a single selection the property pane shows that object; with several it
                    // shows the shared properties.
                    propertiesChangedHandler?.Invoke(m_oSelectedObjects[0], null);
                }
                else if (propertiesChangedHandler != null && m_oSelectedObjects.Count > 1)
                {
                    UpdateGViewSelectedItems();
                }

                // While the script pane's selection is updated from here, its own
                // selection-changed events are muted so they do not come back into
                // SetSelectedObject, which returns early while CanFireSelectionChanged is false.
                this.ScriptView.CanFireSelectionChanged = false;
                if (ScriptView.CanChangeSelectedLogics)
                {
                    //on selected graphic changed
                    if (m_oSelectedObjects.Count == 1)
                    {
                        GView_OnSelectedGraphicObject(m_oSelectedObjects[0], true);
                    }
                    else
                    {
                        // With several objects selected, the view itself is reported to the script
                        // pane as the current object.
                        GView_OnSelectedGraphicObject(this, true);
                    }
                }
                this.ScriptView.CanFireSelectionChanged = true;
            }

            Selector.SetIsSelected(oGraphicObject.Component, true);

            // Every marker is cleared first; the code below then colours only the objects it means
            // to highlight.
            for (int i = 0; i < m_oSelectedObjects.Count; i++)
            {
                m_oSelectedObjects[i].SetStrokeMarker(Brushes.Transparent);
            }

            if (m_oSelectedObjects.Count > 1 && !moreObjToSelect)
            {
                // In a multi-selection, only the newest object keeps the blue marker; whichever
                // object was blue before is set back to black.
                var selectedBlueObject = m_oSelectedObjects.FirstOrDefault(o => o.GetStrokeMarker() == Brushes.Blue);
                selectedBlueObject?.SetStrokeMarker(Brushes.Black);

                m_oSelectedObjects[m_oSelectedObjects.Count - 1].SetStrokeMarker(Brushes.Blue);
                return;
            }

            // An object that is not in m_oGraphicsArray turns the first selected object's marker
            // green; when it is the only selection, the black marker set below replaces that
            // green.
            if (!m_oGraphicsArray.Contains(oGraphicObject) && m_oSelectedObjects.Count > 0)
            {
                m_oSelectedObjects[0].SetStrokeMarker(Brushes.Green);
            }

            if (m_oSelectedObjects.Count == 1)
            {
                m_oSelectedObjects[0].SetStrokeMarker(Brushes.Black);
            }
        }

        /// <summary>
        /// Replaces the whole selection with one object, or clears it when null is passed. The call
        /// is ignored while the combo drop-down is open, unless the selection comes from that
        /// combo, and also while script-pane events are muted.
        /// </summary>
        public void SetSelectedObject(IGraphicObject oGraphicObject)
        {
            try
            {
                if (!isSelectionComboView && oComboView.IsDropDownOpen && ScriptView.CanChangeSelectedLogics)
                    return;

                if (!ScriptView.CanFireSelectionChanged)
                    return;

                m_oSelectedObjects.Clear();
                m_oCommonProperties.Clear();
                HideMarkers();

                if (oGraphicObject != null)
                {
                    AbstractGObject gObject = oGraphicObject as AbstractGObject;
                    if (gObject != null)
                    {
                        gObject.RegisterRenameScriptViewGraphicObjectItem(obj_RenameScriptViewGraphicObjectItem);
                    }

                    m_oSelectedObjects.Add(oGraphicObject);
                    if (m_oSelectedObjects.Count > 1)
                    {
                        m_oCommonProperties.SelectedItems.Add(oGraphicObject);
                    }

                    m_oCommonProperties.RegisterBeginPropertiesChanged(GViewSelectedItems_BeginPropertiesChangedEvent);
                    m_oCommonProperties.RegisterEndPropertiesChanged(GViewSelectedItems_EndPropertiesChangedEvent);

                    FrameworkElement frameworkElement = oGraphicObject.Component;

                    if (frameworkElement != null && Selector.GetIsSelected(frameworkElement) == false)
                    {
                        Selector.SetIsSelected(frameworkElement, true);
                    }
                    else if (oGraphicObject.GetDecorator() != null)
                    {
                        oGraphicObject.GetDecorator().ShowAdorner();
                    }

                    propertiesChangedHandler?.Invoke(oGraphicObject, null);

                    // Hides leftover marker rectangles on the top canvas. Canvas children that
                    // belong to document items are skipped, and so are the selection and bounding
                    // rectangles.
                    foreach (UIElement oldMarker in topCanvas.Children)
                    {
                        if (GraphicObjectFromFrameworkElement((FrameworkElement)oldMarker) != null)
                        {
                            //marker as graphicObject
                            continue;
                        }

                        if (oldMarker is Rectangle MarkerRectangle
                            && MarkerRectangle.Name != "SelectionRectangle"
                            && MarkerRectangle.Name != "RectangleBounding")
                        {
                            oldMarker.Visibility = Visibility.Hidden;
                        }
                    }

                    // gObject is null when the object is not an AbstractGObject; security is then
                    // not started for it.
                    gObject?.StartSecurity();
                }

                if (m_oSelectedObjects.Count == 0)
                {
                    if (ScriptView.CanChangeSelectedLogics)
                    {
                        this.ScriptView.CanFireSelectionChanged = false;
                        GView_OnSelectedGraphicObject(this, true);
                        this.ScriptView.CanFireSelectionChanged = true;
                    }
                }
                else if (m_oSelectedObjects.Count == 1)
                {
                    if (ScriptView.CanChangeSelectedLogics)
                    {
                        this.ScriptView.CanFireSelectionChanged = false;
                        //on selected graphic changed
                        GView_OnSelectedGraphicObject(m_oSelectedObjects[0], ChangeFocusToCombobox);
                        this.ScriptView.CanFireSelectionChanged = true;
                    }
                }
            }
            catch { }
        }

        void obj_RenameScriptViewGraphicObjectItem(object? sender, EventArgs e)
        {
            SelectedGraphicItemRename(((AbstractGObject)sender).Name.Text);

            if (sender is GNetControl)
            {
                ((GNetControl)sender).RefreshHasChanged();
            }
            return;
        }

#if false // repeat of GView.9.cs
        /// <summary>
        /// Gives the document item whose Component is this element, or null if no item uses it.
        /// </summary>
        IGraphicObject GraphicObjectFromFrameworkElement(FrameworkElement frameworkElement)
        {
            using var enumerator = _document.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {                    
                if (frameworkElement == enumerator.Current.Component)
                {
                    return enumerator.Current;
                }
            }
            return null;
        }
#endif

        #endregion SelectedObjects
    }
}
