/*
 * Turns menu command strings into editing actions on this graphics view. Insert commands end any
 * creation tool still pending and make a new one current in m_oGOCreateTool, then show its cursor
 * over both topCanvas and offsetPanel. Commands that act on several objects at once need at least
 * two selected objects and measure against the last one in m_oSelectedObjects. Those commands then
 * refresh the selection display. The save commands prepare view data, write the document, notify
 * savedHandler and clear the undo history. Commands that match no case fall through to a second
 * lookup and, failing that, to CleanTool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Graphics.Dialogs;
using Graphics.Guid.Editor;
using System.IO;
using Editors;
using Graphics.Enums;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using Graphics.State;
using Graphics.Objects;
using Graphics.Licensing;
using Kernel;
using Kernel.Helpers;
using Graphics.Objects.Properties;
using Kernel.Patterns.MVVM;
using Editors.Flavor;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Runs one editor command named by cmd. Each case either changes the creation tool,
        /// changes the selected objects, steps the undo history or saves. Save and SaveAll call
        /// this method again with another command string, so a nested call runs through the same
        /// dispatch as a call from a menu.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            // C# compares the strings in a switch by exact, case-sensitive match.
            // "graphicsinsertlabel" therefore reaches the default branch, not the label case.
            switch (cmd)
            {
                // The user object tool is stored before its dialog opens. If the dialog is not
                // confirmed, SelectControl_Finalize is called and the cursors are not changed.
                case "GraphicsInsertUserObject":
                    {
                        // Ending the old tool first means that two creation tools are never active
                        // together when the new one is assigned below.
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false); //! bool false means no commit transaction!
                        m_oGOCreateTool = GView.GraphicsObjects.UserObject;
                        // The browser is modal, so nothing below runs until the user closes it.
                        UserObjectsBrowser dialog = new UserObjectsBrowser(false);
                        // Gives the dialog the main window as owner and centres it there, so it
                        // opens over the application window.
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.ShowDialog();

                        // DialogResult is a nullable bool, so only an explicit true counts as
                        // confirmation. Both false and null (closed without a result) take the
                        // else branch.
                        if (dialog.DialogResult == true)
                        {
                            // Copies the user's choices from the dialog onto the tool: include
                            // background, children and parent name. The tool applies them when the
                            // object is placed.
                            m_oGOCreateTool.UserObjectIncludeBackground = dialog.includeBackground;
                            m_oGOCreateTool.UserObjectChildren = dialog.children;
                            m_oGOCreateTool.UserObjectParentName = dialog.parentName;
                            // Rebuilds the dialog's tag dictionary as a list of ObjectTagItem
                            // pairs for the tool.
                            List<ObjectTagItem> tags = new();
                            // Each key comes from the dictionary itself, so TryGetValue finds it
                            // and every entry yields one tag, in key enumeration order. For
                            // example, objTags {"Speed":"S1","Level":"L2"} gives two ObjectTagItem
                            // entries, ("Speed","S1") and ("Level","L2").
                            foreach (var property in dialog.objTags.Keys)
                            {
                                // The empty string is only an initial value. The out argument of
                                // TryGetValue replaces it before use.
                                var value = "";
                                if (dialog.objTags.TryGetValue(property, out value))
                                {
                                    tags.Add(new ObjectTagItem(property, value));
                                }
                            }
                            m_oGOCreateTool.UserObjectTags = tags;

                            // The cursor is set on both surfaces so that the tool's cursor shows
                            // whichever of them the pointer is over.
                            topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                            offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        }
                        else
                            SelectControl_Finalize();

                        break;
                    }

                // Every simple insert case follows one pattern: end the pending tool without
                // commit, take a tool from GraphicsObjects, then show that tool's cursor. A new
                // insert command that copies this pattern also needs its string added to the
                // dispatch.
                case "GraphicsInsertLabel":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        // The tool becomes current before any click on the canvas. The object is
                        // placed later, by the mouse handling that reads m_oGOCreateTool.
                        m_oGOCreateTool = GraphicsObjects.Label;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertSlider":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Slider;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertCheckBox":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.CheckBox;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertRadioButton":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.RadioButton;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertDateTimePicker":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.DateTimePicker;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertButton":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Button;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertGroupbox":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.GroupBox;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertListBox":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        // GraphicsObjects is named here through GView, which refers to the same
                        // type as the unqualified GraphicsObjects used in the other cases of this
                        // class.
                        m_oGOCreateTool = GView.GraphicsObjects.ListBox;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertMatrixGrid":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GView.GraphicsObjects.MatrixGrid;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertGroupScreen":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GView.GraphicsObjects.GroupScreen;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertSmartMessage":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GView.GraphicsObjects.SmartMessage;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertMenu":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GView.GraphicsObjects.Menu;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertDataGrid":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GView.GraphicsObjects.DataGrid;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertBitmap":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GView.GraphicsObjects.Bitmap;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                // Grouping and ungrouping leave the creation tool as it is. Any selection check
                // happens in Grouping and Ungrouping, not here.
                case "GraphicsInsertObjGrouping":
                    {
                        Grouping();
                        break;
                    }
                case "GraphicsInsertObjUngrouping":
                    {
                        Ungrouping();
                        break;
                    }
                case "GraphicsInsertScatterGraph":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.ScatterGraph;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                // The .NET control tool also becomes current before its picker dialog opens. Here
                // success is judged by whether a type was chosen, not by DialogResult.
                case "GraphicsInsertNetControl":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.NetControl;
                        // SelectControl receives this view. After ShowDialog returns, its
                        // SelectedType and SelectedIsBrowseable properties hold the choice.
                        SelectControl dialog = new SelectControl(this);
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                        dialog.ShowDialog();

                        // A null SelectedType means no control type was picked. The tool's cursor
                        // is then not shown, and SelectControl_Finalize runs instead.
                        if (dialog.SelectedType != null)
                        {
                            // The chosen type and its browseable flag are copied onto the tool,
                            // which uses them when it creates the control.
                            this.m_oGOCreateTool.NetControl = dialog.SelectedType;
                            this.m_oGOCreateTool.NetControlBrowseable = dialog.SelectedIsBrowseable;

                            topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                            offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        }
                        else
                            SelectControl_Finalize();

                        break;
                    }
                case "GraphicsInsertPolyLine":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.PolyLine;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertPolygon":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Polygon;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertSymbol":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Symbol;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertRectangle":
                    {

                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        // Shapes such as rectangle, ellipse, line, polyline and polygon use the
                        // same tool handover as the controls above. Only the GraphicsObjects
                        // member differs.
                        m_oGOCreateTool = GraphicsObjects.Rectangle;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;


                    }
                case "GraphicsInsertEllipse":
                    {

                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Ellipse;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;

                    }
                case "GraphicsInsertAlarm":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Alarm;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertTab":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);
                        m_oGOCreateTool = GraphicsObjects.Tab;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertVideoPlayer":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.VideoPlayer;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertBrowser":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Browser;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertLine":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Line;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertTextBox":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.TextBox;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertEditBox":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.EditBox;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertDashboard":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Dashboard;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertMultiTagViewer":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        // The menu string says MultiTag but the tool member is spelled
                        // MultitagViewer. Keep both spellings as they are when renaming either
                        // one.
                        m_oGOCreateTool = GraphicsObjects.MultitagViewer;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertPieGraph":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.PieGraph;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertBarGraph":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.BarGraph;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                case "GraphicsInsertTrend":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.Trend;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                // A separate command string picks the TrendScottPlot tool. The plain
                // "GraphicsInsertTrend" command still picks the Trend tool.
                case "GraphicsInsertTrendScottPlot":
                    {
                        if (m_oGOCreateTool != null)
                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                        m_oGOCreateTool = GraphicsObjects.TrendScottPlot;
                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                        offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        break;
                    }
                // Delete does nothing when the selection is empty. With one or more selected
                // objects, DeleteSelectedObjects removes the whole current selection.
                case "GraphicsDelete":
                    {
                        if (m_oSelectedObjects.Count <= 0)
                            break;
                        DeleteSelectedObjects();
                        break;
                    }
                // The four z-order commands pass the whole selection list rather than a primary
                // object, so one selected object is enough for them.
                case "MoveBackmost":
                    {
                        if (m_oSelectedObjects.Count <= 0)
                            break;
                        MoveBackmost(m_oSelectedObjects);
                        break;
                    }
                case "MoveTopmost":
                    {
                        if (m_oSelectedObjects.Count <= 0)
                            break;
                        MoveTopmost(m_oSelectedObjects);
                        break;
                    }
                case "MoveToFront":
                    {
                        if (m_oSelectedObjects.Count <= 0)
                            break;
                        MoveToFront(m_oSelectedObjects);
                        break;
                    }
                case "MoveToBack":
                    {
                        if (m_oSelectedObjects.Count <= 0)
                            break;
                        MoveToBack(m_oSelectedObjects);
                        break;
                    }

                case "DeselectGraphicsObjects":
                    {
                        // If a selection tool exists, its cursor override is cleared on both
                        // surfaces and any move it had started is cancelled. A null cursor lets
                        // each element fall back to its inherited cursor.
                        if (null != m_oGOSelectionTool)
                        {
                            topCanvas.Cursor = null;
                            offsetPanel.Cursor = null;
                            (m_oGOSelectionTool as GView.GraphicsObjects.Selection).CancelStartMovingXY();
                        }

                        // Panning holds mouse capture on topCanvas. Capture is released so that
                        // other elements get mouse input again, and the PanMode toggle is
                        // unchecked to match the cleared flag.
                        if (m_bPanning)
                        {
                            topCanvas.ReleaseMouseCapture();
                            topCanvas.Cursor = Cursors.Arrow;
                            m_bPanning = false;
                            PanMode.IsChecked = false;
                        }
                        // The panning and scaling checks are independent, so both states are
                        // cleared when both flags are set. The pre-pan state is cleared only when
                        // scaling was not active, because of the else.
                        if (m_bScaling)
                        {
                            topCanvas.ReleaseMouseCapture();
                            // Unlike the pan branches, which set Cursors.Arrow, leaving scale mode
                            // sets the cursor to null.
                            topCanvas.Cursor = null;
                            m_bScaling = false;
                            ScaleMode.IsChecked = false;
                        }
                        else if (m_bPrePan)
                        {
                            topCanvas.ReleaseMouseCapture();
                            m_bPrePan = false;
                            topCanvas.Cursor = Cursors.Arrow;
                            PanMode.IsChecked = false;
                        }

                        // Runs on every deselect, even when none of the flags above were set, so
                        // the selection display is always refreshed.
                        UpdateGViewSelectedItems();

                        break;
                    }
                // The spacing commands need at least two selected objects. The last entry of
                // m_oSelectedObjects is the reference: for a selection [A, B, C], Count - 1 = 2,
                // so C is passed and the spacing of the others is set against it.
                case "DecreaseVerticalSpacing":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        DecreaseVerticalSpacing(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        // Refreshes the selected-items display after the objects have moved, so it
                        // matches their new positions.
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "IncreaseVerticalSpacing":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        IncreaseVerticalSpacing(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "RemoveVerticalSpacing":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        RemoveVerticalSpacing(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "MakeVerticalSpacingEqual":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        MakeVerticalSpacingEqual(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "DecreaseHorizontalSpacing":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        DecreaseHorizontalSpacing(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "IncreaseHorizontalSpacing":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        IncreaseHorizontalSpacing(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "RemoveHorizontalSpacing":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        RemoveHorizontalSpacing(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "MakeHorizontalSpacingEqual":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        MakeHorizontalSpacingEqual(m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                // The alignment commands use the same rule of at least two selected objects. The
                // last selected object is the one whose edge or centre the others are lined up to.
                case "AlignLefts":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        // The explicit cast throws InvalidCastException if the last selected
                        // element does not implement Graphics.Objects.IGraphicObject.
                        Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                        AlignLefts(primaryObj);
                        UpdateGViewSelectedItems();
                        break;
                    }

                case "AlignCenters":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                        AlignCenters(primaryObj);
                        UpdateGViewSelectedItems();
                        break;
                    }

                case "AlignRights":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                        AlignRights(primaryObj);
                        UpdateGViewSelectedItems();
                        break;
                    }

                case "AlignTops":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                        AlignTops(primaryObj);
                        UpdateGViewSelectedItems();
                        break;
                    }

                case "AlignMiddles":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                        AlignMiddles(primaryObj);
                        UpdateGViewSelectedItems();
                        break;
                    }

                case "AlignBottoms":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                        AlignBottoms(primaryObj);
                        UpdateGViewSelectedItems();
                        break;
                    }


                // Resize takes width and height flags plus the reference object. ResizeWidthHeight
                // passes (true, true), ResizeWidth passes (true, false) and ResizeHeight passes
                // (false, true), and each copies the chosen dimensions from the last selected
                // object.
                case "ResizeWidthHeight":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Resize(true, true, m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "ResizeWidth":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Resize(true, false, m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }
                case "ResizeHeight":
                    {
                        if (m_oSelectedObjects.Count <= 1)
                            break;
                        Resize(false, true, m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                        UpdateGViewSelectedItems();
                        break;
                    }

                // UpdateRuntimeViewOrder runs after each undo, the same way it runs before saving,
                // so the order is recomputed for the objects the history step restored.
                case "Undo":
                    {
                        Undo();
                        UpdateRuntimeViewOrder();
                        break;
                    }
                // Redo gets the same order update as Undo, after the history step.
                case "Redo":
                    {
                        Redo();
                        UpdateRuntimeViewOrder();
                        break;
                    }
                case "CopyExecuted":
                    {
                        // Calls the copy handler directly with null sender and null event
                        // arguments, so the handler gets no event context through them.
                        CopyExecuted(null, null);
                        break;
                    }
                case "Save":
                    {
                        // A system template is never saved in place. The command is sent on as
                        // SaveAs, and the break skips the rest of this case once that nested call
                        // returns.
                        if (_document.IsSystemTemplate)
                        {
                            MenuCommand("SaveAs");
                            break;
                        }
                        // When CheckLanguageOpenedDirty returns true, the method returns before
                        // any data is prepared or written, and the undo history is left intact.
                        if (CheckLanguageOpenedDirty())
                            return;
                        // View data is pushed and the runtime order updated before Document.Save.
                        // Without these steps the saved file would not include the latest edits
                        // and ordering.
                        PreviewUpdateData();
                        UpdateRuntimeViewOrder();

                        // Save is called through the Document property, while the cancel flag is
                        // read from _document. If the save was cancelled, the method returns
                        // without notifying savedHandler or clearing history.
                        Document.Save();
                        if (_document.SaveCancel)
                            return;

                        // Listeners are told only after a save that was not cancelled. The event
                        // is raised with this view as sender and empty EventArgs.
                        if (savedHandler != null)
                            savedHandler.Invoke(this, new EventArgs());

                        // Refreshes the document name, then the grid and the script view, so they
                        // reflect the saved state.
                        UpdateDocName();

                        ShowGrid();
                        ScriptViewUpdate();

                        // After a successful save the undo history is emptied, so undo cannot step
                        // back past the saved state.
                        m_oUndoRedoHistory.Clear();
                        break;
                    }
                case "SaveAs":
                    {
                        // SaveAs starts with the same language check and data preparation as Save.
                        if (CheckLanguageOpenedDirty())
                            return;
                        PreviewUpdateData();
                        UpdateRuntimeViewOrder();

                        Document.SaveAs();
                        // Unlike Save, SaveAs raises savedHandler before it checks SaveCancel, so
                        // listeners are notified even when the dialog was cancelled.
                        if (savedHandler != null)
                            savedHandler.Invoke(this, new EventArgs());

                        // History is cleared only when the save was not cancelled.
                        // UpdateTabsOwners and BeforeUpdateData run in both cases.
                        if (!_document.SaveCancel)
                            m_oUndoRedoHistory.Clear();
                        UpdateTabsOwners();
                        BeforeUpdateData();

                        // used when the document is a system template whose images come from the system images folder
                        string oldPath = null;
                        // The image folder is switched only after a completed SaveAs of a document
                        // flagged for it. Resetting NeedDeleteSystemImages right away means a
                        // later SaveAs does not repeat the switch.
                        if (!_document.SaveCancel && _document.NeedDeleteSystemImages)
                        {
                            oldPath = _document.GetSystemImagesTemplateInstallPath();
                            _document.NeedDeleteSystemImages = false;
                        }

                        // oldPath stays null unless the branch above ran, and the directory must
                        // also exist, before any folder change is attempted.
                        if (!string.IsNullOrEmpty(oldPath) && Directory.Exists(oldPath))
                        {
                            // Replace swaps every occurrence of the install-path prefix for the
                            // system images path. For example, an oldPath of
                            // SystemImagesInstallPath + "\\Pump" becomes SystemImagesPath +
                            // "\\Pump" before it is passed to UpdateImageFolder.
                            UpdateImageFolder(oldPath.Replace(Paths.SystemImagesInstallPath, Paths.SystemImagesPath));
                        }

                        UpdateDocName();
                        break;
                    }
                // SaveAll saves only this view through the Save case. A return inside that nested
                // call ends only the nested call, so UpdateTabsOwners still runs after a cancelled
                // or blocked save.
                case "SaveAll":
                    {
                        MenuCommand("Save");
                        UpdateTabsOwners();

                        break;
                    }

                default:
                    {
                        // The exact string "ResizeHeight" is matched earlier, so this prefix check
                        // only catches longer strings such as "ResizeHeightToPrimary". Those are
                        // treated as a height-only resize against the last selected object.
                        if (cmd.StartsWith("ResizeHeight"))
                        {
                            if (m_oSelectedObjects.Count <= 1)
                                break;
                            Graphics.Objects.IGraphicObject primaryObj = (Graphics.Objects.IGraphicObject)m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                            // Uses the same arguments as the ResizeHeight case: height only,
                            // measured from the last selected object.
                            Resize(false, true, m_oSelectedObjects[m_oSelectedObjects.Count - 1]);
                            UpdateGViewSelectedItems();
                        }
                        else
                            switch (cmd)
                            {
                                // The combo box insert is handled in this inner switch with the
                                // same tool handover as the other insert commands.
                                case "GraphicsInsertComboBox":
                                    {
                                        if (m_oGOCreateTool != null)
                                            (m_oGOCreateTool as MotionCommands).Finalize(false);

                                        m_oGOCreateTool = GraphicsObjects.ComboBox;
                                        topCanvas.Cursor = m_oGOCreateTool.CurrentCursor(); offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                                        break;
                                    }
                                // Any command not matched anywhere above ends in CleanTool, so an
                                // unknown string leaves the view without an active creation tool.
                                default:
                                    {
                                        CleanTool();
                                        break;
                                    }
                            }
                        // Ends the outer default case after either the prefix branch or the inner
                        // switch has run.
                        break;
                    }
            }
        }
    }
}
