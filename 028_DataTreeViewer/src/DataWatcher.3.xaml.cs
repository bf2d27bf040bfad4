/*
 * Rebuilds the live tag subscriptions behind one row of the watcher tree and sets the row's
 * displayed value. UpdateTag reads the row's RowStruct and handles a few cases first. A missing or
 * "Error" value is blanked, a system tag is blanked, and a viewer tag gets a fixed label; none of
 * these subscribe anything. Otherwise it resolves the row's full tag name, then unsubscribes and
 * disposes every event the row already holds. It then creates new DataWatcher events with this
 * control as handler, picking the tag properties to watch by the row's type. It ends by refreshing
 * the tree and syncing the system-tags toggle, and it logs any exception instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using Kernel.Helpers;
using Aga.Controls.Tree;
using System.Windows.Controls;

using Kernel.Tag;
using Kernel.Messages;
using Kernel.Engine;
using ServiceCommonTypes.Tags;
using WPFHelpers.Converters;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, IEventHandler
    {
        public void UpdateTag(int row)
        {
            try
            {
                // A negative row index is ignored without any refresh or logging.
                if (row >= 0)
                {
                    //0. pega propriedade da linha
                    var property = (RowStruct)tree.Rows[row].Tag;
                    String tagName = property.tagName.Replace("@", "");

                    // This return happens before the cancellation step, so any events the row
                    // already has are left as they are.
                    if (property.value == null || property.value.Equals("Error"))
                    {
                        property.value = "";
                        return;
                    }

                    //---------------------------System Tags-------------------------------//
                    if (property.tagName != null)
                    {
                        foreach (string sysTag in TagManager.ViewerSystemTags)
                        {
                            // System tag names match case-insensitively, so "@abc" and "ABC" both
                            // match a system tag named "Abc".
                            if (sysTag.Equals(tagName, StringComparison.OrdinalIgnoreCase))
                            {
                                property.value = "";
                                return;
                            }
                        }
                    }

                    // Viewer tags only get a label here, with no runtime subscription.
                    if (ViewerTagManager.IsViewerTag(tagName))
                    {
                        property.value = "Viewer Tag Scope";
                        return;
                    }

                    tagName = property.tagName;
                    // Property rows and names starting with "." or "[" are fragments of a longer
                    // path, so the full name is built from the tree row. The tagFullName field is
                    // reset before that call.
                    if (property.isProp || tagName.StartsWith(".") || tagName.StartsWith("["))
                    {
                        tagFullName = "";
                        tagName = BuildTagFullName(tree.Rows[row]);
                    }
                    // This drops the first character, which turns "@Tank.Level" into "Tank.Level".
                    if (tagName.Contains("@"))
                        tagName = tagName.Substring(1);
                    String formattedName = TagKey.FormatTagName(tagName);

                    //cancela calculo(evento) anterior da linha de propriedade ou tag
                    if (property.tagEvent != null && property.tagEvent.Count > 0)
                    {
                        // Each old event is unsubscribed from the same kind of property it was
                        // subscribed to: the dynamic vector size for vector rows, or the plain tag
                        // property otherwise. Subscribe is called with false where creation passes
                        // true, and only while the runtime is running.
                        for (int i = 0; i < property.tagEvent.Count; i++)
                        {
                            ITagEvent oldEvent = property.tagEvent[i];
                            ITagProperty oldProperty = null;
                            try
                            {
                                if (property.rowType == RowStructType.VectorItem)
                                    oldProperty = ViewerTagManager.GetDynamicVectorSize(oldEvent.Tag.ToString());
                                else
                                    oldProperty = ViewerTagManager.GetTagProperty(oldEvent.Tag.ToString(), false);

                                if (oldProperty != null && IsRuntimeRunning())
                                    oldProperty.Subscribe(oldEvent, false, false);
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged per event, so the remaining events are still
                                // processed and this event is still disposed.
                                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.TagFactory, "Data Watcher - Tag Update -- ", ex);
                            }
                            oldEvent.Dispose();
                        }
                        // The list is emptied and then set to null. Each branch below that
                        // subscribes assigns a new list.
                        property.tagEvent.Clear();
                        property.tagEvent = null;
                    }

                    ITagEvent ev;

                    //------------------------------Expressoes--------------------------------//
                    if (property.rowType == RowStructType.Expression)
                    {
                        // Expression rows get one event per tag referenced in the expression, and
                        // all of them go into the same list.
                        if (property.expressionTags != null)
                        {
                            property.tagEvent = new List<ITagEvent>();
                            foreach (string expressionTag in property.expressionTags)
                            {
                                String expressionTagName;
                                if (expressionTag.StartsWith("@"))
                                    expressionTagName = expressionTag.Substring(1);
                                else
                                    expressionTagName = expressionTag;
                                String formattedExpressionTag = TagKey.FormatTagName(expressionTagName);

                                // The returned properties are read at index 0. Indexes 3 and 4
                                // are optional, as in the tag branch.
                                var expressionProperties = ViewerTagManager.GetTagProperties(formattedExpressionTag, modeCodes.ToList());
                                ITagProperty expressionProperty = expressionProperties[0];
                                expressionProperties.TryGetValue(3, out _);
                                expressionProperties.TryGetValue(4, out _);

                                // Every event carries the RowStruct in Info and this control as
                                // Handler, so a notification can be routed back to its row.
                                ev = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                                ev.Info = property;
                                ev.Handler = this;
                                ev.Tag = expressionProperty.Tag;
                                expressionProperty.Subscribe(ev, true, false);
                                property.tagEvent.Add(ev);
                            }
                        }
                    }
                    else
                    {
                        // A row with no tag object stops here, so no tree refresh or toggle sync
                        // happens.
                        if (property.tag == null)
                            return;

                        if (property.rowType == RowStructType.Tag)
                        {
                            property.tagEvent = new List<ITagEvent>();
                            // The returned properties are keyed by index: 0 is the tag itself, 3
                            // and 4 are optional extra properties, and any other key is ignored.
                            var dict = ViewerTagManager.GetTagProperties(formattedName, modeCodes.ToList());
                            ITagProperty tagTreeProp = null;
                            ITagProperty tagProp = null;
                            ITagProperty tagPropRef = null;
                            foreach (var item in dict)
                            {
                                int indexProp = item.Key;
                                if (indexProp == 0)
                                    tagTreeProp = item.Value;
                                else if (indexProp == 3)
                                    tagProp = item.Value;
                                else if (indexProp == 4)
                                    tagPropRef = item.Value;
                            }

                            // Without an index-0 property the row keeps its old value, but the
                            // events for indexes 3 and 4 are still created.
                            if (tagTreeProp != null)
                            {
                                ev = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                                ev.Info = property;
                                ev.Handler = this;
                                ev.Tag = tagTreeProp.Tag;
                                tagTreeProp.Subscribe(ev, true, false);
                                property.tagEvent.Add(ev);

                                //propriedades da tag informada - tipo, script
                                EnumTagType unitType = tagTreeProp.Type;
                                // The row's value is set straight away from the property's current
                                // value. Float tags go through ExponentialToDoubleConverter using
                                // the current thread's culture, and every other type shows
                                // ValueScript cast to string.
                                if (unitType.Equals(EnumTagType.Float))
                                {
                                    ExponentialToDoubleConverter eTD = new ExponentialToDoubleConverter();
                                    property.value = eTD.Convert(tagTreeProp.ValueReal,
                                                typeof(double), null,
                                                Thread.CurrentThread.CurrentCulture).ToString();
                                }
                                else
                                {
                                    property.value = (string)tagTreeProp.ValueScript;
                                }
                            }

                            // Indexes 3 and 4 are subscribed the same way as index 0, but they do
                            // not change the displayed value.
                            if (tagProp != null)
                            {
                                ev = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                                ev.Info = property;
                                ev.Handler = this;
                                ev.Tag = tagProp.Tag;
                                tagProp.Subscribe(ev, true, false);
                                property.tagEvent.Add(ev);
                            }

                            if (tagPropRef != null)
                            {
                                ev = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                                ev.Info = property;
                                ev.Handler = this;
                                ev.Tag = tagPropRef.Tag;
                                tagPropRef.Subscribe(ev, true, false);
                                property.tagEvent.Add(ev);
                            }
                        }
                        else if (property.rowType == RowStructType.VectorItem)
                        {
                            property.tagEvent = new List<ITagEvent>();
                            // Vector item rows watch the vector's dynamic size rather than the tag
                            // value.
                            ITagProperty vectorSize = ViewerTagManager.GetDynamicVectorSize(formattedName);

                            ev = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                            ev.Info = property;
                            ev.Handler = this;
                            // When no size property is found, the event is neither subscribed nor
                            // stored, and the row's list stays empty.
                            if (vectorSize != null)
                            {
                                ev.Tag = vectorSize.Tag;
                                vectorSize.Subscribe(ev, true, false);
                                property.tagEvent.Add(ev);
                            }
                        }
                        //------------------------------Propriedades das tags---------------------------//
                        else if (property.rowType == RowStructType.Properties)
                        {
                            // Names that do not yet contain ";" are first converted by
                            // GetPropertyFromName into the form that contains one.
                            if (!formattedName.Contains(";"))
                                formattedName = ViewerTagManager.GetPropertyFromName(formattedName);

                            property.tagEvent = new List<ITagEvent>();
                            // For a dotted name, the segment after the last "." is removed and the
                            // part from the last ";" onward is put back, so "Tank.Level;Max"
                            // becomes "Tank;Max".
                            if (formattedName.Contains('.'))
                            {
                                String supTagProp = formattedName.Substring(formattedName.LastIndexOf(';'));
                                formattedName = formattedName.Substring(0, formattedName.LastIndexOf('.'));
                                formattedName += supTagProp;
                            }

                            try
                            {
                                // The lookup is done without the flag the tag branch does not
                                // pass, and a null result simply leaves the row with no event.
                                ITagProperty tagProperty = ViewerTagManager.GetTagProperty(formattedName, false);
                                if (tagProperty != null)
                                {
                                    ev = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                                    ev.Info = property;
                                    ev.Handler = this;
                                    ev.Tag = tagProperty.Tag;
                                    tagProperty.Subscribe(ev, true, false);
                                    property.tagEvent.Add(ev);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors here are logged locally, so the tree refresh and toggle
                                // sync below still run.
                                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.TagFactory, "Data Watcher Tag Update -- ", ex);
                            }
                        }
                    }

                    // Refreshing after the subscriptions lets the tree show the value set above,
                    // and the toggle sync runs on every path that reaches this point.
                    tree.RefreshItens();
                    SyncSystemTagsToggle();
                }
            }
            catch (Exception ex)
            {
                // Anything that escapes the inner handlers, including failed name or property
                // lookups, is logged here and UpdateTag returns normally.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
            }
        }
    }

}
