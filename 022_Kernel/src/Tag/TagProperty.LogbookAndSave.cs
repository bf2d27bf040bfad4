/*
 * Handles the side effects of a tag property change: forwarding it to the other CPU in a redundant
 * runtime, writing a debug entry to the runtime logger, saving the owning tag tree, and moving
 * event subscriptions between properties. The logbook path reads EngineInfo lazily from the
 * _getEngineName delegate and formats it into the message. It then clears EngineInfo, so the next
 * logged change fetches fresh info. Saving climbs from the tag's parent manager to the root, and
 * it saves only when this property is the one the tag exposes for the index being handled. Event
 * copying takes a locked snapshot of the source's events before any subscriptions are changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using ServiceCommonTypes.Tags;

namespace Kernel.Tag
{
    /// <summary>
    /// TagProperty: Holds things specific to Kernel usage that are considered to
    /// be private details of the TagManager object.  Prevents bloat in the
    /// Tag object.
    /// </summary>
    public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable
    {
        /// <summary>
        /// Forward this property to the other CPU when the application runs redundantly.
        /// Properties of system tags and properties with index 3 are not forwarded.
        /// </summary>
        private void CheckAbstractTag()
        {
            // Forwarding happens only in runtime, outside the viewer tag manager, and when a
            // project setting exists with redundancy on. The null check comes first, so reading
            // IsAppRedundant cannot hit a null setting.
            if (Program.IsRuntime && !ViewerTagManager.IsRunning && ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
            {
                if (Index != 3)
                {
                    // Only AbstractTag instances with a parent manager are forwarded. A property
                    // whose tag is a TagKey, or whose tag has no parent, stays local.
                    if (Tag is AbstractTag tag)
                    {
                        if (tag.Parent != null)
                        {
                            // Only the immediate parent's name is compared here, whereas
                            // SaveManager checks the root manager's AtomicName.
                            if (tag.Parent.Name != "SystemTags")
                            {
                                TagManager.SendToOtherCPU(this);
                            }
                        }
                    }
                }
            }
        }

        public EngineInfo EngineInfo
        {
            get
            {
                // The delegate is called only while the cached value is null, so after
                // Write2Logbook resets it the next read asks the delegate again. With no delegate,
                // null is returned.
                if (_engineInfo == null)
                {
                    if (_getEngineName != null)
                    {
                        _engineInfo = _getEngineName();
                    }
                }
                return _engineInfo;
            }
            set
            {
                _engineInfo = value;
            }
        }

        /// <summary>
        /// TagName.
        /// </summary>
        private string TagName
        {
            get
            {
                // For a nested name such as "Area/Line1/Temp" the message shows only "Temp". A
                // TagKey uses its Name unchanged, and anything else yields an empty string.
                if (Tag is ITag tag && tag.Name != null)
                {
                    // Just show the last portion of the name (if it's a nested tag name), the rest of it is redundant for the message.
                    return tag.Name.ValueString.Split("/").Last();
                }
                if (Tag is TagKey key)
                {
                    return key.Name;
                }
                return "";
            }
        }

        private void SendMessage()
        {
            string oldValue = "";
            string newValue = "";

            // With no engine info both strings stay empty and the message is still logged.
            if (EngineInfo != null)
            {
                if (EngineInfo.Engine != null)
                {
                    oldValue = EngineInfo.Engine.TrueEngineName;
                }
                if (!String.IsNullOrEmpty(EngineInfo.Info))
                {
                    // An Info of "manual" becomes ": 'manual'", so the quoting is already built
                    // when the format string receives it, and an empty Info adds nothing.
                    newValue = ": '" + EngineInfo.Info + "'";
                }
            }

            // The arguments fill the format string in order: the short tag name, the current
            // _value, the engine name, then the quoted info suffix.
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Tags, string.Format(StringTable.RuntimeLogger_TagChanged, 
                TagName, _value, oldValue, newValue));
        }

        private void Write2Logbook()
        {
            // Each guard returns before any logger setting is read, so only property index 0 of a
            // tag with engine info can be logged.
            if (!Program.IsRuntime) return;

            if (_propIndex != 0) return;

            if (EngineInfo == null) return;

            // Changes reported by the "AppClient" engine are skipped here.
            if (EngineInfo.Engine != null && EngineInfo.Engine.EngineName == "AppClient")
            {
                return; // do not enter tags coming from a remote device (they are logged at their corresponding origin)
            }

            // The tag must be enabled through either the all-sources or the tags-source switch. It
            // must also appear in the configured tag list, matched case-insensitively against the
            // short TagName.
            if ((ProjectSettingsHandler.RuntimeLoggerSourceAll || ProjectSettingsHandler.RuntimeLoggerSourceTags) &&
                ProjectSettingsHandler.RuntimeLoggerSourceTagsConfigured.Contains(TagName, StringComparer.OrdinalIgnoreCase))
            {
                SendMessage();
                // Clearing the cached info after logging makes the getter query the delegate again
                // for the next change.
                EngineInfo = null;
            }
        }

        /// <summary>
        /// Save tag changes through the topmost parent of the tag
        /// </summary>
        /// <param name="isRuntime">isRuntime</param>
        public void SaveManager(bool isRuntime)
        {
            if (Tag is AbstractTag tag && isRuntime)
            {
                TagManager manager = tag.Parent;
                if (manager == null)
                {
                    return;
                }

                // Climbs to the topmost manager so the save runs from the root of the tree, and so
                // system tags are recognised by the root's name even when nested.
                while (manager.GetParent() != null)
                {
                    manager = manager.GetParent();
                }

                if (manager.AtomicName == "SystemTags")
                {
                    return;
                }

                // Only indexes 2, 5, 7, 9, 10 and 11 can trigger a save, and any other index saves
                // nothing. Each case saves only when the tag's matching property equals this
                // instance; for 9 to 11 the tag must also be ITagNumeric.
                switch (Index)
                {
                    case 2:
                        ITag iTag = tag;
                        if (iTag.Description.Equals(this))
                        {
                            manager.Save();
                        }
                        return;
                    case 5:
                        ITag iTagRetentive = tag;
                        if (iTagRetentive.RetentiveValue.Equals(this))
                        {
                            manager.Save();
                        }
                        return;
                    case 7:
                        ITag iTagInitialValue = tag;
                        if (iTagInitialValue.InitialValue.Equals(this))
                        {
                            manager.Save();
                        }
                        return;
                    case 9:
                        ITagNumeric iTagNumericMin = tag as ITagNumeric;
                        if (iTagNumericMin != null && iTagNumericMin.MinValue.Equals(this))
                        {
                            manager.Save();
                        }
                        return;
                    case 10:
                        ITagNumeric iTagNumericMax = tag as ITagNumeric;
                        if (iTagNumericMax != null && iTagNumericMax.MaxValue.Equals(this))
                        {
                            manager.Save();
                        }
                        return;
                    case 11:
                        ITagNumeric iTagNumericEng = tag as ITagNumeric;
                        if (iTagNumericEng != null && iTagNumericEng.EngUnits.Equals(this))
                        {
                            manager.Save();
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// Get a copy of the event list of this tagProperty.
        /// </summary>
        private List<IEvent> GetEvents()
        {
            // Copying under the lock gives callers a list they can walk while this property's own
            // list changes. A null list yields an empty list, never null.
            lock (this)
            {
                List<IEvent> events = new List<IEvent>();
                if (_events == null)
                {
                    return events;
                }
                for (int x = 0; x < _events.Count; x++)
                {
                    events.Add(_events[x]);
                }
                return events;
            }
        }

        /// <summary>
        /// Copy the source tagProperty's Events to this tagProperty.
        /// </summary>
        /// <param name="source">source</param>
        public void CopyEvents(ITagProperty source)
        {
            lock (this)
            {
                // The snapshot is taken first, under the source's own lock, so the loops below do
                // not walk the source's live list while subscriptions change.
                List<IEvent> getEvents = ((TagProperty)source).GetEvents();

                if (_events != null)
                {
                    // Unsubscribe and dispose the existing events.
                    for (int x = 0; x < _events.Count; x++)
                    {
                        IEvent subscribedEvent = _events[x];
                        // Each existing event is detached and then disposed, so none stays
                        // subscribed after the list is dropped.
                        Subscribe(subscribedEvent, false, false);
                        subscribedEvent.Dispose();
                    }

                    // Null out the current event list
                    _events.Clear();
                    _events = null;
                }
                
                // Subscribe the new events.
                for (int x = 0; x < getEvents.Count; x++)
                {
                    IEvent subscribedEvent = getEvents[x];
                    // Tag events are retargeted to this property's tag before they are attached
                    // here.
                    if (subscribedEvent is ITagEvent)
                    {
                        ((ITagEvent)subscribedEvent).Tag = _tag;
                    }
                    // Each event is detached from the source and then attached here, so it moves
                    // rather than being shared by both properties.
                    source.Subscribe(subscribedEvent, false, false);
                    Subscribe(subscribedEvent, true, false);
                }
            }
        }
    }
}
