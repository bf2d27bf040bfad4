/*
 * Adapts the Suite main window to the AI builder host interface by forwarding each call to the
 * wrapped Main instance. Work that touches UI state is marshalled onto Main's dispatcher. It runs
 * inline when the caller is already on that thread; otherwise Dispatcher.Invoke blocks the caller
 * until the work has run there. Members that use Main either return early or yield false, null, an
 * empty list or a failed result when it is null. Tag manager and language reloads skip documents
 * that are open with unsaved edits.
 */
using Editors;
using ScriptEditor;
using ScriptEditor.DockableWindows;
using Suite;
using Suite.AI.Context;
using Suite.AI.Host;
using System;
using System.Collections.Generic;
using System.IO;
using TagsEditor;
using TagsEditor.DockableWindow;
using TunnelingEditor;
using TunnelingEditor.DockableWindows;
using LanguageEditor.DockableWindows;

internal sealed class AIBuilderSuiteHostAdapter : IAIBuilderSuiteHost
{
    /// <summary>
    /// Wrapped main window. It may be null, and each member that uses it checks for that first.
    /// </summary>
    private readonly Main _main;

    public AIBuilderSuiteHostAdapter(Main main)
    {
        _main = main;
    }

    /// <summary>
    /// Reads the static Main.IsRunning flag, so it does not depend on whether _main is set.
    /// </summary>
    public bool IsRuntimeRunning => Main.IsRunning;

    public bool HasDirtyDocuments()
    {
        // Comparing with true turns the null produced by a missing Main into false.
        return _main?.HasDirtyDocumentsForAI() == true;
    }

    public bool TryCloseProject()
    {
        return _main?.TryCloseProjectForAI() == true;
    }

    public void InitializeProject(string projectPath, bool hasPassword)
    {
        _main?.InitializeProject(projectPath, hasPassword);
    }

    public void SaveProjectInfo(string expandedPath)
    {
        _main?.SaveProjectInfoForAI(expandedPath);
    }

    public void NotifyProjectCreated()
    {
        _main?.NotifyProjectCreatedForAI();
    }

    public void NotifyAuditSettingsChanged()
    {
        if (_main is null)
            return;

        // Runs directly when already on Main's UI thread. Otherwise Invoke blocks this thread
        // until the notification has finished on the UI thread.
        if (_main.Dispatcher.CheckAccess())
        {
            _main.NotifyAuditSettingsChangedForAI();
            return;
        }

        _main.Dispatcher.Invoke(_main.NotifyAuditSettingsChangedForAI);
    }

    public void NotifyEventSettingsChanged()
    {
        if (_main is null)
            return;

        if (_main.Dispatcher.CheckAccess())
        {
            _main.NotifyEventSettingsChangedForAI();
            return;
        }

        _main.Dispatcher.Invoke(_main.NotifyEventSettingsChangedForAI);
    }

    public void NotifyProjectResolutionSettingsChanged()
    {
        if (_main is null)
            return;

        if (_main.Dispatcher.CheckAccess())
        {
            _main.NotifyProjectResolutionSettingsChangedForAI();
            return;
        }

        _main.Dispatcher.Invoke(_main.NotifyProjectResolutionSettingsChangedForAI);
    }

    public void NotifyViewerSecurityChanged(bool isChecked)
    {
        if (_main is null)
            return;

        // The local function captures isChecked, so the same code serves both the inline path and
        // the dispatcher path.
        void Apply()
        {
            _main.NotifyViewerSecurityChangedForAI(isChecked);
        }

        if (_main.Dispatcher.CheckAccess())
        {
            Apply();
            return;
        }

        _main.Dispatcher.Invoke(Apply);
    }

    public void NotifyInitialUserChanged()
    {
        if (_main is null)
            return;

        if (_main.Dispatcher.CheckAccess())
        {
            _main.NotifyInitialUserChangedForAI();
            return;
        }

        _main.Dispatcher.Invoke(_main.NotifyInitialUserChangedForAI);
    }

    public SDocument TryGetOpenServiceDocument(string path)
    {
        // The as cast yields null when nothing is open at the path or the open view is not a
        // script dock. Unlike IsOpenDocumentDirty, the path is passed through without expansion.
        ScriptDock scriptDock = _main?.IsViewOpened(path) as ScriptDock;
        return scriptDock?.Document as SDocument;
    }

    public TunDocument TryGetOpenTunnelingDocument(string path)
    {
        TunnelingDock tunnelingDock = _main?.IsViewOpened(path) as TunnelingDock;
        return tunnelingDock?.Document as TunDocument;
    }

    public bool IsOpenDocumentDirty(string path)
    {
        if (_main is null || string.IsNullOrWhiteSpace(path))
            return false;

        // Expands a relative path to a full one before looking up the open view.
        var expandedPath = Path.GetFullPath(path);

        var view = _main.IsViewOpened(expandedPath);
        if (view is null)
            return false;

        return view.Document?.IsDirty == true;
    }

