/*
 * Connects a user object's template document to the runtime engine by turning each object tag
 * item's value into a script tag wrapper, handing it to the document logic, and subscribing to
 * tag-change events so those values are sent again later. Subscribe prepares the template document
 * and then calls UpdateDoclogic, which uses SetTagEventSubscriptions and EvaluateTagExpression.
 * SetTagEventSubscriptions keeps one event per tag property in eventsByProperty and further events
 * for the same property in extraEventsByProperty, and both are read when deactivating.
 * ProcessEvent receives those events, while Clone, ParentSecurity and SetObjectInitValues carry
 * state over to the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Serialization;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Graphics.Helpers;
using Kernel.Helpers;
using Graphics.Resources;
using Kernel.Tag;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        /// <inheritdoc/>
        public void UpdateDoclogic(IEngine e = null, bool activate = true)
        {
            if (TemplateDocument.DocLogic == null) return;

            List<ObjectTagItem> list = BuildObjectTagItems();
            if (list == null) return;

            foreach (ObjectTagItem pair in list)
            {
                string value = pair.Value;
                bool mandatory;
                List<string> tags;
                ScriptTagWrapper tw;

                // Indexed tags are subscribed with the visibility flag set, and this happens
                // before the '#' check below, so values starting with '#' still get subscriptions
                // even though nothing is sent for them.
                List<string> indexedTags = TagManager.GetTagNameAtIndexes(value);

                if (e != null)
                {
                    SetTagEventSubscriptions(e, activate, pair, indexedTags, true);
                }

                mandatory = false;

                if (value.StartsWith('#')) continue;

                // If evaluation fails, value becomes null, so no expression subscriptions are made
                // and the item is skipped at the activate check.
                if (IsExpr(value))
                {
                    tags = TagManager.GetTagsFromString(value);
                    value = EvaluateTagExpression(value, tags);

                    if (value != null && e != null)
                    {
                        SetTagEventSubscriptions(e, activate, pair, tags, false);
                    }
                }
                else if (value.StartsWith('@'))
                {
                    // An '@' value names a tag directly: the prefix is removed further down and
                    // the wrapper checks its tag property.
                    mandatory = true;
                }
                else
                {
                    // A plain literal is quoted, for example abc becomes "abc", so it reaches the
                    // doc logic as a string.
                    value = "\"" + value + "\"";
                }

                // When deactivating, only the subscription calls above matter and nothing is sent
                // to the doc logic.
                if (!activate || value == null) continue;

                // Quoted and evaluated values begin with a quote, so only mandatory '@' values can
                // still match here.
                if (value.StartsWith('@'))
                {
                    value = value.Substring(1);
                }

                tw = new ScriptTagWrapper(value);

                if (mandatory)
                {
                    tw.CheckTagProperty();
                }

                tw.PropType = pair.Type;
                TemplateDocument.DocLogic.setScreenTag(pair.Name, tw);
            }
        }

        /// <inheritdoc/>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            GDocument document = TemplateDocument;
            if (document != null)
            {
                document.InitializeCacheFunctions();
            }
        }

        /// <inheritdoc/>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (Children != null)
            {
                foreach (IGraphicObject g in Children)
                {
                    g.SetObjectInitValues();
                }
            }
        }

        /// <inheritdoc/>
        public override void Subscribe(IEngine e, bool activate)
        {
            string msg = "";

            // The flag is cleared at the end even when subscription throws, because the catch
            // block only logs.
            isLayoutDirty = true;

            try
            {
                base.Subscribe(e, activate);

                if (TemplateDocument != null)
                {
                    // The template document uses its parent's window, or none if there is no
                    // parent document.
                    TemplateDocument.Window = ParentDocument != null ? ParentDocument.Window : null;

                    TemplateDocument.TemplateSecurity = this;

                    TemplateDocument.Subscribe(e, activate);
                    TemplateDocument.SubscribeObjects(e, activate);

                    // This runs after the document and its objects are subscribed, so the screen
                    // tags are set on a document that is already active.
                    UpdateDoclogic(e, activate);
                }
            }
            catch (Exception ex)
            {
                msg = String.Format(StringTable.Template_Subscribe_Error, Name.Text);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.TemplateObject, msg, ex);
            }

            isLayoutDirty = false;
        }

        /// <summary>
        /// Swaps tag names for their values, evaluates the text with DynamicExpresso, and returns
        /// the result in quotes, for example "1+2" gives "\"3\"", and a null result gives an empty
        /// quoted string. Any exception returns null, which callers use to skip the item.
        /// </summary>
        private string EvaluateTagExpression(string expression, List<string> tags)
        {
            string result = string.Empty;

            try
            {
                string updated = TagManager.UpdateTagsFromString(tags, expression, false, false);

                object v = new DynamicExpresso.Interpreter().Eval(updated);
                result = "\"" + v?.ToString() + "\"";
            }
            catch (Exception)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Holds events for tag properties that already have an event in eventsByProperty, so every
        /// subscription made for a shared tag can be undone together.
        /// </summary>
        private List<KeyValuePair<ITagProperty, IEvent>> extraEventsByProperty;

        /// <summary>
        /// Subscribes or unsubscribes this object to PROPERTIESCHANGED on each named tag. The item
        /// and the visibility flag travel in the event's Info and Aux fields for ProcessEvent to
        /// read.
        /// </summary>
        private void SetTagEventSubscriptions(IEngine e, bool activate, ObjectTagItem tagItem, List<string> tps, bool changeVisibility)
        {
            foreach (string s in tps)
            {
                string tag = s;
                if (tag.StartsWith('@'))
                {
                    tag = tag.Substring(1);
                }

                var t = ViewerTagManager.GetTagProperty(tag, 0, false);

                // Tags with no tag property are skipped.
                if (t == null) { continue; }

                if (activate)
                {
                    var ev = e.CreateEvent(EngEventType.Subscribe, TagEventType.PROPERTIESCHANGED);
                    ev.Info = tagItem;
                    // Stored as "True" or "False" and parsed back with bool.TryParse in
                    // ProcessEvent.
                    ev.Aux = changeVisibility.ToString();
                    ev.Handler = this;

                    t.Subscribe(ev, activate, false);

                    if (eventsByProperty == null)
                    {
                        eventsByProperty = new Dictionary<ITagProperty, IEvent>();
                    }

                    // The first event per tag property is kept in the map; the events of further
                    // parameters using the same tag are kept aside and unsubscribed with it.
                    if(eventsByProperty.ContainsKey(t) == false)
                    {
                        eventsByProperty.Add(t, ev);
                    }
                    else
                    {
                        if (extraEventsByProperty == null)
                        {
                            extraEventsByProperty = new List<KeyValuePair<ITagProperty, IEvent>>();
                        }
                        extraEventsByProperty.Add(new KeyValuePair<ITagProperty, IEvent>(t, ev));
                    }
                }
                else
                {
                    // Extra events are released only when the tag property also has an entry in
                    // the main map.
                    if (eventsByProperty != null && eventsByProperty.ContainsKey(t))
                    {
                        var ev = eventsByProperty[t];
                        t.Subscribe(ev, activate, false);
                        eventsByProperty.Remove(t);
                        ev.Dispose();
                        ev = null;

                        if (extraEventsByProperty != null)
                        {
                            // The loop runs backwards so that RemoveAt does not shift entries that
                            // have not been checked yet.
                            for (int i = extraEventsByProperty.Count - 1; i >= 0; i--)
                            {
                                if (Equals(extraEventsByProperty[i].Key, t))
                                {
                                    t.Subscribe(extraEventsByProperty[i].Value, activate, false);
                                    extraEventsByProperty[i].Value.Dispose();
                                    extraEventsByProperty.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
        }

        #region IEventHandler

        /// <inheritdoc/>
        public void ProcessEvent(IEvent ev)
        {
            if (ev == null) return;

            ObjectTagItem info = ev.Info as ObjectTagItem;
            if (info == null) return;

            string value = info.Value;

            bool changeVisibility;

            // Events whose Aux does not parse as a boolean are ignored.
            if (!bool.TryParse(ev.Aux, out changeVisibility))
                return;

            if (changeVisibility)
            {
                // For an indexed tag, the screen tag is first cleared with an empty wrapper and
                // then set to the raw item value, which is not evaluated.
                TemplateDocument.DocLogic.setScreenTag(info.Name, (ScriptTagWrapper)string.Empty);
            }
            else
            {
                var tags = TagManager.GetTagsFromString(value);
                // Expression items are evaluated again, and a failed evaluation passes null on to
                // setScreenTag.
                value = EvaluateTagExpression(value, tags);
            }

            TemplateDocument.DocLogic.setScreenTag(info.Name, (ScriptTagWrapper)value);
        }

        public override IGraphicSecurity ParentSecurity
        {
            get
            {
                return base.ParentSecurity;
            }
            set
            {
                base.ParentSecurity = value;

                // Each child takes this object's resulting ParentSecurity value, not the value
                // passed in.
                foreach (IGraphicObject g in Children)
                {
                    g.ParentSecurity = this.ParentSecurity;
                }
                
            }
        }

        #endregion

        /// <inheritdoc/>
        public override object Clone()
        {
            GUserObject g = (GUserObject)base.Clone();

            // Template info and children are cloned one by one so that the copy shares no child
            // objects with the original.
            g.TemplateParentInfo = this.TemplateParentInfo.Clone() as GTemplateParent;

            foreach (IGraphicObject child in childObjects)
                g.Children.Add(child.Clone() as IGraphicObject);

            // The copy's tag dictionary is rebuilt from this object's items and bound to the copy.
            g.ObjectTags.ResetDic(ObjectTags.Items.ToList(), g, false);

            g.Background = this.Background.Clone() as GPropBrush;
            g.Stretch = this.Stretch.Clone() as GPropCombo;
            g.RunOnTagChangedScriptOnBeggining = this.RunOnTagChangedScriptOnBeggining.Clone() as GPropBool;

            // The canvas size is computed after the children and Stretch have been set on the
            // copy.
            g.SetCanvasSize();

            return g;
        }

        /// <inheritdoc/>
        public override Size getMinimumSize()
        {
            // The minimum size is a fixed 1 by 1.
            return new Size(1, 1);
        }

        /// <inheritdoc/>
        public override string getIndex()
        {
            return "UserObject.html";
        }
    }
}
