using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Editors;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
#if false // repeat of GDocument.13.cs
        /// <summary>
        /// Applies caller-supplied initial values to this screen's tags, keyed by screen-tag name.
        /// A null dictionary does nothing, and entries with a null or empty value are skipped, so
        /// an empty value never clears a tag.
        /// </summary>
        public void SetInitialScreenTags(Dictionary<string, string> tags)
        {
            if (tags != null)
            {
                foreach (var tag in tags)
                {
                    if (!string.IsNullOrEmpty(tag.Value))
                    {
                        // The key "_default_" targets the first entry of ScreenTags.Dic rather
                        // than a tag of that name. With no screen tags it only logs a warning.
                        if (tag.Key == "_default_")
                        {
                            if (ScreenTags.Dic.Count > 0)
                            {
                                string fTag = ScreenTags.Dic.ElementAt(0).Key;
                                // Nothing is set when DocLogic is null, and no warning is logged
                                // in that case.
                                DocLogic?.setScreenTag(fTag, tag.Value);
                            }
                            else
                            {
                                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Script, string.Format(StringTable.GraphicDoesNotHaveScreenTag, Name, tag.Key));
                            }
                        }
                        else
                        {
                            if (ScreenTags.Dic.ContainsKey(tag.Key))
                            {
                                DocLogic?.setScreenTag(tag.Key, tag.Value);
                            }
                            else
                            {
                                // Unknown names are logged as warnings and the loop continues, so
                                // one bad key does not stop the remaining values from being
                                // applied.
                                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Script, string.Format(StringTable.GraphicDoesNotHaveScreenTag, Name, tag.Key));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hooks ValidateScreenTagName into every current screen tag so renames are checked. Items
        /// added after this call are not hooked, and RemoveScreenTagsItemsEvents undoes only what
        /// this registered.
        /// </summary>
        public void SetScreenTagsItemsEvents()
        {
            foreach (var i in ScreenTags.Items)
            {
                i.RegisterAcceptNameValue(ValidateScreenTagName);
            }
        }

        public void RemoveScreenTagsItemsEvents()
        {
            foreach (var i in ScreenTags.Items)
            {
                i.UnregisterAcceptNameValue(ValidateScreenTagName);
            }
        }
#endif

        /// <summary>
        /// Returns false with a user message for a duplicate name, a clash with the document name,
        /// or a reserved word. Checks run in that order and the first failure wins. An empty or
        /// null name is accepted.
        /// </summary>
        private bool ValidateScreenTagName(ScreenTagItem i, string name, ref string message)
        {
            if (!string.IsNullOrEmpty(name))
            {
                foreach (ScreenTagItem itm in ScreenTags.Items)
                {
                    // The comparison is by reference, so the item being renamed is skipped and
                    // keeping its own name is not a duplicate. Name matching is case-sensitive.
                    if (itm != i)
                    {
                        if (name == itm.Name)
                        {
                            message = StringTable.ScreenTagsGrid_AlreadyExists;
                            return false;
                        }
                    }
                }

                if (false == NamingHelper.CanUseTagName(this.Name, name))
                {
                    message = StringTable.ScreenTagsGrid_SameDocumentName;
                    return false;
                }

                ReservedWords w = new ReservedWords();
                if (!w.IsValid(name, false))
                {
                    message = string.Format(StringTable.Log_InvalidTokenMessage,name);
                    return false;
                }
            }

            message = "";
            return true;
        }

#if false // repeat of GDocument.13.cs
        /// <summary>
        /// Handles the Reset-id events built in CompiledObject_ScreenTagChangedDelegate, where
        /// ev.Info holds the screen-tag name.
        /// </summary>
        void IEventHandler.ProcessEvent(IEvent ev)
        {
            if (IsSubscribed)
            {
                if (ev.Id == (int)TagEventType.Reset)
                {
                    GUserObject tmp = TemplateSecurity as GUserObject;
                    if (tmp != null)
                    {
                        GDocument res = tmp.TemplateDocument;
                        if (res != null)
                        {
                            IGWindow w = res.Window;
                            if (w != null)
                            {
                                // When the template document's window is cached, no on-change
                                // script runs for the event.
                                if (w.IsCached)
                                {
                                    return;
                                }
                            }
                        }
                    }

                    if (PermissionHandler.CanEditDoAction(TemplateSecurity))
                    {
                        if (ev.Info != null)
                        {
                            string tokenName = ev.Info.ToString();
                            ScreenTagItem sTag = GetScreenTagItemByName(tokenName);
                            if (sTag != null)
                            {
                                if (sTag.OnChangeScript != null)
                                {
                                    // The logical unit is subscribed lazily on first use so it has
                                    // an engine and logic ID before Execute. It is not
                                    // re-subscribed on later events.
                                    if (!sTag.OnChangeScript.LogicalUnit.IsSubscribed)
                                    {
                                        sTag.OnChangeScript.LogicalUnit.Subscribe(engine, this, sTag.GetLogicID(sTag.OnChangeScript.LogicalUnit),true);
                                    }
                                    sTag.OnChangeScript.LogicalUnit.Execute(new object[] { sTag.OnChangeScript.LogicalUnit });

                                    if (TemplateSecurity is GUserObject)
                                    {
                                        GUserObject tempDoc = TemplateSecurity as GUserObject;
                                        string tempDocName = string.Empty;
                                        if (tempDoc.ParentSecurity is GDocument)
                                        {
                                            tempDocName = ((GDocument)tempDoc.ParentSecurity).Name;
                                        }

                                        // The parent name stays empty when the user object's
                                        // parent is not a GDocument.
                                        RuntimeLogger.Log(MessageSeverity.Verbose, RuntimeSource.Script,string.Format(StringTable.Template_OnTagChangedDebugLog,tempDoc.Name.Text,tempDocName, sTag.Name));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
#endif

        /// <summary>
        /// Only for user objects: subscribes the screen tag's on-change script to the process tag
        /// named by the screen tag's value. Screen tags without a script, or with empty script
        /// code, are ignored.
        /// </summary>
        public virtual void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            if (IsUserObject)
            {
                ScreenTagItem sTag = FindScreenTag(screenTagName);
                if (sTag != null)
                {
                    if (sTag.OnChangeScript != null)
                    {
                        if (!string.IsNullOrEmpty(sTag.OnChangeScript.Code))
                        {
                            string tagName = GetScreenTagValueText(screenTagName);
                            if (!string.IsNullOrEmpty(tagName))
                            {
                                // Names wrapped in double quotes are not subscribed.
                                if (screenTagName.StartsWith("\"") && screenTagName.EndsWith("\""))
                                {
                                    return;
                                }

                                // Any failure during lookup or subscription is swallowed, so the
                                // script is silently left unsubscribed.
                                try
                                {
                                    ITagProperty tagProperty = null;
                                    IEvent ev;

                                    // A leading '@' is stripped before lookup, so "@Tank1"
                                    // resolves as "Tank1".
                                    if (tagName.StartsWith('@'))
                                    {
                                        tagName = tagName.Substring(1);
                                    }
                                    tagProperty = ViewerTagManager.GetTagProperty(tagName, false);

                                    if (null != tagProperty)
                                    {
                                        // The event is created as ValueChanged but its Id is
                                        // overwritten with Reset, which is the id ProcessEvent
                                        // tests for. Info carries the screen-tag name back to
                                        // ProcessEvent.
                                        ev = new SimpleTagEvent(engine, TagEventType.Asynchronous);
                                        ev.Info = sTag.Name;
                                        ev.Id = (int)TagEventType.PROPERTIESCHANGED;
                                        ev.Handler = this;
                                        tagProperty.Subscribe(ev, true, false);
                                        // The event and tag property are stored on the screen tag,
                                        // keeping this subscription reachable from it.
                                        sTag.OnChangeScriptEvent = new Tuple<IEvent, ITagProperty>(ev, tagProperty);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
    }

}
