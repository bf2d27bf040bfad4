/*
 * Records undo/redo mementos for a graphics view: edits to an object's or the view's event script,
 * thumb-driven size, location, center-marker, rotation and point changes, and document
 * size/location changes. Each memento names its target by position in m_oGraphicsArray. When the
 * edited object is nested and not in that array, it uses the top-most parent found by the child's
 * name, plus that name. BeginCompoundDo and EndCompoundDo bracket a group of Do calls so they form
 * one undo step. Script and document mementos are not recorded while the history is replaying an
 * undo or redo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using CenterMarkerMementos;
using PointMementos;
using Undo.PointMementos;
using Diagram.Thumbs;
using App.Canvas;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged, IComponentConnector, IStyleConnector
    {
        void MementoViaLogicDlg(object sender)
        {
            // With nothing selected the index is fixed at 1; otherwise IndexOf returns -1 when
            // sender is not in the array, for example when sender is the view itself.
            int index = m_oSelectedObjects.Count == 0 ? 1 : m_oGraphicsArray.IndexOf(sender);
            string lastEvenName;

            // Returning here, before the Clock is touched or a compound is opened, leaves all
            // state unchanged while an undo or redo is being replayed.
            if (m_oUndoRedoHistory.InUndoRedo) return;

            // The Clock is disposed and then set to null, so later null checks see that none is
            // running.
            if (Clock != null) { Clock.Dispose(); Clock = null; }

            // Must be paired with the EndCompoundDo at the end of this method; every path through
            // the switch reaches it.
            BeginCompoundDo();

            lastEvenName = m_sCodeName;
            // m_sCodeName picks which event's script is stored as the prior text. A non-null
            // m_sPreviousText takes precedence over the sender's current code. A name not listed
            // here records nothing, but the compound is still opened and closed.
            switch (lastEvenName)
            {
                case "MouseUp":
                    // Object-level events record only when index >= 0, so a sender missing from
                    // the array, or index -1, produces no memento.
                    if (index >= 0)
                        m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseUp.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "MouseWhile":
                    if (index >= 0)
                        m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseWhile.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "MouseDown":
                    if (index >= 0)
                        m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseDown.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "SelectionChanged":
                    if (index >= 0)
                    {
                        // Only GComboBox and GListBox senders are handled; any other sender
                        // records nothing for this event.
                        if (sender is GComboBox)
                            m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((GComboBox)sender).SelectionChanged.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        else if (sender is GListBox)
                            m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((GListBox)sender).SelectionChanged.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    break;
                case "OnClose":
                    // View-level events cast sender to GView and record without checking the
                    // index, so the stored index may be 1 or -1.
                    m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((GView)sender).m_oViewElement.OnClose.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "MouseDoubleClick":
                    if (index >= 0)
                        m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseDoubleClick.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "OnOpen":
                    m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((GView)sender).m_oViewElement.OnOpen.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "OnWhile":
                    m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((GView)sender).m_oViewElement.OnWhile.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "MouseRightDown":
                    if (index >= 0)
                        m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseRightDown.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
                case "MouseRightUp":
                    if (index >= 0)
                        m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseRightUp.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    break;
            }
            // Cleared after every recording, so the next memento falls back to the sender's code
            // unless the text is set again.
            m_sPreviousText = null;

            EndCompoundDo();
        }



        public void BeginCompoundDo()
        {
            m_oUndoRedoHistory.BeginCompoundDo();

            // Both this method and EndCompoundDo test the selection count when they are called, so
            // the selection should not cross one item between the two calls, or only one side
            // runs.
            if (m_oCommonProperties.SelectedItems.Count > 1)
            {
                m_oCommonProperties.BeginCompoundDo();
            }

            // Temp-memento cleanup stays disabled for the whole compound and is re-enabled in
            // EndCompoundDo.
            m_oUndoRedoHistory.CanCleanTempMemento = false;
        }

        public void EndCompoundDo()
        {
            if (m_oCommonProperties.SelectedItems.Count > 1)
            {
                m_oCommonProperties.EndCompoundDo();
            }

            // Cleanup is re-enabled before the history closes the compound, so the close already
            // sees cleanup allowed.
            m_oUndoRedoHistory.CanCleanTempMemento = true;
            m_oUndoRedoHistory.EndCompoundDo();
        }

        public bool IsCompoundindDo
        {
            get
            {
                // A view without a history reports false instead of throwing.
                if (m_oUndoRedoHistory != null)
                    return m_oUndoRedoHistory.IsCompoundindDo;

                return false;
            }
        }

        /*
         * Sto usando il nome dell'oggetto inserendo nell'undo/redo e quindi il nome deve essere validato via logic... 
         * a volte però subisce delle modifiche a seguito anche di un undo o un redo quindi dobbiamo utilizzare il nome 
         * forzato inserito nei parametri...
         */
        public void CreateThumbUndoRedo(IGraphicObject sender, List<object> originalValues, Thumb action)
        {
            // IndexOf gives -1 when sender is a nested child rather than a top-level entry of the
            // array.
            int index = m_oGraphicsArray.IndexOf(sender);
            // A plain ResizeThumb, or a DragResizeThumb acting on a GGrouping, records size and
            // location from originalValues[0] as GSize and [1] as GLocation.
            if (action is ResizeThumb || (action is DragResizeThumb && (action as DragResizeThumb).GetGraphicObject() is GGrouping))
            {

                IGraphicObject newSender = null;

                // For a nested object the index becomes the top-most parent's, and the child's
                // name is passed so the memento can find the child inside it.
                if (!m_oGraphicsArray.Contains(sender))
                {
                    newSender = sender;
                    index = m_oGraphicsArray.IndexOf(FindTopMostParentByChildName(newSender.Name.Text));
                }


                if (newSender != null)
                {
                    m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(index, newSender.Name.Text, originalValues[0] as GSize, originalValues[1] as GLocation));
                }
                else
                {
                    m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(index, originalValues[0] as GSize, originalValues[1] as GLocation));
                }

            }
            else if (action is CenterThumb)
            {
                // Expects [0] GCenterMarker and [1], [2] boxed doubles; the double casts throw if
                // other types are boxed.
                m_oUndoRedoHistory.Do(new CenterMarkerMemento(index, originalValues[0] as GCenterMarker, (double)originalValues[1], (double)originalValues[2]));
            }
            else if (action is RotateThumb)
            {
                m_oUndoRedoHistory.Do(new RotateActions.RotateMemento(index, (Convert.ToDouble(originalValues[0].ToString()))));
            }
            else if (action is DragResizeThumb)
            {
                // The same nested-object lookup as the resize branch is repeated for other
                // drag-resize actions.
                IGraphicObject newSender = null;

                if (!m_oGraphicsArray.Contains(sender))
                {
                    newSender = sender;
                    index = m_oGraphicsArray.IndexOf(FindTopMostParentByChildName(newSender.Name.Text));
                }


                if (newSender != null)
                {
                    // A boxed int matches int?, so [0] is a point index, followed by [1]
                    // GPosition, [2] GLocation and [3] TranslateTransform.
                    if (originalValues[0] is int?)
                    {
                        m_oUndoRedoHistory.Do(new PointMemento(index, newSender.Name.Text, (int)originalValues[0], originalValues[1] as GPosition, originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                    }
                    else if (originalValues[0] is GSize)
                    {
                        m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(index, newSender.Name.Text, originalValues[0] as GSize, originalValues[1] as GLocation));
                    }
                    else
                    {
                        // In the add-point layout the first two slots are swapped: [0] is the
                        // Point and [1] the int index, then GLocation and TranslateTransform.
                        m_oUndoRedoHistory.Do(new AddPointMemento(index, newSender.Name.Text, (int)originalValues[1], (Point)originalValues[0], originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                    }
                }
                else
                {
                    if (originalValues[0] is int?)
                    {
                        m_oUndoRedoHistory.Do(new PointMemento(index, (int)originalValues[0], originalValues[1] as GPosition, originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                    }
                    else if (originalValues[0] is GSize)
                    {
                        m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(index, originalValues[0] as GSize, originalValues[1] as GLocation));
                    }
                    else
                    {
                        // The same three layouts are used without a name when sender is itself in
                        // the array. Thumb types not tested above record nothing.
                        m_oUndoRedoHistory.Do(new AddPointMemento(index, (int)originalValues[1], (Point)originalValues[0], originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                    }
                }


            }
        }

        void PushDocSizeLocationMemento(GraphicsMemento memento)
        {
            // Document size/location changes made by a replayed undo or redo are not pushed again.
            if (!m_oUndoRedoHistory.InUndoRedo)
            {
                m_oUndoRedoHistory.Do(memento);
            }
        }
    }
}
