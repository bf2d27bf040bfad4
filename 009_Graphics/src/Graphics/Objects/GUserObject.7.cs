using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using DynamicExpresso;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
#if false // repeat of GUserObject.9.cs
        public void UpdateDoclogic(IEngine? e = null, bool activate = true)
        {
            if (TemplateDocument.DocLogic == null)
            {
                return;
            }
            List<ObjectTagItem> tagItems = BuildObjectTagItems();
            if (tagItems == null)
            {
                return;
            }
            foreach (ObjectTagItem tagItem in tagItems)
            {
                var value = tagItem.Value;
                // Names found at index positions are synced as index bindings (true), while names
                // inside an expression are synced as value bindings (false). ProcessEvent tells
                // the two apart by this flag.
                var tagnames = TagManager.GetTagNameAtIndexes(value);
                if (e != null)
                {
                    SyncTagEvents(e, activate, tagItem, tagnames, true);
                }

                bool updateLogic = false;
                // Values starting with '#' are never evaluated as expressions, even when they look
                // like one; they are passed on as a tag reference like '@' values.
                if (!value.StartsWith('#') && IsExpr(value))
                {
                    var tags = TagManager.GetTagsFromString(value);
                    value = EvaluateTagExpression(value, tags);
                    if (value != null && e != null)
                    {
                        SyncTagEvents(e, activate, tagItem, tags, false);
                    }
                }
                else if (value.StartsWith('@') || value.StartsWith('#'))
                {
                    updateLogic = true;
                }
                else
                {
                    // A plain literal is quoted for the logic, so abc becomes "abc", matching the
                    // quoted result of EvaluateTagExpression.
                    value = "\"" + value + "\"";
                }

                // With activate false the loop only unsubscribes and pushes no values; a failed
                // evaluation (null) also skips the push.
                if (!activate || value == null)
                {
                    continue;
                }
                if (value.StartsWith('@') || value.StartsWith('#'))
                {
                    value = value.Substring(1);
                }

                Kernel.Tag.ScriptTagWrapper sw = new ScriptTagWrapper(value);
                if (updateLogic)
                {
                    sw.CheckTagProperty();
                }
                sw.PropType = tagItem.Type;
                TemplateDocument.DocLogic.setScreenTag(tagItem.Name, sw);
            }
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            GDocument doc = TemplateDocument;
            doc?.InitializeCacheFunctions();
        }
#endif

        public override void PauseCacheFunctions()
        {
            base.PauseCacheFunctions();
            GDocument doc = TemplateDocument;
            doc?.PauseCacheFunctions();
        }

#if false // repeat of GUserObject.9.cs
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            if (Children != null)
            {
                // Init values are pushed down to every child as well.
                foreach (var go in Children)
                {
                    go.SetObjectInitValues();
                }
            }
        }

        public override void Subscribe(IEngine e, bool activate)
        {
            // The flag is held only for the duration of the subscribe; the catch does not rethrow,
            // so it is reset even after a failure.
            isLayoutReady = true;
            try
            {
                base.Subscribe(e, activate);
                if (TemplateDocument != null)
                {
                    // The window and security owner are set before the document subscribes, and
                    // the logic is fed only after its objects are subscribed.
                    TemplateDocument.Window = ((ParentDocument != null) ? ParentDocument.Window : null);
                    TemplateDocument.TemplateSecurity = this;
                    TemplateDocument.Subscribe(e, activate);
                    TemplateDocument.SubscribeObjects(e, activate);
                    UpdateDoclogic(e, activate);
                }
            }
            catch (Exception poex)
            {
                string msg = string.Format(StringTable.Template_Subscribe_Error, Name.Text);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.TEMPLATE, msg, poex);
            }
            isLayoutReady = false;
        }
