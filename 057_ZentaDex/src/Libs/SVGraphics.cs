/*
 * Opens and closes graphics through the graphics engine, swaps the graphic shown inside a group
 * screen, works out the mouse position relative to the displayed graphic, and exports graphics and
 * templates to HTML. SetScreen checks for circular cross references before it replaces a screen's
 * graphic. For HTML export, the public Save methods either forward to the app client while the
 * viewer tag manager runs, or check for duplicates under _locker, copy images, and enqueue a
 * request. One STA worker thread drains that queue and writes each request's success as a boolean
 * into the caller's runtime tag. The static fields are shared between the calling threads and that
 * worker, and _offset is shared between GetMousePosition and the scroll adjustment in IsScreen.
 */
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ZentaDex;
using ZentaDex.Libs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ZentaDex.Libs;

[BriteDex()]
public static class SVGraphics
{
    /// <summary>
    /// Guards _graphicsToSave, _backgroundThread and the two save-all flags, so callers and the
    /// worker see one consistent state when deciding whether to queue, start a worker or exit.
    /// </summary>
    private static readonly object _locker = new object();
    /// <summary>
    /// Null or a dead thread means no worker is running. The worker sets this back to null itself,
    /// under _locker, once it finds the queue empty.
    /// </summary>
    static Thread? _backgroundThread = null;
    /// <summary>
    /// Set by SaveAllGraphicsAsHTML and cleared by the worker after the full graphics export. While
    /// it is set, any further graphic export request is rejected.
    /// </summary>
    static bool _saveImages;
    /// <summary>
    /// Template counterpart of _saveImages: set by SaveAllTemplatesAsHTML, cleared after the full
    /// template export, and it blocks template requests while set.
    /// </summary>
    static bool _saveImagesTemplate;
    /// <summary>
    /// Holds the unresolved path, as the caller passed it, of the single document the worker is
    /// exporting right now, or null when none is. The Save methods compare new requests against it.
    /// </summary>
    static string? _graphicPath = null;
    /// <summary>
    /// Holds the IsTemplate value of the document currently being exported. It lets
    /// SaveGraphicAsHTML and SaveTemplateAsHTML tell whether a matching _graphicPath belongs to
    /// their own kind.
    /// </summary>
    static bool _mustNotifyIfSuccessfull;
    /// <summary>
    /// Pending export requests. A null Path means export every document of that kind, and
    /// IsTemplate chooses templates or graphics.
    /// </summary>
    static ConcurrentQueue<(string? Path, string? Tag, bool IsTemplate)> _graphicsToSave = new();
    /// <summary>
    /// The single array that GetMousePosition returns on every call. Later calls, and ScreemOffset,
    /// overwrite it in place, so a caller that must keep the values should copy them.
    /// </summary>
    static double[] _offset = new double[2];

    /// <summary>
    /// Each unattributed OpenGraphic/CloseGraphic overload and the attributed Open/Close overload
    /// with the same parameters make the identical engine call.
    /// </summary>
    public static void OpenGraphic(string graphicName)
    {
        GraphicsEngine.GEngine.openGraphic(graphicName, false);
    }

    [DrasaLin("void Open(string graphicName)", "PHIFunctionLibrary_PHIScreen_OpenGraphics")]
    public static void Open(string graphicName)
    {
        GraphicsEngine.GEngine.openGraphic(graphicName, false);
    }

    public static void OpenGraphic(string graphicName, string tagName)
    {
        GraphicsEngine.GEngine.openGraphic(graphicName, tagName, false);
    }

    [DrasaLin("void Open(string graphicName, string tag)", "PHIFunctionLibrary_PHIScreen_OpenGraphicsScreenTag")]
    public static void Open(string graphicName, string tagName)
    {
        GraphicsEngine.GEngine.openGraphic(graphicName, tagName, false);
    }

    public static void OpenGraphic(string graphicName, Dictionary<string, string> tags)
    {
        GraphicsEngine.GEngine.openGraphic(graphicName, tags, false);
    }

