namespace Graphics {
    using ConfigSuite.ProjectSettings;
    using Kernel;
    using System;
    using System.Linq;
    using Editors;
    using Kernel.Messages;
    using Kernel.Helpers;
    using ConfigSuite.Internationalization;
    using System.Collections.Concurrent;
    using Graphics.Objects;
    using Graphics.Objects.Properties;
    using System.Runtime;

    public partial class GDocument {

        /// <summary>
        /// Called whenever one of the screen-local tags in this Document is changed
        /// </summary>
        public virtual void CompiledObject_ScreenTagChangingDelegate(string screenTagName) {

            // seek local Tag matching the one passed
            ScreenTagItem newCompiledTag = FindScreenTag(screenTagName);
            if (newCompiledTag == null)
                return;
            if (newCompiledTag.OnChangeScript == null || string.IsNullOrEmpty(newCompiledTag.OnChangeScript.Code))
                return;
            // An unreadable or null tag value reads as empty text, so a tag with no value never
            // gets its handler re-bound.
            if (string.IsNullOrEmpty(GetScreenTagValueText(screenTagName)))
                return;
            // A name wrapped in double quotes is treated as a literal, not a tag, so no handler is
            // re-bound for it.
            if (screenTagName.StartsWith("\"") && screenTagName.EndsWith("\""))
                return;

            // Re-binds the stored change handler only; the script is not executed here, and
            // nothing happens when either part of the stored pair is null.
            if (newCompiledTag.OnChangeScriptEvent != null && newCompiledTag.OnChangeScriptEvent.Item2 != null)
                newCompiledTag.OnChangeScriptEvent.Item2.Subscribe(newCompiledTag.OnChangeScriptEvent.Item1, false, false);
        }

        public void ExecuteTemplatesAllOnTagChanged() {
            foreach (IGraphicObject obj in Items) {
                RunTemplatesForObject(obj);
            }
        }

        /// <summary>
        /// Recurses through groups at any depth; objects that are neither templates nor groups are
        /// ignored.
        /// </summary>
        private void RunTemplatesForObject(IGraphicObject obj) {
            if (!(obj is GUserObject templateObj)) {
                if (!(obj is GGrouping gr))
                    return;
                foreach (IGraphicObject go in gr.Children)
                    RunTemplatesForObject(go);
            } else {
                if (!templateObj.IsSubscribed || templateObj.TemplateDocument == null)
                    return;
                // Runs the template's scripts only when the template is subscribed, has a document
                // and is flagged to run at start.
                if (templateObj.RunOnTagChangedScriptOnBeggining.Value)
                    templateObj.TemplateDocument.ExecuteTemplateAllOnTagChanged();
            }
        }

        public void ExecuteTemplateAllOnTagChanged() {
            foreach (ScreenTagItem scrItem in ScreenTags.Items) {
                if (scrItem.OnChangeScript == null || scrItem.OnChangeScript.LogicalUnit == null)
                    continue;
                string value = GetScreenTagValueText(scrItem.Name);
                if (string.IsNullOrEmpty(value))
                    continue;
                // A value wrapped in double quotes is skipped, so its script does not run for it.
                if (value.StartsWith("\"") && value.EndsWith("\""))
                    continue;
                // Subscribes lazily on first run so the script has its engine and logic ID before
                // Execute; units already subscribed are not subscribed again.
                if (!scrItem.OnChangeScript.LogicalUnit.IsSubscribed)
                    scrItem.OnChangeScript.LogicalUnit.Subscribe(engine, this, scrItem.GetLogicID(scrItem.OnChangeScript.LogicalUnit), true);
                scrItem.OnChangeScript.LogicalUnit.Execute(new object[] { scrItem.OnChangeScript.LogicalUnit });

                if (TemplateSecurity is GUserObject globj) {
                    // The parent document's name goes in the log only when the parent is a
                    // GDocument, otherwise it is empty.
                    string debugStr = (globj.ParentSecurity is GDocument ? ((GDocument)(object)globj.ParentSecurity).Name : "");
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Verbose, RuntimeSource.Graphics,
                        string.Format(StringTable.Template_OnTagChangedDebugLog, globj.Name.Text, debugStr, scrItem.Name));
                }
            }
        }

#if false // repeat of GDocument.15.cs FindScreenTag (a screen tag has no Alias)
        private ScreenTagItem getScreenTagByName(string name) {
            ScreenTagItem result = null;
            if (screenTags != null)
                result = screenTags.Items.FirstOrDefault(k => (k.Name.Equals(name) || k.Alias.Equals(name)));
            return result;
        }
#endif

        private string GetScreenTagValueText(string screenTagName) {
            string res;
            // Any exception while reading the value is swallowed and yields empty text.
            try {
                object value = DocLogic?.getScreenTagValue(screenTagName);
                res = (value == null ? string.Empty : value.ToString());
            } catch {
                res = string.Empty;
            }

            return res;
        }

        /// <param name="newValue">The updated value of script</param>
        /// <returns>True if the value can be accepted</returns>
        public bool Title_AcceptExpressionValueEvent(GExpr property, string propertyName, string newValue, ref string m_sError, bool showMessageBox = true) {
            return Editors.Controls.Validation.TagsValidationRules.ValScript(newValue, true, true, true);
        }
    }
}