#endif

        private List<KeyValuePair<ITagProperty, IEvent>>? extraTagEvents;

        void SyncTagEvents(IEngine? e, bool activate, ObjectTagItem tagItem, List<string> tagNames, bool isIndexTypes = false)
        {
            foreach (string tagname in tagNames)
            {
                string key = tagname;
                if (key.StartsWith('@'))
                {
                    key = key.Substring(1);
                }
                // A name with no tag property gets no subscription and is skipped without error.
                ITagProperty prop = ViewerTagManager.GetTagProperty(key);
                if (prop != null)
                {
                    IEvent ev;

                    if (activate)
                    {
                        ev = e.CreateEvent(EngEventType.BIND_CHANGE, TagEventType.Asynchronous);
                        ev.Info = tagItem;
                        ev.Aux = isIndexTypes.ToString();
                        ev.Handler = this;
                        prop.Subscribe(ev, activate);

                        if (tagEventMap == null)
                        {
                            tagEventMap = new Dictionary<ITagProperty, IEvent>();
                        }
                        // The first event per tag property is kept in the map; further events for
                        // the same property are kept aside and removed with it on unsubscribe.
                        if (!tagEventMap.ContainsKey(prop))
                        {
                            tagEventMap.Add(prop, ev);
                        }
                        else
                        {
                            extraTagEvents ??= new List<KeyValuePair<ITagProperty, IEvent>>();
                            extraTagEvents.Add(new KeyValuePair<ITagProperty, IEvent>(prop, ev));
                        }
                    }
                    else
                    {
                        if (tagEventMap != null && tagEventMap.ContainsKey(prop))
                        {
                            ev = tagEventMap[prop];
                            prop.Subscribe(ev, activate);
                            tagEventMap.Remove(prop);
                            ev.Dispose();
                            ev = null;
                            if (extraTagEvents != null)
                            {
                                for (int i = extraTagEvents.Count - 1; i >= 0; i--)
                                {
                                    if (Equals(extraTagEvents[i].Key, prop))
                                    {
                                        IEvent extra = extraTagEvents[i].Value;
                                        prop.Subscribe(extra, activate);
                                        extra.Dispose();
                                        extraTagEvents.RemoveAt(i);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

#if false // repeat of GUserObject.9.cs
        public void ProcessEvent(IEvent ev)
        {
            if (ev == null)
            {
                return;
            }
            ObjectTagItem value = ev.Info as ObjectTagItem;

            if (value == null)
            {
                return;
            }

            var realValue = value.Value;

            // Aux holds the flag written by SyncTagEvents; an event whose Aux cannot be parsed is
            // ignored.
            if (!bool.TryParse(ev.Aux, out bool indexType))
            {
                return;
            }
            // Index bindings are blanked and then re-sent as their raw text, without evaluation.
            if (indexType)
            {
                TemplateDocument.DocLogic.setScreenTag(value.Name, string.Empty);
            }
            else
            {
                List<string> tags = TagManager.GetTagsFromString(realValue);
                realValue = EvaluateTagExpression(realValue, tags);
            }
            TemplateDocument.DocLogic.setScreenTag(value.Name, realValue);
        }

        /// <summary>
        /// Tag names in the text are replaced by their values and the result is evaluated. For
        /// example, a text that becomes 1+2 returns "3" with quotes. A null result gives "", and
        /// any failure returns null.
        /// </summary>
        private string EvaluateTagExpression(string a, List<string> tags)
        {
            string retString = string.Empty;
            Interpreter inter;
            try
            {
                string newString = TagManager.UpdateTagsFromString(tags, a, false, false);
                inter = new Interpreter();
                object rValue = inter.Eval(newString, Array.Empty<Parameter>());
                retString = "\"" + rValue?.ToString() + "\"";
            }
            catch (Exception)
            {
                return null;
            }
            return retString;

        }

        public override IGraphicSecurity? ParentSecurity
        {
            get => base.ParentSecurity;
            set
            {
                base.ParentSecurity = value;
                // Each child receives the value read back through the getter, not the raw
                // argument.
                foreach (var go in Children)
                {
                    ((IObjectSecurity)go).ParentSecurity = ParentSecurity;
                }
            }
        }
#endif

    }
}
