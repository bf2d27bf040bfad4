/*
 * Routes editor menu commands, given as plain strings, for a graphics view that is itself a WPF
 * Grid. Every call first finishes any object creation in progress and leaves pre-pan mode, then
 * drops the command entirely while a pan is active. Save commands run a fixed sequence around the
 * document save, and insert commands arm the shared creation tool and give both canvases its
 * cursor. Alignment, spacing and resize commands act on the current selection, using its last item
 * as the reference. After any save command, UpdateDocName runs if the save was not cancelled and
 * the document name changed.
 */
using Graphics.Dialogs;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Security.Claims;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics
{
    /// <summary>
    /// Логика взаимодействия для GView.xaml
    /// </summary>
    public partial class GView : Grid, Editors.IView, Editors.ISelectable, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Handles one command string. A string that matches no case and none of the Align, spacing
        /// or Resize patterns falls through to CleanTool. For system templates, Save and SaveAll
        /// call this method again with "SaveAs", so the whole preamble runs a second time.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            // A half-created object is finalized before anything else runs, so no command acts on
            // top of an unfinished creation.
            if (IsCreating())
                m_oGOCreateTool.Finalize(false, null);

            // Pre-pan state is undone in three places together: the flag, the PanMode toggle and
            // the top canvas cursor. Setting the cursor to null makes the canvas fall back to its
            // inherited cursor.
            if (m_bPrePan)
            {
                m_bPrePan = false;
                PanMode.IsChecked = false;
                topCanvas.Cursor = null;
            }

            // During an active pan the command is ignored, saves included. Returning here also
            // skips the name check at the end of the method.
            if (m_bPanning)
                return;

            // Captured before any save, so the check after the switch can tell whether Save,
            // SaveAs or SaveAll changed the document name.
            string sOldName = _document.Name;

            switch (cmd)
            {
                // Save runs PreviewUpdateData, UpdateRuntimeViewOrder, Document.Save, the saved
                // handler, the history clear, UpdateTabsOwners, OnSelected and BeforeUpdateData,
                // in that order.
                case "Save":
                    // System templates are never saved in place. Save becomes a SaveAs, which
                    // repeats the preamble and makes its own end-of-method name check before this
                    // call makes the same check.
                    if (_document.IsSystemTemplate)
                        MenuCommand("SaveAs");
                    else
                    {
                        // When CheckLanguageOpenedDirty returns true, the save is abandoned before
                        // any data step. The return also skips the final name check.
                        if (CheckLanguageOpenedDirty())
                            return;

                        PreviewUpdateData();
                        UpdateRuntimeViewOrder();
                        Document.Save();
                        // Subscribers to savedHandler are notified once Document.Save returns,
                        // whether or not the save was cancelled.
                        if (savedHandler != null)
                            savedHandler(this, new EventArgs());
                        // Undo history is cleared only when the save was not cancelled. A
                        // cancelled save keeps the history, so earlier edits can still be undone.
                        if (!((GDocument)Document).SaveCancel)
                            m_oUndoRedoHistory.Clear();
                        UpdateTabsOwners();
                        // Of the three save commands, only Save calls OnSelected.
                        OnSelected();
                        BeforeUpdateData();
                    }
                    break;

                case "SaveAs":
                    {
                        // Stays null unless system images must be removed. In that case the
                        // install path is read before Document.SaveAs runs, so nothing the save
                        // changes on the document can affect it.
                        string sSystemImagesPath = null;
                        if (_document.NeedDeleteSystemImages)
                            sSystemImagesPath = _document.GetSystemImagesTemplateInstallPath();

                        if (CheckLanguageOpenedDirty())
                            return;

                        PreviewUpdateData();
                        UpdateRuntimeViewOrder();
                        // SaveAs may be cancelled. Every later step that depends on that reads
                        // SaveCancel from the document cast to GDocument.
                        Document.SaveAs();
                        if (savedHandler != null)
                            savedHandler(this, new EventArgs());
                        if (!((GDocument)Document).SaveCancel)
                            m_oUndoRedoHistory.Clear();
                        UpdateTabsOwners();
                        BeforeUpdateData();

                        // This block runs only when SaveAs was not cancelled. The flag is reset
                        // first so the images are handled once.
                        if (!((GDocument)Document).SaveCancel && _document.NeedDeleteSystemImages)
                        {
                            _document.NeedDeleteSystemImages = false;
                            // The folder passed on is the captured path with every occurrence of
                            // SystemImagesInstallPath replaced by SystemImagesPath. For example,
                            // the install root followed by \Pics becomes the images root followed
                            // by \Pics. String.Replace replaces all occurrences, not only a
                            // leading one.
                            if (!string.IsNullOrEmpty(sSystemImagesPath) && Directory.Exists(sSystemImagesPath))
                                UpdateImageFolder(sSystemImagesPath.Replace(Kernel.Helpers.Paths.SystemImagesInstallPath, Kernel.Helpers.Paths.SystemImagesPath));
                        }
                        break;
                    }

                case "SaveAll":
                    // This is the same system-template redirect as in Save. The break stops the
                    // rest of SaveAll from running once the nested SaveAs has finished.
                    if (_document.IsSystemTemplate)
                    {
                        MenuCommand("SaveAs");
                        break;
                    }

                    // A true result abandons SaveAll before any data step and skips the final name
                    // check.
                    if (CheckLanguageOpenedDirty())
                        return;

                    PreviewUpdateData();
                    UpdateRuntimeViewOrder();
                    Document.Save();
                    if (savedHandler != null)
                        savedHandler(this, new EventArgs());
                    // Unlike Save and SaveAs, this clears the history without reading SaveCancel.
                    m_oUndoRedoHistory.Clear();
                    UpdateTabsOwners();
                    BeforeUpdateData();
                    break;

                case "Undo":
                    // ScriptViewUpdate follows both Undo and Redo, so the script view is refreshed
                    // after every history step.
                    Undo();
                    ScriptViewUpdate(0, 0);
                    break;

                case "Redo":
                    Redo();
                    ScriptViewUpdate(0, 0);
                    break;

                // Each insert case follows one pattern: set the object type on the shared creation
                // tool, then give topCanvas and offsetPanel the cursor that CurrentCursor returns.
                // The cursor is queried after the assignment, so it reflects the new tool. No
                // object is added in this method.
                case "GraphicsInsertButton":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Button;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertBarGraph":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.BarGraph;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertScatterGraph":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.ScatterGraph;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertPieGraph":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.PieGraph;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertCheckBox":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.CheckBox;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertEditBox":
                    // The menu name says EditBox while the tool type is TextBox; only this case
                    // links the two.
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.TextBox;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertComboBox":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.ComboBox;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertBitmap":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Bitmap;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertMultiTagViewer":
                    // The command name MultiTagViewer maps to the GraphicsObjects value
                    // MultitagViewer.
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.MultitagViewer;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertRadioButton":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.RadioButton;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertAlarm":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Alarm;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertLine":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Line;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertPolyLine":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.PolyLine;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertPolygon":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Polygon;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertTab":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Tab;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertGroupScreen":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.GroupScreen;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertRectangle":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Rectangle;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertEllipse":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Ellipse;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertSlider":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Slider;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertVideoPlayer":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.VideoPlayer;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertBrowser":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Browser;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertDateTimePicker":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.DateTimePicker;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertMatrixGrid":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.MatrixGrid;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertDataGrid":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.DataGrid;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertDashboard":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Dashboard;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertLabel":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Label;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertGroupbox":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.GroupBox;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertObjGrouping":
                    // Grouping and Ungrouping are delegated whole; no selection guard is applied
                    // here.
                    Grouping();
                    break;

                case "GraphicsInsertObjUngrouping":
                    Ungrouping();
                    break;

                case "GraphicsInsertNetControl":
                    {
                        // The control picker is owned by the main window, centered on screen and
                        // shown modally, so the lines after ShowDialog run only once it closes.
                        SelectControl selectControl = new SelectControl(this);
                        selectControl.Owner = System.Windows.Application.Current.MainWindow;
                        selectControl.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        selectControl.ShowDialog();

                        // The tool is armed only when a type was chosen and the dialog's dialog
                        // flag is set. Any other outcome runs SelectControl_Finalize instead.
                        if (selectControl.SelectedType != null && selectControl.dialog)
                        {
                            // The chosen type and its browseable flag are stored on the tool in
                            // the same step that sets CurrentTool to NetControl.
                            m_oGOCreateTool.NetControl = selectControl.SelectedType;
                            m_oGOCreateTool.CurrentTool = GraphicsObjects.NetControl;
                            m_oGOCreateTool.NetControlBrowseable = selectControl.SelectedIsBrowseable;

                            topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                            offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                        }
                        else
                            SelectControl_Finalize();
                        break;
                    }

                case "GraphicsInsertUserObject":
                    {
                        // The user-object browser is shown modally with the same owner and
                        // placement as the control picker.
                        UserObjectsBrowser uob = new UserObjectsBrowser(false);
                        uob.Owner = System.Windows.Application.Current.MainWindow;
                        uob.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        uob.ShowDialog();

                        // DialogResult is nullable, so only an explicit true arms the tool. Both
                        // false and null run SelectControl_Finalize.
                        bool? res = uob.DialogResult;
                        if (res == true)
                        {
                            // Each objTags entry becomes an ObjectTagItem, with the key as the tag
                            // and the value as the column. For example, the entry "T1" → "C1"
                            // yields ObjectTagItem("T1", "C1").
                            List<ObjectTagItem> m_oUserObjectTags = new List<ObjectTagItem>();
                            string sTag, sColumn;
                            foreach (string s in uob.objTags.Keys)
                            {
                                sTag = s;
                                sColumn = "";
                                // The lookup uses keys enumerated from objTags itself. The empty
                                // string assigned to sColumn is overwritten by the out parameter.
                                if (uob.objTags.TryGetValue(sTag, out sColumn))
                                    m_oUserObjectTags.Add(new ObjectTagItem(sTag, sColumn));
                            }

                            // Only this case checks the tool for null. Without a tool, the
                            // browser's choices are discarded and the cursors are left unchanged.
                            if (m_oGOCreateTool != null)
                            {
                                // Tags, children, parent name and the background flag are all
                                // handed to the tool before CurrentTool switches to UserObject.
                                m_oGOCreateTool.UserObjectTags = m_oUserObjectTags;
                                m_oGOCreateTool.UserObjectChildren = uob.children;
                                m_oGOCreateTool.UserObjectParentName = uob.parentName;
                                m_oGOCreateTool.UserObjectIncludeBackground = uob.includeBackground;
                                m_oGOCreateTool.CurrentTool = GraphicsObjects.UserObject;

                                topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                                offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                            }
                        }
                        else
                            SelectControl_Finalize();
                        break;
                    }

                case "GraphicsInsertMenu":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Menu;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertTrend":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Trend;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertTrendScottPlot":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.TrendScottPlot;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertSymbol":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.Symbol;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsDelete":
                    // Deletion is delegated to DeleteSelectedObjects, with no selection guard
                    // here.
                    DeleteSelectedObjects();
                    break;

                case "CopyExecuted":
                    // The copy handler is invoked directly with a null sender and null arguments,
                    // outside WPF command routing.
                    CopyExecuted(null, null);
                    break;

                case "MoveBackmost":
                    // Each of the four z-order commands needs a non-empty selection and passes the
                    // whole selection list.
                    if (m_oSelectedObjects.Count > 0)
                        MoveBackmost(m_oSelectedObjects);
                    break;

                case "MoveTopmost":
                    if (m_oSelectedObjects.Count > 0)
                        MoveTopmost(m_oSelectedObjects);
                    break;

                case "MoveToFront":
                    if (m_oSelectedObjects.Count > 0)
                        MoveToFront(m_oSelectedObjects);
                    break;

                case "MoveToBack":
                    if (m_oSelectedObjects.Count > 0)
                        MoveToBack(m_oSelectedObjects);
                    break;

                case "DeselectGraphicsObjects":
                    // Deselecting finishes any creation, resets the tool to None and releases
                    // mouse capture on the top canvas. Only topCanvas gets the reset cursor;
                    // offsetPanel keeps the cursor it already had.
                    m_oGOCreateTool.Finalize(false, null);
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.None;
                    topCanvas.ReleaseMouseCapture();
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertListBox":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.ListBox;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                case "GraphicsInsertSmartMessage":
                    m_oGOCreateTool.CurrentTool = GraphicsObjects.SmartMessage;
                    topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
                    offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
                    break;

                default:
                    // The fallback branch tests, in this order, for the "Align" prefix, then for a
                    // spacing substring, then for the "Resize" prefix. The first match wins.
                    if (cmd.StartsWith("Align"))
                    {
                        // At least two selected objects are required. The item at index Count - 1
                        // is passed as the reference; with three objects selected, that is index
                        // 2.
                        if (m_oSelectedObjects.Count > 1)
                        {
                            IGraphicObject objectForAllign = m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                            if (cmd == "AlignLefts")
                                AlignLefts(objectForAllign);
                            else if (cmd == "AlignTops")
                                AlignTops(objectForAllign);
                            else if (cmd == "AlignBottoms")
                                AlignBottoms(objectForAllign);
                            else if (cmd == "AlignRights")
                                AlignRights(objectForAllign);
                            else if (cmd == "AlignCenters")
                                AlignCenters(objectForAllign);
                            else if (cmd == "AlignMiddles")
                                AlignMiddles(objectForAllign);
                            // This refresh runs after any Align command with two or more objects
                            // selected, including an Align name that none of the six branches
                            // handles.
                            UpdateGViewSelectedItems();
                        }
                    }
                    else if (cmd.Contains("HorizontalSpacing") || cmd.Contains("VerticalSpacing"))
                    {
                        // The same two-object guard and last-item reference apply to the spacing
                        // commands.
                        if (m_oSelectedObjects.Count > 1)
                        {
                            IGraphicObject lastSelectedObject = m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                            // A spacing name not listed here does nothing, but
                            // UpdateGViewSelectedItems still runs afterwards.
                            switch (cmd)
                            {
                                case "RemoveVerticalSpacing":
                                    RemoveVerticalSpacing(lastSelectedObject);
                                    break;

                                case "DecreaseVerticalSpacing":
                                    DecreaseVerticalSpacing(lastSelectedObject);
                                    break;

                                case "IncreaseVerticalSpacing":
                                    IncreaseVerticalSpacing(lastSelectedObject);
                                    break;

                                case "RemoveHorizontalSpacing":
                                    RemoveHorizontalSpacing(lastSelectedObject);
                                    break;

                                case "MakeVerticalSpacingEqual":
                                    MakeVerticalSpacingEqual(lastSelectedObject);
                                    break;

                                case "DecreaseHorizontalSpacing":
                                    DecreaseHorizontalSpacing(lastSelectedObject);
                                    break;

                                case "IncreaseHorizontalSpacing":
                                    IncreaseHorizontalSpacing(lastSelectedObject);
                                    break;

                                case "MakeHorizontalSpacingEqual":
                                    MakeHorizontalSpacingEqual(lastSelectedObject);
                                    break;
                            }
                            UpdateGViewSelectedItems();
                        }
                    }
                    else if (cmd.StartsWith("Resize"))
                    {
                        // Resize also needs at least two selected objects and passes the last one
                        // as the reference.
                        if (m_oSelectedObjects.Count > 1)
                        {
                            IGraphicObject topObject = m_oSelectedObjects[m_oSelectedObjects.Count - 1];
                            // The two flags select the dimensions: "ResizeWidth" passes (true,
                            // false), "ResizeHeight" passes (false, true) and "ResizeWidthHeight"
                            // passes (true, true).
                            if (cmd == "ResizeWidth")
                                Resize(true, false, topObject);
                            else if (cmd == "ResizeHeight")
                                Resize(false, true, topObject);
                            else if (cmd == "ResizeWidthHeight")
                                Resize(true, true, topObject);
                            UpdateGViewSelectedItems();
                        }
                    }
                    else
                        CleanTool();
                    break;
            }

            // This runs after the switch for the three save commands only. For a system-template
            // Save or SaveAll, the nested SaveAs call has already made this same check.
            if (cmd == "Save" || cmd == "SaveAs" || cmd == "SaveAll")
            {
                // UpdateDocName is skipped when the save was cancelled or the name is the same as
                // the one captured before the switch.
                if (!_document.SaveCancel && sOldName != _document.Name)
                    UpdateDocName();
            }
        }

    }
}