    [DrasaLin("void Open(string graphicName, Dictionary<string, string> tags)", "PHIFunctionLibrary_PHIScreen_OpenGraphicsScreenTagDic")]
    public static void Open(string graphicName, Dictionary<string, string> tags)
    {
        GraphicsEngine.GEngine.openGraphic(graphicName, tags, false);
    }

    public static void CloseGraphic()
    {
        GraphicsEngine.GEngine.closeGraphic();
    }

    [DrasaLin("void Close()", "PHIFunctionLibrary_PHIScreen_CloseGraphics_NoParameters")]
    public static void Close()
    {
        GraphicsEngine.GEngine.closeGraphic();
    }

    public static void CloseGraphic(string graphicName)
    {
        GraphicsEngine.GEngine.closeGraphic(graphicName);
    }

    [DrasaLin("void Close(string graphicName)", "PHIFunctionLibrary_PHIScreen_CloseGraphics")]
    public static void Close(string graphicName)
    {
        GraphicsEngine.GEngine.closeGraphic(graphicName);
    }

    /// <summary>
    /// Removes whatever graphic the group's screen is showing, without opening another one.
    /// </summary>
    public static void ClearScreen(this IGroupScreen instance)
    {
        Kernel.Helpers.Logger.DebugLog(4, "SVGraphics ClearScreen");
        GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
    }

