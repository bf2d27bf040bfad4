/*
 * Manages which graphic objects in the view are selected. Objects can be added to a
 * multi-selection, the selection can be replaced by one object, and renames of a selected object
 * are passed on. The selection lives in m_oSelectedObjects, and each selected component also gets
 * Selector's IsSelected attached flag. Stroke markers colour the selection: blue for the last
 * object of a multi-selection, black for a lone object, and green for the first one when the added
 * object is not in m_oGraphicsArray. Calls to GView_OnSelectedGraphicObject are wrapped by
 * clearing ScriptView.CanFireSelectionChanged, and SetSelectedObject returns early while that flag
 * is false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per GView.xaml
    /// </summary>
    public partial class GView : Grid, Editors.IView, Editors.ISelectable, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        public void AddObjectToSelection(Objects.IGraphicObject oGraphicObject, bool moreObjToSelect)
        {
            // Adding an object that is already selected does nothing.
            if (m_oSelectedObjects != null && m_oSelectedObjects.Contains(oGraphicObject)) return;

            if (oGraphicObject.Component.Tag == null)
            {
                Selector.SetIsSelected(oGraphicObject.Component, true);
            }
            m_oSelectedObjects.Add(oGraphicObject);

            // When moreObjToSelect is true, more objects follow in the same batch, so notification
            // happens only on a call that passes false; a batch must end with false or the
            // handlers are never told.
            if (!moreObjToSelect)
            {
                // With one object the handler receives it directly; with several,
                // UpdateGViewSelectedItems is called instead, and only when a handler is set.
                if (m_oSelectedObjects.Count == 1)
                {
                    if (selectionHandler != null)
                    {
                        selectionHandler(m_oSelectedObjects[0], null);
                    }
                }
                else if (selectionHandler != null && m_oSelectedObjects.Count > 1)
                {
                    UpdateGViewSelectedItems();
                }

                // The flag is cleared so that a SetSelectedObject call reached during the
                // notification returns instead of clearing the selection just built.
                ScriptView.CanFireSelectionChanged = false;
                if (ScriptView.CanChangeSelectedLogics)
                {
                    if (m_oSelectedObjects.Count == 1)
                    {
                        GView_OnSelectedGraphicObject(m_oSelectedObjects[0], true);
                    }
                    else
                    {
                        // With several objects, the view itself is passed as the selected item.
                        GView_OnSelectedGraphicObject(this, true);
                    }
                }
                ScriptView.CanFireSelectionChanged = true;
            }

            Selector.SetIsSelected(oGraphicObject.Component, true);
            // Every marker is reset before the colouring rules below pick new colours.
            for (int i = 0; i < m_oSelectedObjects.Count; i++)
            {
                m_oSelectedObjects[i].SetStrokeMarker(Brushes.Transparent);
            }

            // For a finished multi-selection, for example three objects with the last call passing
            // false, the third object gets the blue marker and the method returns, skipping the
            // single-object rules.
            if (!moreObjToSelect && m_oSelectedObjects.Count > 1)
            {
                var GetColorsToCheck = m_oSelectedObjects.FirstOrDefault(o => o.GetStrokeMarker() == Brushes.Blue);
                if (GetColorsToCheck != null)
                {
                    GetColorsToCheck.SetStrokeMarker(Brushes.Black);
                }
                m_oSelectedObjects[m_oSelectedObjects.Count - 1].SetStrokeMarker(Brushes.Blue);
                return;
            }

            // A green marker on the first object means the added object is not in
            // m_oGraphicsArray; for a lone object, the check below then overrides it with black.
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
        /// Replaces the selection with the given object, or clears it when null; any exception is
        /// swallowed and the method simply returns.
        /// </summary>
        public void SetSelectedObject(Objects.IGraphicObject oGraphicObject)
        {
            try
            {
                if (!isSelectionComboView)
                { // se aperto e poi richiamo
                    // While the combo view's dropdown is open and logics may change, a selection
                    // that does not come from the combo view is ignored.
                    if (oComboView.IsDropDownOpen && ScriptView.CanChangeSelectedLogics)
                    {
                        return;
                    }
                }

                if (!ScriptView.CanFireSelectionChanged)
                    return;

                m_oSelectedObjects.Clear();
                m_oCommonProperties.Clear();
                HideMarkers();

                if (oGraphicObject != null)
                {
                    AbstractGObject oGO = oGraphicObject as AbstractGObject;
                    if (oGO != null)
                    {
                        // Lets renames of the object reach obj_RenameScriptViewGraphicObjectItem.
                        oGO.RegisterRenameScriptViewGraphicObjectItem(obj_RenameScriptViewGraphicObjectItem);
                    }

                    m_oSelectedObjects.Add(oGraphicObject);
                    if (m_oSelectedObjects.Count > 1)
                    {
                        m_oCommonProperties.SelectedItems.Add(oGraphicObject);
                    }

                    m_oCommonProperties.RegisterBeginPropertiesChanged(new Objects.GViewSelectedItems.BeginPropertiesChangedHandler(GViewSelectedItems_BeginPropertiesChangedEvent));
                    m_oCommonProperties.RegisterEndPropertiesChanged(new Objects.GViewSelectedItems.EndPropertiesChangedHandler(GViewSelectedItems_EndPropertiesChangedEvent));

                    FrameworkElement frameworkElement = oGraphicObject.Component;
                    // A component not yet flagged is flagged as selected; otherwise, when it is
                    // null or already selected, the decorator's adorner is shown directly.
                    if (frameworkElement != null && Selector.GetIsSelected(frameworkElement) == false)
                    {
                        Selector.SetIsSelected(frameworkElement, true);
                    }
                    else if (oGraphicObject.GetDecorator() != null)
                    {
                        oGraphicObject.GetDecorator().ShowAdorner();
                    }

                    if (selectionHandler != null)
                    {
                        selectionHandler(oGraphicObject, null);
                    }

                    // Elements that map to a graphic object, non-rectangles and SelectionRectangle
                    // are kept; any other rectangle except RectangleBounding is hidden.
                    foreach (UIElement element in topCanvas.Children)
                    {
                        if (GraphicObjectFromFrameworkElement((FrameworkElement)element) != null)
                            continue;

                        Rectangle rectangle = element as Rectangle;
                        if (rectangle == null)
                            continue;

                        if (rectangle.Name == "SelectionRectangle")
                            continue;

                        if (rectangle.Name != "RectangleBounding")
                        {
                            element.Visibility = Visibility.Hidden;
                        }
                    }

                    if (oGO != null) oGO.StartSecurity();
                }

                // With an empty selection (null argument), the view itself is passed on; with one
                // object, that object is passed along with ChangeFocusToCombobox.
                if (m_oSelectedObjects.Count == 0)
                { // deseleziono tutti
                    if (ScriptView.CanChangeSelectedLogics)
                    {
                        ScriptView.CanFireSelectionChanged = false;
                        GView_OnSelectedGraphicObject(this, true);
                        ScriptView.CanFireSelectionChanged = true;
                    }
                }
                else if (m_oSelectedObjects.Count == 1 && ScriptView.CanChangeSelectedLogics)
                {
                    ScriptView.CanFireSelectionChanged = false;
                    GView_OnSelectedGraphicObject(m_oSelectedObjects[0], ChangeFocusToCombobox);
                    ScriptView.CanFireSelectionChanged = true;
                }
            }
            catch
            {
                return;
            }
        }

        private void obj_RenameScriptViewGraphicObjectItem(object sender, EventArgs e)
        {
            // The sender must be an AbstractGObject, and its Name text is used for the rename; a
            // GNetControl sender also gets RefreshHasChanged.
            SelectedGraphicItemRename(((AbstractGObject)sender).Name.Text);
            if (sender is GNetControl)
            {
                ((GNetControl)sender).RefreshHasChanged();
            }
        }
    }
}
