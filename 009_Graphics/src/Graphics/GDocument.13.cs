/*
 * Manages a graphic document's screen tags. It applies initial tag values from a dictionary,
 * validates item names through a callback attached to every tag item, and runs a tag's on-change
 * script when an event with id 3 arrives. InvokeOnDispatcher reapplies the language on the host
 * window's dispatcher. SetScreenTagsItemsEvents and RemoveScreenTagsItemsEvents work as a pair,
 * attaching and detaching ValidateTagName on the current ScreenTags items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics;

public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler {
    #region Screen tags

    private void InvokeOnDispatcher(string language) {
        // Returns without doing anything when language support is off or the host window or its
        // container is missing; otherwise ApplyLanguage runs synchronously on that dispatcher.
        if (!LanguageHelper.IsLanguageEnabled)
            return;

        var dispatcher = hostWindow is not { Container: not null } ? null : hostWindow.Container.Dispatcher;
        if (dispatcher == null)
            return;

        dispatcher.Invoke(() => ApplyLanguage());
    }

    /// <summary>
    /// Skips a null dictionary and any entry with a null or empty value. The key "_default_"
    /// targets the first tag in ScreenTags.Dic. Unknown keys, or "_default_" when no tags exist,
    /// log a warning and are skipped. Values go through DocLogic, so nothing is set while it is
    /// null.
    /// </summary>
    public void SetInitialScreenTags(Dictionary<string, string> tags) {  
        if (tags == null)
            return;
        foreach (var tag in tags) {
            if (string.IsNullOrEmpty(tag.Value))
                continue;
            if (tag.Key == "_default_") {
                if (ScreenTags.Dic.Count == 0) {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.Producer, string.Format(StringTable.GraphicDoesNotHaveScreenTag, Name, tag.Key));
                    continue;
                }
                // The default tag is whichever key the dictionary enumerates first.
                var key = ScreenTags.Dic.ElementAt(0).Key;
                DocLogic?.setScreenTag(key, tag.Value);
            }
            else
            {
                if (!ScreenTags.Dic.ContainsKey(tag.Key))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.Producer, string.Format(StringTable.GraphicDoesNotHaveScreenTag, Name, tag.Key));
                    continue;
                }
                DocLogic?.setScreenTag(tag.Key, tag.Value);
            }
        }
    }

    public void SetScreenTagsItemsEvents() {
        foreach (var item in ScreenTags.Items)
            item.RegisterAcceptNameValue(ValidateTagName);
    }

    public void RemoveScreenTagsItemsEvents() {
        foreach (var item in ScreenTags.Items)
            item.UnregisterAcceptNameValue(ValidateTagName);
    }

    /// <summary>
    /// Empty names pass. A non-empty name is checked in order: against other items by reference, so
    /// the edited item never conflicts with itself; then against the document name; then against
    /// reserved words. The first failure sets error and returns false; success clears error.
    /// </summary>
    private bool ValidateTagName(ScreenTagItem item, string name, ref string error) {
        if (!string.IsNullOrEmpty(name)) {
            foreach (var screenTagItem in ScreenTags.Items) {
                if (screenTagItem == item)
                    continue;
                if (name == screenTagItem.Name) {
                    error = StringTable.ScreenTagsGrid_AlreadyExists;
                    return false;
                }
            }

            if (!Helpers.NamingHelper.CanUseTagName(Name, name)) {
                error = StringTable.ScreenTagsGrid_SameDocumentName;
                return false;
            }

            ReservedWords s = new();
            if (!s.IsValid(name, false)) {
                error = string.Format(StringTable.Log_InvalidTokenMessage, name);
                return false;
            }
        }

        error = "";
        return true;
    }

    void IEventHandler.ProcessEvent(IEvent ev) {
        string sourceName;
        
        // Only id 3 is handled, and only while this document is subscribed; ev.Info carries the
        // tag name.
        if (ev.Id != 3 || !IsSubscribed)
            return;

        // Nothing runs while the template document's window is cached.
        if (TemplateSecurity is GUserObject gui) {
            var template = gui.TemplateDocument;
            if (template != null) {
                var templateWindow = template.Window;
                if (templateWindow != null && templateWindow.IsCached)
                    return;
            }
        }

        if (!PermissionHandler.CanEditDoAction(TemplateSecurity))
            return;

        if (ev.Info == null)
            return;

        var tagName = ev.Info.ToString();
        var screenTag = FindScreenTag(tagName);
        if (screenTag == null || screenTag.OnChangeScript == null)
            return;
            
        // The script's logical unit is subscribed on first use, bound to this document and the
        // tag's logic id, before it executes.
        if (!screenTag.OnChangeScript.LogicalUnit.IsSubscribed)
            screenTag.OnChangeScript.LogicalUnit.Subscribe(engine, this, screenTag.GetLogicID(screenTag.OnChangeScript.LogicalUnit), true);
        screenTag.OnChangeScript.LogicalUnit.Execute(screenTag.OnChangeScript.LogicalUnit);

        // The script has already run; this tail only writes the debug log, and only for
        // GUserObject templates.
        var f = TemplateSecurity as GUserObject;
        if (f == null)
            return;

        sourceName = f.ParentSecurity is GDocument document ? document.Name : "";

        var log = string.Format(StringTable.Template_OnTagChangedDebugLog, f.Name.Text, sourceName, screenTag.Name);
        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Producer, log);
    }
    #endregion
}