    /// <summary>
    /// Replaces the screen's graphic with graphicName. It only opens the graphic after CanSetScreen
    /// accepts it against the parent document's full name; otherwise the screen shows a
    /// cross-reference grid instead.
    /// </summary>
    public static void SetScreen(this IGroupScreen instance, string graphicName)
    {
        Kernel.Helpers.Logger.DebugLog(4, "SVGraphics OpenScreen");
        // An empty or null name just clears the screen. The return comes before the wait cursor is
        // set, so the cursor is left unchanged.
        if (string.IsNullOrEmpty(graphicName))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            return;
        }
        // Only this overload switches to the wait cursor and back to the arrow.
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        string errorText = string.Empty;
        // Full document name of the graphic that contains this screen. CanSetScreen uses it to
        // detect a graphic that would end up containing itself.
        string graphicDocName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(instance.Screen.ParentDocument.Path, instance.Screen.ParentDocument.Editor.Path, instance.Screen.ParentDocument.Editor.Extention);
        //Check CIRCULAR crossreferences
        if (GGroupScreen.CanSetScreen(graphicName, graphicDocName, instance.Screen.ParentDocument, ref errorText))
        {
            // Closing first means the screen never hosts two graphics at once; openGraphicInScreen
            // is then called on an empty screen.
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            GraphicsEngine.GEngine.openGraphicInScreen(instance.Screen, graphicName);
            WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();
        }
        else
        {
            // CanSetScreen fills errorText through ref, and the grid displays that text next to
            // the rejected name.
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.DisplayCrossReference_GGroupScreen, graphicName));
            instance.Screen.SetCrossReferenceGrid(graphicName, errorText);
        }
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
    }

    /// <summary>
    /// Same flow as the overload above, passing one tag to the engine and leaving the cursor alone.
    /// </summary>
    public static void SetScreen(this IGroupScreen instance, string graphicName, string tag)
    {
        Kernel.Helpers.Logger.DebugLog(4, "SVGraphics OpenScreen");
        if (string.IsNullOrEmpty(graphicName))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            return;
        }
        string errorText = string.Empty;
        string graphicDocName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(instance.Screen.ParentDocument.Path, instance.Screen.ParentDocument.Editor.Path, instance.Screen.ParentDocument.Editor.Extention);
        if (GGroupScreen.CanSetScreen(graphicName, graphicDocName, instance.Screen.ParentDocument, ref errorText))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            GraphicsEngine.GEngine.openGraphicInScreen(instance.Screen, graphicName, tag);
            WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();
        }
        else
        {
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.DisplayCrossReference_GGroupScreen, graphicName));
            instance.Screen.SetCrossReferenceGrid(graphicName, errorText);
        }
    }

    /// <summary>
    /// Same flow again, passing both a screen tag and a tag to the engine's open call.
    /// </summary>
    public static void SetScreen(this IGroupScreen instance, string graphicName, string screenTag, string tag)
    {
        Kernel.Helpers.Logger.DebugLog(4, "SVGraphics OpenScreen");
        if (string.IsNullOrEmpty(graphicName))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            return;
        }
        string errorText = string.Empty;
        string graphicDocName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(instance.Screen.ParentDocument.Path, instance.Screen.ParentDocument.Editor.Path, instance.Screen.ParentDocument.Editor.Extention);
        if (GGroupScreen.CanSetScreen(graphicName, graphicDocName, instance.Screen.ParentDocument, ref errorText))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            GraphicsEngine.GEngine.openGraphicInScreen(instance.Screen, graphicName, screenTag, tag);
            WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();
        }
        else
        {
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.DisplayCrossReference_GGroupScreen, graphicName));
            instance.Screen.SetCrossReferenceGrid(graphicName, errorText);
        }
    }

    /// <summary>
    /// Same flow, passing a tag dictionary to the engine's open call.
    /// </summary>
    public static void SetScreen(this IGroupScreen instance, string graphicName, Dictionary<string, string> tags)
    {
        Kernel.Helpers.Logger.DebugLog(4, "SVGraphics OpenScreen");
        if (string.IsNullOrEmpty(graphicName))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            return;
        }
        string graphicDocName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(instance.Screen.ParentDocument.Path, instance.Screen.ParentDocument.Editor.Path, instance.Screen.ParentDocument.Editor.Extention);
        string errorText = string.Empty;
        if (GGroupScreen.CanSetScreen(graphicName, graphicDocName, instance.Screen.ParentDocument, ref errorText))
        {
            GraphicsEngine.GEngine.closeGraphicInScreen(instance.Screen);
            GraphicsEngine.GEngine.openGraphicInScreen(instance.Screen, graphicName, tags);
            WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();
        }
        else
        {
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.DisplayCrossReference_GGroupScreen, graphicName));
            instance.Screen.SetCrossReferenceGrid(graphicName, errorText);
        }
    }

    /// <summary>
    /// Reads the engine's mouse point and subtracts the margin between the window and the
    /// document's design size. When bIsRelativeToCurrentWindow is false, that margin is the
    /// centering gap. Every return hands back _offset.
    /// </summary>
    [DrasaLin("double[] GetMousePosition(bool isRelativeToCurrentWindow)", "PHIFunctionLibrary_PHIScreen_GetMousePosition")]
    public static double[] GetMousePosition(bool bIsRelativeToCurrentWindow)
    {
        System.Windows.Window cw = GraphicsEngine.GEngine.ActualView();
        // These early returns happen before _offset is reset, so the caller gets whatever the
        // previous call left in it.
        if (cw == null) return _offset;
        object MP = GraphicsEngine.GEngine.GetMousePosition();
        if (MP == null) return _offset;

        GDocument gd = cw.DataContext as GRuntimeView != null ? (cw.DataContext as GRuntimeView).Document as GDocument : null;
        if (gd == null) return _offset;
        double dx = 0;
        // Outside full screen the horizontal correction stays 0 and the vertical one stays 10.
        double dy = 10;
        double ch;
        // In full screen the design area is assumed to be centered, so the correction is half the
        // spare space minus the 3D border width or the caption height.
        if (gd.FullScreen)
        {
            dx = System.Windows.Forms.SystemInformation.Border3DSize.Width;
            if (cw.ActualWidth > gd.WindowSize.Width.Value + dx)
            {
                // For example, ActualWidth 1920, design width 1600 and a border of 2 give dx =
                // (1920 - 1600) / 2 - 2 = 158.
                dx = (cw.ActualWidth - gd.WindowSize.Width.Value.Value) / 2 - dx;
            }
            else
            {
                dx = 0;
            }

            ch = System.Windows.Forms.SystemInformation.CaptionHeight;
            if (cw.ActualHeight > gd.WindowSize.Height.Value + ch)
            {
                dy = (cw.ActualHeight - gd.WindowSize.Height.Value.Value) / 2 - ch;
            }
            else
            {
                dy = 0;
            }

            // For a maximized window the centering formula is applied again, this time comparing
            // against and subtracting the dx and dy just computed.
            if (cw.WindowState == System.Windows.WindowState.Maximized)
            {
                if (cw.ActualWidth > gd.WindowSize.Width.Value + dx)
                {
                    dx = (cw.ActualWidth - gd.WindowSize.Width.Value.Value) / 2 - dx;
                }
                else
                {
                    dx = 0;
                }

                if (cw.ActualHeight > gd.WindowSize.Height.Value + ch)
                {
                    dy = (cw.ActualHeight - gd.WindowSize.Height.Value.Value) / 2 - ch;
                }
                else
                {
                    dy = 0;
                }
            }
        }

        // Reset here so that a non-Point mouse value, in either branch, yields [0, 0].
        _offset[0] = 0;
        _offset[1] = 0;
        // Relative mode subtracts the corrections from above. For a non-full-screen 1000x800
        // window, an 800x600 design and a mouse at (500, 400), dx = 0 and dy = 10, giving (500,
        // 390).
        if (bIsRelativeToCurrentWindow)
        {
            if (MP is System.Windows.Point)
            {
                if (cw.ActualWidth > gd.WindowSize.Width.Value)
                {
                    _offset[0] = ((System.Windows.Point)MP).X - dx;
                    // The clamp tests the raw coordinate, not the corrected one, so a small
                    // positive X can still yield a negative result.
                    if (((System.Windows.Point)MP).X <= 0)
                        _offset[0] = 0;
                }
                else
                    _offset[0] = ((System.Windows.Point)MP).X;

                // Unlike the X test, the height test includes dy in the threshold.
                if (cw.ActualHeight > gd.WindowSize.Height.Value + dy)
                {
                    _offset[1] = ((System.Windows.Point)MP).Y - dy;
                    if (((System.Windows.Point)MP).Y <= 0)
                        _offset[1] = 0;
                }
                else
                    _offset[1] = ((System.Windows.Point)MP).Y;
            }

            return _offset;
        }

        // Absolute mode drops the vertical correction and recomputes both as plain centering gaps.
        dy = 0;

        if (!(MP is System.Windows.Point))
            return _offset;

        // The gap subtracts the dx left by the full-screen block, which is 0 outside full screen.
        // A 1000-wide window with an 800-wide design gives (1000 - 800) / 2 = 100.
        if (cw.ActualWidth > gd.WindowSize.Width.Value)
        {
            dx = (cw.ActualWidth - gd.WindowSize.Width.Value.Value) / 2 - dx;
        }
        else
        {
            dx = 0;
        }

        if (cw.ActualHeight > gd.WindowSize.Height.Value + dy)
        {
            dy = (cw.ActualHeight - gd.WindowSize.Height.Value.Value) / 2 - dy;
        }
        else
        {
            dy = 0;
        }
        System.Windows.Point p = ((System.Windows.Point)MP);

        // A gap is only subtracted on an axis where the raw coordinate is positive. With both gaps
        // 100, (500, 400) becomes (400, 300) and (-5, 400) becomes (-5, 300).
        if (p.X > 0 && p.Y > 0)
        {
            _offset[0] = ((System.Windows.Point)MP).X - dx;
            _offset[1] = ((System.Windows.Point)MP).Y - dy;
        }
        else
        {
            if (p.X > 0)
            {
                _offset[0] = ((System.Windows.Point)MP).X - dx;
                _offset[1] = ((System.Windows.Point)MP).Y;
            }
            else
            {
                if (p.Y > 0)
                {
                    _offset[0] = ((System.Windows.Point)MP).X;
                    _offset[1] = ((System.Windows.Point)MP).Y - dy;
                }
                else
                {
                    _offset[0] = ((System.Windows.Point)MP).X;
                    _offset[1] = ((System.Windows.Point)MP).Y;
                }
            }
        }

        return _offset;
    }

    /// <summary>
    /// Walks the group tree depth first: every nested GGroupScreen found in Items is adjusted
    /// before its parent, and doc itself last. Only direct GGroupScreen items are descended into.
    /// It changes _offset in place, so call it after GetMousePosition.
    /// </summary>
    public static void IsScreen(System.Windows.Point p, GGroupScreen doc)
    {
        for (int item = 0; item < doc.Items.Count; item++)
        {
            if (doc.Items[item] is GGroupScreen)
            {
                IsScreen(p, doc.Items[item] as GGroupScreen);
                continue;
            }
        }
        ScreemOffset(p, doc);
    }

    /// <summary>
    /// If p lies strictly inside the group's rectangle, which is its Location plus its content's
    /// DesiredSize, this adds the scroll position minus the group's origin on each axis whose
    /// scrolling is enabled.
    /// </summary>
    public static void ScreemOffset(System.Windows.Point p, GGroupScreen gs)
    {
        if (p.X < gs.Location._Left + gs.ContentControl.DesiredSize.Width
          && p.X > gs.Location._Left
          && p.Y < gs.Location._Top + gs.ContentControl.DesiredSize.Height
          && p.Y > gs.Location._Top)
        {
            if (gs.HorizontalScroll.IsEnable)
            {
                // The cast requires the content to be a ScrollViewer. With Left 100 and
                // HorizontalOffset 50, _offset[0] changes by 50 - 100 = -50.
                _offset[0] += ((System.Windows.Controls.ScrollViewer)gs.ContentControl.Content).HorizontalOffset - gs.Location._Left;
            }
            if (gs.VerticalScroll.IsEnable)
            {
                _offset[1] += ((System.Windows.Controls.ScrollViewer)gs.ContentControl.Content).VerticalOffset - gs.Location._Top;
            }
        }
    }

    /// <summary>
    /// Queues one graphic for HTML export. The result arrives later in the named runtime tag, and a
    /// rejected request sets that tag to false at once.
    /// </summary>
    [DrasaLin("void SaveGraphicAsHTML(string pathGraphic, string tag = null);", "PHIFunctionLibrary_PHIGraphics_SaveGraphicAsHTML")]
    public static void SaveGraphicAsHTML(string pathGraphic, string tag = null)
    {
        // Only save-all entries may carry a null path, because the worker treats a null Path as
        // "export everything".
        if (pathGraphic == null) pathGraphic = string.Empty;
        // While the viewer tag manager runs, the request goes to the app client and the local
        // queue is not touched.
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.AppClient.GraphicsClient.SaveGraphicAsHTML(pathGraphic, tag);
            return;
        }

        lock (_locker)
        {
            // A pending full graphics export already covers this document, so the single request
            // is refused.
            if (_saveImages)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllAsHTML_MultipleCalls, "SVGraphics.SaveGraphicAsHTML"));
                SetLastSaveResultTag(tag, false);
                return;
            }

            // When no worker is running, images are copied synchronously, under the lock, before
            // the new worker starts. A request joining a running worker relies on the copy made
            // when that worker started.
            if (_backgroundThread == null || !_backgroundThread.IsAlive)
            {
                CopyAllImagesForHTML();
            }
            else
            {
                // Rejects a graphic request for the same path that is already waiting. Template
                // entries with the same path do not count.
                foreach (var queued in _graphicsToSave)
                {
                    if (!queued.IsTemplate && queued.Path == pathGraphic)
                    {
                        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveGraphicAsHTML_AlreadyQueued, "SVGraphics.SaveGraphicAsHTML", pathGraphic));
                        SetLastSaveResultTag(tag, false);
                        return;
                    }
                }

                // Rejects the request if the worker is exporting this same path right now as a
                // graphic, that is, with _mustNotifyIfSuccessfull false.
                if (_graphicPath != null && _graphicPath == pathGraphic && !_mustNotifyIfSuccessfull)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveGraphicAsHTML_AlreadySaving, "SVGraphics.SaveGraphicAsHTML", pathGraphic));
                    SetLastSaveResultTag(tag, false);
                    return;
                }

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveGraphicAsHTML_Queueing, pathGraphic));
            }

            // Enqueuing and starting the worker happen under the same lock as the worker's empty
            // check, so the item is either seen by the running worker or starts a new one.
            _graphicsToSave.Enqueue((pathGraphic, tag, false));
            StartSaveThreadIfIdle();
        }
    }

    /// <summary>
    /// Template version of SaveGraphicAsHTML: it checks the template flag and template entries, and
    /// resolves the path under the templates folder later.
    /// </summary>
    [DrasaLin("void SaveTemplateAsHTML(string path string tag = null);", "PHIFunctionLibrary_PHIGraphics_SaveTemplateAsHTML")]
    public static void SaveTemplateAsHTML(string path, string tag = null)
    {
        if (path == null) path = string.Empty;
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.AppClient.GraphicsClient.SaveTemplateAsHTML(path, tag);
            return;
        }

        lock (_locker)
        {
            // A pending full template export makes this request redundant.
            if (_saveImagesTemplate)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllAsHTML_MultipleCalls, "SVGraphics.SaveTemplateAsHTML"));
                SetLastSaveResultTag(tag, false);
                return;
            }

            if (_backgroundThread == null || !_backgroundThread.IsAlive)
            {
                CopyAllImagesForHTML();
            }
            else
            {
                foreach (var queued in _graphicsToSave)
                {
                    if (queued.IsTemplate && queued.Path == path)
                    {
                        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveTemplateAsHTML_AlreadyQueued, "SVGraphics.SaveTemplateAsHTML", path));
                        SetLastSaveResultTag(tag, false);
                        return;
                    }
                }

                // Here the in-flight match requires _mustNotifyIfSuccessfull to be true, meaning
                // the document being exported is a template.
                if (_graphicPath != null && _graphicPath == path && _mustNotifyIfSuccessfull)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveTemplateAsHTML_AlreadySaving, "SVGraphics.SaveTemplateAsHTML", path));
                    SetLastSaveResultTag(tag, false);
                    return;
                }

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveTemplateAsHTML_Queueing, path));
            }

            _graphicsToSave.Enqueue((path, tag, true));
            StartSaveThreadIfIdle();
        }
    }

    /// <summary>
    /// Queues an export of every graphic. The flag it sets stays on until the worker finishes, so
    /// repeated calls are refused in the meantime.
    /// </summary>
    [DrasaLin("void SaveAllGraphicsAsHTML(string tag = null)", "PHIFunctionLibrary_PHIGraphics_SaveAllGraphicsAsHTML")]
    public static void SaveAllGraphicsAsHTML(string tag = null)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.AppClient.GraphicsClient.SaveAllGraphicsAsHTML(tag);
            return;
        }

        lock (_locker)
        {
            if (_saveImages)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllAsHTML_MultipleCalls, "SVGraphics.SaveAllGraphicsAsHTML"));
                SetLastSaveResultTag(tag, false);
                return;
            }

            // Set before queuing, so even a call that arrives before the worker starts is refused.
            _saveImages = true;
            if (_backgroundThread == null || !_backgroundThread.IsAlive)
            {
                CopyAllImagesForHTML();
            }
            else
            {
                // Single graphic requests still waiting are dropped because the full export will
                // cover them, and only template entries are kept.
                if (!_graphicsToSave.IsEmpty)
                {
                    var remaining = new ConcurrentQueue<(string? Path, string? Tag, bool IsTemplate)>();
                    while (_graphicsToSave.TryDequeue(out var queued))
                    {
                        if (queued.IsTemplate)
                            remaining.Enqueue(queued);
                    }
                    // Replacing the queue is safe because the worker only dequeues while holding
                    // _locker.
                    _graphicsToSave = remaining;
                }

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllGraphicsAsHTML_Queueing);
            }

            // A null path marks a save-all entry for ProcessSaveQueue.
            _graphicsToSave.Enqueue((null, tag, false));
            StartSaveThreadIfIdle();
        }
    }

    /// <summary>
    /// Template counterpart of SaveAllGraphicsAsHTML, which drops waiting single template requests
    /// instead.
    /// </summary>
    [DrasaLin("void SaveAllTemplatesAsHTML(string tag = null)", "PHIFunctionLibrary_PHIGraphics_SaveAllTemplatesAsHTML")]
    public static void SaveAllTemplatesAsHTML(string tag = null)
    {
        if (Kernel.Tag.ViewerTagManager.IsRunning)
        {
            Kernel.AppClient.GraphicsClient.SaveAllTemplatesAsHTML(tag);
            return;
        }

        lock (_locker)
        {
            if (_saveImagesTemplate)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllAsHTML_MultipleCalls, "SVGraphics.SaveAllTemplatesAsHTML"));
                SetLastSaveResultTag(tag, false);
                return;
            }

            _saveImagesTemplate = true;
            if (_backgroundThread == null || !_backgroundThread.IsAlive)
            {
                CopyAllImagesForHTML();
            }
            else
            {
                if (!_graphicsToSave.IsEmpty)
                {
                    var remaining = new ConcurrentQueue<(string? Path, string? Tag, bool IsTemplate)>();
                    while (_graphicsToSave.TryDequeue(out var queued))
                    {
                        if (!queued.IsTemplate)
                            remaining.Enqueue(queued);
                    }
                    _graphicsToSave = remaining;
                }

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllTemplatesAsHTML_Queueing);
            }

            _graphicsToSave.Enqueue((null, tag, true));
            StartSaveThreadIfIdle();
        }
    }

    /// <summary>
    /// Runs on the caller's thread while the lock is held, between two information log entries.
    /// </summary>
    private static void CopyAllImagesForHTML()
    {
        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAsHTML_StartingSavingImages);
        GDocument.CopyAllImages();
        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAsHTML_FinishedSavingImages);
    }

    /// <summary>
    /// Called under _locker. It starts a worker only if none is alive and there is something to do.
    /// </summary>
    private static void StartSaveThreadIfIdle()
    {
        if ((_backgroundThread == null || !_backgroundThread.IsAlive) && !_graphicsToSave.IsEmpty)
        {
            _backgroundThread = new Thread(() => ProcessSaveQueue());
            // STA apartment, which WPF requires for any thread that creates its elements.
            _backgroundThread.SetApartmentState(ApartmentState.STA);
            _backgroundThread.Start();
        }
    }

    /// <summary>
    /// The worker ends as soon as the queue is empty. An item queued after that point is handled by
    /// the next StartSaveThreadIfIdle call, which sees that no worker is running.
    /// </summary>
    private static void ProcessSaveQueue()
    {
        // Dequeues under the lock but exports outside it, so new requests can be queued during a
        // long export.
        while (true)
        {
            (string? Path, string? Tag, bool IsTemplate) queued;
            lock (_locker)
            {
                // An empty queue ends the worker. Clearing _backgroundThread in the same locked
                // step lets the next caller start a fresh worker.
                if (!_graphicsToSave.TryDequeue(out queued))
                {
                    _backgroundThread = null;
                    return;
                }
            }
            // A null Path means export all documents of that kind; anything else is one document.
            if (queued.Path != null)
                SaveDocumentFromQueue(queued.Path, queued.Tag, queued.IsTemplate);
            else
                SaveAllImagesFromQueue(queued.Tag, queued.IsTemplate);
        }
    }

    /// <summary>
    /// Exports every document that GEditor loads for the given kind, continuing past failures. The
    /// tag gets true only if every GDocument succeeded.
    /// </summary>
    private static void SaveAllImagesFromQueue(object? tag, bool isTemplate = false)
    {
        string savingText = isTemplate ? ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllTemplatesAsHTML_Saving : ConfigSuite.Internationalization.StringTable.SVGraphics_SaveAllGraphicsAsHTML_Saving;
        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, savingText);
        bool retVal = true;
        // The variable list is built once and shared across all documents in this run.
        IEnumerable<IDocument> docsAll = new GEditor(isTemplate).LoadAllDocuments();
        List<string>? varList = GDocument.FillTemplateWebList();

        foreach (IDocument doc in docsAll)
        {
            GDocument gDoc = doc as GDocument;
            if (gDoc != null)
            {
                // SaveGraphDocumentAsHTML never throws for a document error, so one failure only
                // turns retVal false.
                if (!SaveGraphDocumentAsHTML(gDoc, isTemplate, varList))
                    retVal = false;
            }
        }

        SetLastSaveResultTag(tag, retVal); //Se dispara el "Termino"
        // The XORs clear just the flag for this kind. For graphics, _saveImages ^= true turns true
        // into false while _saveImagesTemplate ^= false stays unchanged, and the reverse holds for
        // templates.
        _saveImages ^= !isTemplate;
        _saveImagesTemplate ^= isTemplate;
    }

    /// <summary>
    /// Resolves one relative path to a file and exports it. A missing file or any exception sets
    /// the tag to false.
    /// </summary>
    private static void SaveDocumentFromQueue(string path, object? tag, bool isTemplate = false)
    {
        // Recorded before the path is resolved, so it matches the unresolved paths the Save
        // methods compare against.
        _graphicPath = path;
        _mustNotifyIfSuccessfull = isTemplate;
        bool retVal = false;

        try
        {
            GEditor editor = new GEditor(isTemplate);
            // Relative paths are rooted under the templates or graphics folder. The editor's
            // extension is then appended if it is missing, so "Area1" becomes Area1.<ext> in that
            // folder.
            if (isTemplate) path = Kernel.Helpers.Paths.FormPath(Kernel.Helpers.Paths.TemplatesPath, path);
            else path = Kernel.Helpers.Paths.FormPath(Kernel.Helpers.Paths.GraphicsPath, path);

            string extension = "." + editor.Extention;
            if (!path.EndsWith(extension)) path = path + extension;

            if (System.IO.File.Exists(path))
            {
                GDocument gDoc = editor.CreateDocument(path) as GDocument;
                if (gDoc != null)
                {
                    List<string> varList = GDocument.FillTemplateWebList();
                    retVal = SaveGraphDocumentAsHTML(gDoc, isTemplate, varList);
                }
            }
        }
        catch
        {
            // Any failure, including one in CreateDocument, is reported as false and never escapes
            // to stop the worker loop.
            retVal = false;
        }

        SetLastSaveResultTag(tag, retVal);
        // Cleared only after the tag is set, so a repeat request stays rejected until the result
        // is published.
        _graphicPath = null;
    }

    /// <summary>
    /// Returns true only when SaveHTML completes without throwing. A null document gives false and
    /// no log entry.
    /// </summary>
    private static bool SaveGraphDocumentAsHTML(GDocument document, bool isTemplate, List<string> varList = null)
    {
        bool result = false;
        if (document != null)
        {
            try
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SaveHtml_Starting, document.FullNameDocument));
                // Only the template flag and variable list are passed; the first four arguments
                // are left null.
                document.SaveHTML(null, null, null, null, isTemplate, varList);
                result = true;
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SaveHtml_FinishedOk, document.FullNameDocument));
            }
            catch (Exception exc)
            {
                result = false;
                // The exception is logged with its message and turned into false, so callers can
                // keep exporting other documents.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.USER, string.Format(ConfigSuite.Internationalization.StringTable.SaveHtml_FinishedError, document.FullNameDocument, exc.Message));
            }
        }
        return result;
    }

    /// <summary>
    /// Writes the export result into the runtime tag named by a string. Null, empty, non-string
    /// values and unknown tag names are ignored.
    /// </summary>
    private static void SetLastSaveResultTag(object tag, bool v)
    {
        Kernel.Tag.ITag myTag = null;
        switch (tag)
        {
            case string tagName:
                if (!string.IsNullOrEmpty(tagName))
                {
                    // A leading '@' is stripped before lookup, so "@Done" looks up "Done".
                    if (tagName.StartsWith('@'))
                        tagName = tagName.Substring(1);
                    myTag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(tagName) as Kernel.Tag.ITag;
                    if (myTag != null)
                        myTag.Value.Value = v;
                }

                break;
        }
    }
}
