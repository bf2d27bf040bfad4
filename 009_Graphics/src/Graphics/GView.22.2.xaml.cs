/*
 * Records undo history entries for edits made in a graphics view: script text changes on view and
 * object event handlers, and thumb drags that resize, move a center marker, rotate, or move or
 * insert points. Each entry is keyed by an index into m_oGraphicsArray, the top-level object list.
 * An object nested in a group is addressed by its top-most parent's index plus its own name.
 * BeginCompoundDo and EndCompoundDo bracket pushes into one history step, and also open a compound
 * on the common properties when more than one item is selected. Pushes from the script dialog and
 * document size changes are skipped while an undo or redo is replaying.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.Thumbs;
using Graphics.Objects.Properties;
using System.Printing;
using System.Xml.Serialization;
using Editors;
using Memento;
using Graphics.Mementos;
using App.Undo.ScriptEvents;
using CenterMarkerUndo;
using Designer.Resizing;
using PointEditing;
using PointInsertMementos;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Graphic Objects

        /// <summary>
        /// Pushes one EventCodeMemento holding the handler code from before the edit, plus the
        /// caret and selection taken from ScriptView. m_sCodeName chooses which handler's code is
        /// read. The saved text is m_sPreviousText when it is set, otherwise the handler's current
        /// code.
        /// </summary>
        private void MementoViaLogicDlg (object sender)
		{
            // Returning here stops the replay of a memento from recording a new one.
            if (m_oUndoRedoHistory.InUndoRedo)
                return;

            // Any running Clock is disposed and cleared before anything is recorded.
            if (Clock != null)
            {
                Clock.Dispose();
                Clock = null;
            }

            // With nothing selected the index is 1. Otherwise it is the sender's position in the
            // top-level array, which is -1 when sender is not in it.
            int Index;
            if (m_oSelectedObjects.Count == 0)
                Index = 1;
            else
                Index = m_oGraphicsArray.IndexOf(sender);

            // The compound is opened even if no memento ends up pushed, and it is closed after the
            // switch in every case, so Begin and End stay paired.
            BeginCompoundDo();

            switch (m_sCodeName)
            {
                // The view events cast sender to GView and have no index check, unlike the object
                // events below.
                case "OnOpen":
                    m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                      m_sCodeName,
                                                      m_sPreviousText ?? ((GView)sender).m_oViewElement.OnOpen.Code,
                                                      ScriptView.CaretPos,
                                                      ScriptView.SelectionStart,
                                                      ScriptView.SelectionLength));
                    break;
                case "OnClose":
                    m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                      m_sCodeName,
                                                      m_sPreviousText ?? ((GView)sender).m_oViewElement.OnClose.Code,
                                                      ScriptView.CaretPos,
                                                      ScriptView.SelectionStart,
                                                      ScriptView.SelectionLength));
                    break;
                case "OnWhile":
                    m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                      m_sCodeName,
                                                      m_sPreviousText ?? ((GView)sender).m_oViewElement.OnWhile.Code,
                                                      ScriptView.CaretPos,
                                                      ScriptView.SelectionStart,
                                                      ScriptView.SelectionLength));
                    break;
                case "MouseDown":
                    // An index of -1 means sender is not a top-level object, so nothing is
                    // recorded for it.
                    if (Index >= 0)
                        m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                          m_sCodeName,
                                                          m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseDown.Code,
                                                          ScriptView.CaretPos,
                                                          ScriptView.SelectionStart,
                                                          ScriptView.SelectionLength));
                    break;
                case "MouseUp":
                    if (Index >= 0)
                        m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                          m_sCodeName,
                                                          m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseUp.Code,
                                                          ScriptView.CaretPos,
                                                          ScriptView.SelectionStart,
                                                          ScriptView.SelectionLength));
                    break;
                case "MouseWhile":
                    if (Index >= 0)
                        m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                          m_sCodeName,
                                                          m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseWhile.Code,
                                                          ScriptView.CaretPos,
                                                          ScriptView.SelectionStart,
                                                          ScriptView.SelectionLength));
                    break;
                case "MouseRightUp":
                    if (Index >= 0)
                        m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                          m_sCodeName,
                                                          m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseRightUp.Code,
                                                          ScriptView.CaretPos,
                                                          ScriptView.SelectionStart,
                                                          ScriptView.SelectionLength));
                    break;
                case "MouseRightDown":
                    if (Index >= 0)
                        m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                          m_sCodeName,
                                                          m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseRightDown.Code,
                                                          ScriptView.CaretPos,
                                                          ScriptView.SelectionStart,
                                                          ScriptView.SelectionLength));
                    break;
                case "MouseDoubleClick":
                    if (Index >= 0)
                        m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                          m_sCodeName,
                                                          m_sPreviousText ?? ((AbstractGObjectWithAction)sender).MouseDoubleClick.Code,
                                                          ScriptView.CaretPos,
                                                          ScriptView.SelectionStart,
                                                          ScriptView.SelectionLength));
                    break;
                case "SelectionChanged":
                    if (Index >= 0)
                    {
                        // Only GComboBox and GListBox senders are handled here; any other sender
                        // records nothing for this event.
                        if (sender is GComboBox)
                        {
                            m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                            m_sCodeName,
                                                            m_sPreviousText ?? ((GComboBox)sender).SelectionChanged.Code,
                                                            ScriptView.CaretPos,
                                                            ScriptView.SelectionStart,
                                                            ScriptView.SelectionLength));
                        }
                        else if (sender is GListBox)
                        {
                            m_oUndoRedoHistory.Do(new EventCodeMemento(Index,
                                                            m_sCodeName,
                                                            m_sPreviousText ?? ((GListBox)sender).SelectionChanged.Code,
                                                            ScriptView.CaretPos,
                                                            ScriptView.SelectionStart,
                                                            ScriptView.SelectionLength));
                        }
                    }
                    break;
            }
            // Clearing the saved text makes it apply to this one push only, so the next edit falls
            // back to reading the handler's current code.
            m_sPreviousText = null;
            EndCompoundDo();
        }

        /// <summary>
        /// Opens a compound step on the history, and on the common properties as well when more
        /// than one item is selected. CanCleanTempMemento is held false until EndCompoundDo.
        /// </summary>
        public void BeginCompoundDo()
		{
            m_oUndoRedoHistory.BeginCompoundDo();
            if (m_oCommonProperties.SelectedItems.Count > 1)
                m_oCommonProperties.BeginCompoundDo();
            m_oUndoRedoHistory.CanCleanTempMemento = false;
        }

        /// <summary>
        /// Closes in the reverse order of BeginCompoundDo. The selected-item count is read again
        /// here, so it must match the count seen at Begin for the common-properties compound to be
        /// closed.
        /// </summary>
        public void EndCompoundDo()
		{
            if (m_oCommonProperties.SelectedItems.Count > 1)
                m_oCommonProperties.EndCompoundDo();
            m_oUndoRedoHistory.CanCleanTempMemento = true;
            m_oUndoRedoHistory.EndCompoundDo();
        }

        public bool IsCompoundindDo
        {
            get
            {
                // Before the history exists no compound can be open, so false is returned instead
                // of dereferencing null.
                if (m_oUndoRedoHistory is null) return false;
                return m_oUndoRedoHistory.IsCompoundindDo;
            }
        }

        /// <summary>
        /// Chooses a memento type from the thumb that was dragged and reads the pre-drag values
        /// from originalValues by position, so each slot's type must match what that thumb stored.
        /// A center thumb expects a GCenterMarker and two doubles in slots 0 to 2; the doubles are
        /// unboxed with .Value, so a null throws. A rotate thumb's slot 0 is turned into a double
        /// through its string form, e.g. 30 becomes 30.0. If the thumb matches no branch, nothing
        /// is recorded.
        /// </summary>
        public void CreateThumbUndoRedo(IGraphicObject sender, List<object> originalValues, Thumb action)
		{
            // This is -1 when sender is nested inside a group rather than held in the top-level
            // array.
            int RootIndex = m_oGraphicsArray.IndexOf(sender);
            // Resize thumbs, and point thumbs on a group, both record size and location:
            // originalValues[0] is a GSize and [1] a GLocation. This test comes first, so a point
            // thumb on a GGrouping never reaches the point branch below.
            if (action is ResizeUndoThumb || (action is PointThumb && ((PointThumb)action).GetGraphicObject() is GGrouping))
            {
                IGraphicObject obj = null;
                // For a nested object the index of its top-most parent is used instead. The
                // child's name goes into the memento so undo can find it inside that group.
                if (!m_oGraphicsArray.Contains(sender))
                {
                    obj = sender;
                    RootIndex = m_oGraphicsArray.IndexOf(FindTopMostParentByChildName(obj.Name.Text));
                }
                if (obj != null)
                    m_oUndoRedoHistory.Do(new SizeLocationUnderGroupMemento(RootIndex, obj.Name.Text, originalValues[0] as GSize, originalValues[1] as GLocation));
                else
                    m_oUndoRedoHistory.Do(new SizeLocationUnderGroupMemento(RootIndex, originalValues[0] as GSize, originalValues[1] as GLocation));
            }
            else if (action is CenterThumb)
                m_oUndoRedoHistory.Do(new CenterMarkerMemento(RootIndex, originalValues[0] as GCenterMarker, ((double?)originalValues[1]).Value, ((double?)originalValues[2]).Value));
            else if (action is RotateThumb)
                m_oUndoRedoHistory.Do(new AngleUnderGroupMemento(RootIndex, Convert.ToDouble(originalValues[0].ToString())));
            else if (action is PointThumb)
            {
                // Same lookup as above: a nested sender is recorded under its top-most parent's
                // index with its own name.
                IGraphicObject obj = null;
                if (!m_oGraphicsArray.Contains(sender))
                {
                    obj = sender;
                    RootIndex = m_oGraphicsArray.IndexOf(FindTopMostParentByChildName(obj.Name.Text));
                }

                if (obj != null)
                {
                    // A boxed int in slot 0 is a point index, and slots 1 to 3 hold the old
                    // GPosition, GLocation and TranslateTransform. A GSize means a size and
                    // location change. Anything else is taken as a point insert, with the inserted
                    // Point in slot 0 and its index in slot 1.
                    if (originalValues[0] is int?)
                        m_oUndoRedoHistory.Do(new PointUndo.PointMemento(RootIndex, obj.Name.Text, ((int?)originalValues[0]).Value, originalValues[1] as GPosition, originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                    else if (originalValues[0] is GSize)
                        m_oUndoRedoHistory.Do(new SizeLocationUnderGroupMemento(RootIndex, obj.Name.Text, originalValues[0] as GSize, originalValues[1] as GLocation));
                    else
                        m_oUndoRedoHistory.Do(new PointInsertMemento(RootIndex, obj.Name.Text, ((int?)originalValues[1]).Value, ((Point?)originalValues[0]).Value, originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                }
                else
                {
                    // These are the same three cases as above, without a child name, because
                    // sender is itself top-level.
                    if (originalValues[0] is int?)
                        m_oUndoRedoHistory.Do(new PointUndo.PointMemento(RootIndex, ((int?)originalValues[0]).Value, originalValues[1] as GPosition, originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                    else if (originalValues[0] is GSize)
                        m_oUndoRedoHistory.Do(new SizeLocationUnderGroupMemento(RootIndex, originalValues[0] as GSize, originalValues[1] as GLocation));
                    else
                        m_oUndoRedoHistory.Do(new PointInsertMemento(RootIndex, ((int?)originalValues[1]).Value, ((Point?)originalValues[0]).Value, originalValues[2] as GLocation, originalValues[3] as TranslateTransform));
                }
            }
        }

        /// <summary>
        /// Recording only outside undo or redo keeps size and location changes caused by replay
        /// from adding new history entries.
        /// </summary>
        private void PushDocSizeLocationMemento(GraphicsMemento memento)
		{
            if (!m_oUndoRedoHistory.InUndoRedo)
				m_oUndoRedoHistory.Do(memento);
        }
        #endregion
    }
}
