using Graphics.Controls;
using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using Editors;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {

#if false // repeat of GView.7.2.xaml.cs
        private void MakeSelection(IGraphicObject oGraphicObject)
        {
            if (oGraphicObject != null)
            {
                // Exact match, so Ctrl+Shift takes the plain-click path; Ctrl-clicking a selected
                // object changes nothing.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // Verifico se l'oggetto da selezionare è già stato selezionato
                    if (m_oSelectedObjects.IndexOf(oGraphicObject) < 0)
                    {
                        AddObjectToSelection(oGraphicObject, false);
                        m_oSelectedOnMouseDown = oGraphicObject;
                    }
                }
                else if (Keyboard.Modifiers != ModifierKeys.Alt && m_oSelectedObjects.IndexOf(oGraphicObject) < 0)
                {
                    // Reached only without Alt and for an unselected object; clicking a selected
                    // one keeps the whole selection for dragging.
                    HideMarkers();
                    SetSelectedObject(oGraphicObject);
                    oGraphicObject.SetStrokeMarker(Brushes.Black);
                }

                mouseOffset = Mouse.GetPosition(offsetPanel);
                // Stays -1 when the object is not selected, as after an Alt-click.
                mouseRelativeTo = m_oSelectedObjects.IndexOf(oGraphicObject);
            }
        }
#endif

        private void HideMarkers()
        {
            foreach (var item in topCanvas.Children)
            {
                // Only Controls are unmarked through the IsSelected attached property.
                if (item is Control) 
                {
                    if (Selector.GetIsSelected(item as Control))
                        Selector.SetIsSelected(item as Control, false);
                }
            }

            foreach (var item in m_oGraphicsArray)
            {
                if (item is GGrouping)
                    (item as GGrouping).HideMarkers();
            }
        }
    }
}