    public IReadOnlyList<AIRenameableDocumentContext> GetRenameableDocuments()
    {
        if (_main is null)
            return Array.Empty<AIRenameableDocumentContext>();

        // Builds the list on the UI thread and returns Main's result unchanged.
        return _main.Dispatcher.CheckAccess()
            ? _main.GetRenameableDocumentsForAI()
            : _main.Dispatcher.Invoke(_main.GetRenameableDocumentsForAI);
    }

    public AIDocumentRenameResult RenameDocument(string path, string newPath)
    {
        // Reports a missing host as a failed result instead of throwing.
        if (_main is null)
            return AIDocumentRenameResult.Failed("The Suite host is unavailable.");

        return _main.Dispatcher.CheckAccess()
            ? _main.RenameDocumentForAI(path, newPath)
            : _main.Dispatcher.Invoke(() => _main.RenameDocumentForAI(path, newPath));
    }

    public void NotifyTagManagersChanged(IReadOnlyCollection<string> tagManagerPaths)
    {
        if (_main is null || tagManagerPaths is null || tagManagerPaths.Count == 0)
            return;

        void Apply()
        {
            // Paths are compared case-insensitively after expansion, so two spellings of the same
            // file differing only in letter case are reloaded once.
            HashSet<string> reloadedPaths = new(StringComparer.OrdinalIgnoreCase);

            foreach (var path in tagManagerPaths)
            {
                if (string.IsNullOrWhiteSpace(path))
                    continue;

                string expandedPath = Path.GetFullPath(path);
                if (!reloadedPaths.Add(expandedPath))
                    continue;

                Editors.IView view = _main.IsViewOpened(expandedPath);
                // An open tag manager with unsaved edits is left alone so the reload does not
                // overwrite them.
                if (view?.Document?.IsDirty == true)
                    continue;

                // Paths whose file no longer exists on disk are skipped.
                if (!File.Exists(expandedPath))
                    continue;

                TDock tDock = view as TDock;
                // The grid selection is captured before the reload so it can be restored
                // afterwards. It is -1 when the view is not a tag dock.
                int selectedIndex = tDock is not null ? tDock.GetSelectedIndex() : -1;

                // The persistent manager is reloaded even when no dock has the file open.
                Kernel.Tag.TagManager.ReloadPersistent(expandedPath, false, null, false);

                // Only files shown in an open tag dock get their view refreshed past this point.
                if (tDock?.Document is not TDocument tDocument)
                    continue;

                tDocument.ReloadManager();
                Kernel.Tag.TagManager manager = tDocument.Manager;
                if (manager is null)
                    continue;

                TView tview = tDock.TViewGrid;
                if (tview is not null)
                    tview.FillView(manager, true);

                // Restores the selection only if it is still in range. For example, index 5 is
                // dropped when the reloaded manager holds 3 tags.
                if (selectedIndex >= 0 && selectedIndex < manager.Tags.Count)
                    tDock.SetSelectedIndex(selectedIndex);

                // Called whether or not the selection was restored.
                tDock.OnSelected();
            }
        }

        if (_main.Dispatcher.CheckAccess())
            Apply();
        else
            _main.Dispatcher.Invoke(Apply);
    }

    public void NotifyTunnelingDocumentsChanged(IReadOnlyCollection<string> tunnelingPaths)
    {
        if (_main is null || tunnelingPaths is null || tunnelingPaths.Count == 0)
            return;

        void Apply()
        {
            // The whole collection is handed to Main, which decides how each tunneling document is
            // reloaded.
            _main.ReloadTunnelingDocumentsForAI(tunnelingPaths);
        }

        if (_main.Dispatcher.CheckAccess())
            Apply();
        else
            _main.Dispatcher.Invoke(Apply);
    }

    public void NotifyLanguageDocumentChanged(string path)
    {
        if (_main is null || string.IsNullOrWhiteSpace(path))
            return;

        void ApplyLanguageDocumentChanged()
        {
            string expandedPath = Path.GetFullPath(path);
            Editors.IView view = _main.IsViewOpened(expandedPath);

            // A dirty open document stops everything, including the global language reset below.
            if (view?.Document?.IsDirty == true)
                return;

            // The shared language document is reset and reloaded even when no language dock is
            // open.
            LanguageEditor.LanguageEditor.ResetLanguageDocument();
            LanguageEditor.LanguageEditor.ReloadLanguageDocument();

            LanguageDock languageDock = view as LanguageEditor.DockableWindows.LanguageDock;

            if (languageDock is null || !File.Exists(expandedPath))
                return;

            // A fresh document read from disk replaces the dock's contents. If it cannot be
            // created as a LanguageDocument, the dock keeps its old document.
            LanguageEditor.LanguageDocument languageDocument = new LanguageEditor.LanguageEditor().CreateDocument(expandedPath) as LanguageEditor.LanguageDocument;

            if (languageDocument is null)
                return;

            languageDock.ReloadDocument(languageDocument);
        }

        if (_main.Dispatcher.CheckAccess())
            ApplyLanguageDocumentChanged();
        else
            _main.Dispatcher.Invoke(ApplyLanguageDocumentChanged);
    }
}
