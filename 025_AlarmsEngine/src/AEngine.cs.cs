/*
 * Runs the alarm side of the runtime: on start it loads every alarm configuration document into
 * the alarm manager, registers history retention with a timed remover, attaches tag-group
 * notifications, and then walks all runtime tags to subscribe an alarm event on each enabled alarm
 * property. Property changes come back through OnEvent, which forwards them to the alarm manager.
 * Configuration changes arrive through callbacks registered with the alarm utilities and the tag
 * manager; these merge monitored fields into the alarm document, reload the item and resubscribe.
 * The subscription dictionary is shared state that Stopping uses to unsubscribe every event. The
 * document cache is shared state that loading, config updates and history queries each clear or
 * refill. Event and alarm history queries are answered from files (one read per calendar day) or
 * from the database, then trimmed to the requested time window.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using AlarmsEditor;
using Editors;
using GrpcService.Services;
using Kernel.Engine;
using TagsGroupEditor.Util;
using AlarmsEditor.Util;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Alarm;
using System.Threading.Tasks;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace AlarmsEngine
{
    /// <summary>
    /// Engine that overrides the base lifecycle hooks (Starting, Reloading, Stopping, ProcessTasks,
    /// OnEvent). The constructor registers query callbacks before any start, so history can be
    /// queried even when no documents have been loaded.
    /// </summary>
    public class AEngine : AbstractEngine
    {        
        #region Private Fields
      
        /// <summary>
        /// Created once in the constructor and never replaced; it holds the active alarm items, the
        /// monitored fields per tag, the group lookup and the alarm history storage.
        /// </summary>
        private AlarmManager m_oAlarmManager;
        /// <summary>
        /// Holds the event history settings copied from project settings in Starting, and answers
        /// every event read, write and oldest-event query.
        /// </summary>
        private EventsManager m_oEventsManager;
        /// <summary>
        /// Receives each history file or table together with its days to keep. Starting starts it,
        /// Reloading restarts it and Stopping stops it.
        /// </summary>
        private TimedTagRemover m_oTimedTagRemover;       
        // Dictionary that stores AlarmEvent that is the event subscribed with the tag changes so 
        // it could unsubscribed in the same conditions that were subscribed        
        private Dictionary<ITagProperty, ITagEvent> m_dictionaryITagProperty;
        // Reference time for the oldest event check
        private DateTime? m_oLastOldestEventCheckTime;
        // asynch task for consuming redundancy files (alarm and event history)
        private Task m_oRedundancyTask;

        /// <summary>
        /// Alarm documents keyed by name. UpdateAlarmConfig fills it lazily; LoadAlarmDocuments and
        /// getAlarmHistoryItems clear it; Stopping sets it to null. Every user therefore re-creates
        /// it when it finds it null.
        /// </summary>
        private ConcurrentDictionary<string, ADocument> m_dicAlarmDocs;
        /// <summary>
        /// Read-only access to the alarm manager created in the constructor.
        /// </summary>
        public AlarmManager AlarmManager => m_oAlarmManager;
        /// <summary>
        /// Read-only access to the events manager created in the constructor.
        /// </summary>
        public EventsManager EventsManager => m_oEventsManager;
        #endregion

        #region Private Methods
        /// <summary>
        /// Reset alarms documents
        /// </summary>
        private void LoadAlarmDocuments()
        {
            // Every document the alarm editor can load is read here. Each document is treated as
            // an ADocument whose items are registered one by one.
            IList<Editors.IDocument> oList = new AEditor().LoadAllDocuments();
            IEnumerator<IDocument> iEnum = oList.GetEnumerator();
            ADocument oDoc;
            try
            {
                // The enumerator is walked by hand so the finally block can dispose it even when
                // LoadConfig or DeleteConfigTag throws.
                while (iEnum.MoveNext())
                {
                    oDoc = iEnum.Current as ADocument;

                    foreach (AlarmItem item in oDoc.Alarms)
                    {
                        if (item == null)
                            continue;

                        // With activate true, LoadConfig first removes any earlier registration of
                        // the item, then adds it again with the group, save type and connection
                        // taken from this document.
                        LoadConfig(oDoc, item, true);

                        // A retention registration is made only for items that keep history; items
                        // whose type is none are loaded but never registered with the timed
                        // remover.
                        if (item.AlarmType != (int)AlarmHistSaveType.none)
                            DeleteConfigTag(item);
                    }
                }
            }
            finally
            {
                iEnum.Dispose();
            }

            // Event retention is handled only when events are written to disk. In database mode
            // the database manager is loaded and the table checked first, because DeleteEvents
            // reads the table name and database manager from the events manager.
            if (ProjectSettingsHandler.SaveEventsToDisk)
            {
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.SaveType == (int)EventHistSaveType.database)
                {
                    m_oEventsManager.LoadDatabaseManager();
                    m_oEventsManager.CheckTable();
                }

                DeleteEvents();
            }

            // Tag-group notifications are attached after all alarm items exist in the manager.
            LoadTagsGroup();

            // The documents are disposed only after their items and the tag groups have been
            // processed.
            foreach (IDocument doc in oList)
                doc.Dispose();

            oList.Clear();

            // The tag map values are copied into a list, so the walk below runs over a snapshot of
            // the tag map rather than over the map itself.
            List<object> runtimeTags = TagManager.TagsMap.Values.ToList();
            // Map to save all tags group. 
            Dictionary<string, List<string>> localMapTagsGroup = TagsGroupUtil.GetAllTagsGroup();

            // The cache is emptied so that UpdateAlarmConfig, reached through Subscribe during the
            // walk, reads current documents.
            if (m_dicAlarmDocs == null)
                m_dicAlarmDocs = new ConcurrentDictionary<string, ADocument>();
            else
                m_dicAlarmDocs.Clear();

            foreach (object oRuntimeTag in runtimeTags)
            {
                // A DynamicVector gets a named system mutex built from its AtomicName and
                // requested as initially owned. When the mutex already existed, ownership is not
                // granted by the constructor, so WaitOne blocks until it is acquired before the
                // vector's elements are touched.
                if (oRuntimeTag is DynamicVector)
                {
                    bool isnewmutex;
                    ((DynamicVector)oRuntimeTag).mutex = new Mutex(true, ((AbstractTypeString)oRuntimeTag).AtomicName, out isnewmutex);
                    if (!isnewmutex)
                        ((DynamicVector)oRuntimeTag).mutex.WaitOne();
                }

                // AddTag(object) dispatches to the plain-tag, scoped-manager or vector handler
                // depending on the runtime type.
                AddTag(oRuntimeTag, localMapTagsGroup);

                // The mutex is released only after AddTag has finished with the vector.
                if (oRuntimeTag is DynamicVector)
                    ((DynamicVector)oRuntimeTag).mutex.ReleaseMutex();
            }

            // The cache is emptied again after the walk, so later config updates load the
            // documents afresh.
            m_dicAlarmDocs.Clear();
            // The snapshot list is cleared here because it is no longer needed.
            runtimeTags.Clear();
        }

        /// <summary>
        /// Re-registers one alarm item with the alarm manager. It always removes the item first, so
        /// calling it twice does not register the item twice. With activate false it only removes
        /// the item. A null document or null item changes nothing.
        /// </summary>
        public void LoadConfig(ADocument doc, AlarmItem item, bool activate)
        {
            if (doc == null)
                return;

            if (item == null)    
                return;

            // Remove the alarm item
            m_oAlarmManager.RemoveAlarmItem(item);

            if (!activate)
                return;

            // The group is the document's full name derived from its path relative to the editor's
            // path and extension, so every item in one document gets the same group.
            item.Group = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(
                                doc.Path, 
                                doc.Editor.Path,
                                doc.Editor.Extention);
            
            // The save type and database connection are copied from the document before
            // AddAlarmItem, so the manager sees them on registration.
            item.AlarmType = doc.AlarmType;
            item.DatabaseConnection = doc.DatabaseConnection;            

            m_oAlarmManager.AddAlarmItem(item);

            // Only database-backed items have their table checked. File-backed items need no setup
            // here.
            if (item.AlarmType == (int)AlarmHistSaveType.database)
            {
                m_oAlarmManager.CheckTable(item);
            }
        }

        /// <summary>
        /// Registers the events history for deletion based on the days to keep defined in the project,
        /// or withdraws it when the history must never be deleted
        /// </summary>
        private void DeleteEvents()
        {
            // A missing or zero days-to-keep setting becomes one day. For example, null gives 1, 0
            // gives 1 and 30 stays 30.
            int days = ProjectSettingsHandler.DaysToKeepEvents ?? 1;
            if (days == 0)
                days = 1;

            // In database mode only the events table is registered or withdrawn, and the early
            // return keeps the file path from also being registered.
            if (ProjectSettingsHandler.SaveType == (int)EventHistSaveType.database)
            {
                if (ProjectSettingsHandler.NeverDeleteEventsHistory)
                    m_oTimedTagRemover.RemoveDatabaseItem(m_oEventsManager.TableName);
                else
                    m_oTimedTagRemover.AddDatabaseItem(m_oEventsManager.TableName, days, m_oEventsManager.DatabaseManager, null);
                return;
            }

            // In file mode the retention target is the events file name assembled by the events
            // manager.
            if (ProjectSettingsHandler.NeverDeleteEventsHistory)
                m_oTimedTagRemover.RemoveProprietaryFile(EventsManager.AssembleFilename());
            else
                m_oTimedTagRemover.AddProprietaryFile(EventsManager.AssembleFilename(), days);
        }

        /// <summary>
        /// Registers the alarm history of the item for deletion after the configured number of days,
        /// either as a database item or as a proprietary file, or withdraws it when the history
        /// must never be deleted
        /// </summary>
        /// <param name="item"></param>
        private void DeleteConfigTag(AlarmItem item)
        {
            // A null item, or an item with a blank tag, gets no retention registration.
            if (item == null) // No item loaded
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(item.Tag))
            {
                return;
            }

            // A zero Days value is treated as one day. Any other value is passed through
            // unchanged.
            int days = item.Days != 0 ? item.Days : 1;

            // Every save type other than database is handled as a proprietary file keyed by the
            // tag's file path.
            if (item.AlarmType != (int)AlarmHistSaveType.database) // It is a file
            {
                string proprietaryFilename = AlarmManager.ProprietaryFilePath(item.Tag);
                if (item.NeverDeleteHistory)
                    m_oTimedTagRemover.RemoveProprietaryFile(proprietaryFilename);
                else
                    m_oTimedTagRemover.AddProprietaryFile(proprietaryFilename, days);
                return;
            }

            // A database item without a connection string gets no registration, because there is
            // no table to register.
            if (string.IsNullOrEmpty(item.DatabaseConnection))
            {
                return;
            }
            
            // The table name comes from the alarm manager, so it matches the table that CheckTable
            // prepared in LoadConfig.
            string itemTableName = m_oAlarmManager.GetItemTableName(item);
            if (item.NeverDeleteHistory)
                m_oTimedTagRemover.RemoveDatabaseItem(itemTableName);
            else
                m_oTimedTagRemover.AddDatabaseItem(itemTableName, days, m_oAlarmManager.DatabaseManager, null);
        }
                
        /// <summary>
        /// Load all tags groups and set alarms notification items
        /// </summary>
        private void LoadTagsGroup()
        {
            // Documents that are not tags-group documents are skipped. Each tags-group document
            // contributes its notifications to its own tags.
            IList<Editors.IDocument> oList = new TagsGroupEditor.TGroupEditor().LoadAllDocuments();
            TagsGroupEditor.TagsGroupDocument oDoc;
            foreach (IDocument doc in oList)
            {
                oDoc = doc as TagsGroupEditor.TagsGroupDocument;
                if (oDoc == null)
                    continue;

                LoadTagsGroupNotifications(oDoc);
            }
        }

        /// <summary>
        /// Set the alarms notification items of a tags group to each of its tags
        /// </summary>
        private void LoadTagsGroupNotifications(TagsGroupEditor.TagsGroupDocument oDoc)
        {
            // Every notification of the group is added for every named tag. For example, 3 tags
            // and 2 notifications give 6 AddAlarmNotification calls. Tags with an empty name are
            // skipped.
            if (oDoc == null)
                return;

            String tagName;

            foreach (TagsGroupEditor.TagsGroupItem tag in oDoc.Tags)
            {
                tagName = tag.TagName;
                if (string.IsNullOrEmpty(tagName)) 
                    continue;

                foreach (TagsGroupEditor.AlarmNotificationItem notification in oDoc.AlarmNotification.AlarmNotificationItems)
                {
                    m_oAlarmManager.AddAlarmNotification(tagName, notification);
                }
            }
        }

        /// <summary>
        /// A tag is checked both as numeric and as boolean, and the two checks are independent.
        /// Each kind is offered to the subscriber. UpdateAlarmActive runs only after all kinds of
        /// that group have been offered.
        /// </summary>
        private void AddTag(ITag p_oIRuntimeTag, Dictionary<string, List<string>> mapTagsGroup)
        {
            ITagNumeric oTagNumeric = p_oIRuntimeTag as ITagNumeric;
            ITagBool oTagBoolean = p_oIRuntimeTag as ITagBool;

            if (oTagNumeric != null)
            {
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.LoLo, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.Lo, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.Hi, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.HiHi, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.Deviation, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.Freeze, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.WatchDog, mapTagsGroup);
                SubscribeAlarmNumeric(oTagNumeric, AlarmFields.Enumeration, mapTagsGroup);
                oTagNumeric.UpdateAlarmActive();
            }
            
            if (oTagBoolean != null)
            {
                SubscribeAlarmBoolean(oTagBoolean, AlarmFields.True, mapTagsGroup);
                SubscribeAlarmBoolean(oTagBoolean, AlarmFields.False, mapTagsGroup);
                oTagBoolean.UpdateAlarmActive();
            }
        }
        /// <summary>
        /// Each block runs only when the requested kind matches and that kind is enabled on the
        /// tag, so one call subscribes at most one alarm. Properties are initialized only while the
        /// tag reports them uninitialized. Check runs after Subscribe, so the event is already
        /// attached when the current state is evaluated.
        /// </summary>
        private void SubscribeAlarmNumeric(ITagNumeric oTagNumeric , AlarmFields alarm,  Dictionary<string, List<string>> mapTagsGroup)
        {
            if (alarm == AlarmFields.Deviation && oTagNumeric.IsDeviationAlarmEnabled)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.DeviationAlarm.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.DeviationAlarm.AlarmState, oTagNumeric.DeviationAlarm, (int)AlarmFields.Deviation, mapTagsGroup);
                oTagNumeric.DeviationAlarm.Check();
            }
            if (alarm == AlarmFields.Freeze && oTagNumeric.IsFreezeAlarmEnabled)
            {   if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.FreezeAlarm.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.FreezeAlarm.AlarmState, oTagNumeric.FreezeAlarm, (int)AlarmFields.Freeze, mapTagsGroup);
                oTagNumeric.FreezeAlarm.Check();

            }
            if (alarm == AlarmFields.Hi && oTagNumeric.IsLimitAlarmHiEnabled)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.LimitAlarmHi.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.LimitAlarmHi.AlarmState, oTagNumeric.LimitAlarmHi, (int)AlarmFields.Hi, mapTagsGroup);
                oTagNumeric.LimitAlarmHi.Check();
            }
            if (alarm == AlarmFields.HiHi && oTagNumeric.IsLimitAlarmHiHiEnabled)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.LimitAlarmHiHi.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.LimitAlarmHiHi.AlarmState, oTagNumeric.LimitAlarmHiHi, (int)AlarmFields.HiHi, mapTagsGroup);
                oTagNumeric.LimitAlarmHiHi.Check();
            }
            if (alarm == AlarmFields.Lo  && oTagNumeric.IsLimitAlarmLoEnabled)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.LimitAlarmLo.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.LimitAlarmLo.AlarmState, oTagNumeric.LimitAlarmLo, (int)AlarmFields.Lo, mapTagsGroup);
                oTagNumeric.LimitAlarmLo.Check();
            }
            if (alarm == AlarmFields.LoLo  && oTagNumeric.IsLimitAlarmLoLoEnabled)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.LimitAlarmLoLo.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.LimitAlarmLoLo.AlarmState, oTagNumeric.LimitAlarmLoLo, (int)AlarmFields.LoLo, mapTagsGroup);
                oTagNumeric.LimitAlarmLoLo.Check();
            }
            if (alarm == AlarmFields.WatchDog && oTagNumeric.IsWatchDogAlarmEnabled)
            {
                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.WatchDogAlarm.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.WatchDogAlarm.AlarmState, oTagNumeric.WatchDogAlarm, (int)AlarmFields.WatchDog, mapTagsGroup);
                oTagNumeric.WatchDogAlarm.Check();
            }
            if (alarm == AlarmFields.Enumeration && oTagNumeric.IsEnumerationAlarmEnabled)
            {

                if (!oTagNumeric.IsPropertiesInitialized)
                {
                    oTagNumeric.EnumerationAlarm.initProperties(oTagNumeric);
                }
                Subscribe(oTagNumeric, oTagNumeric.EnumerationAlarm.AlarmState, oTagNumeric.EnumerationAlarm, (int)AlarmFields.Enumeration, mapTagsGroup);                
                oTagNumeric.EnumerationAlarm.Check();
            }
        }

        /// <summary>
        /// Works like SubscribeAlarmNumeric for the two boolean kinds. True maps to BooleanAlarm
        /// and False maps to BooleanAlarmFalse.
        /// </summary>
        private void SubscribeAlarmBoolean(ITagBool oTagBoolean,  AlarmFields alarm, Dictionary<string, List<string>> mapTagsGroup)
        {
            if(alarm == AlarmFields.True && oTagBoolean.IsBooleanAlarmTrueEnabled)
            {
                if (!oTagBoolean.IsPropertiesInitialized)
                {
                    oTagBoolean.BooleanAlarm.initProperties(oTagBoolean);
                }
                Subscribe(oTagBoolean, oTagBoolean.BooleanAlarm.AlarmState, oTagBoolean.BooleanAlarm, (int)AlarmFields.True, mapTagsGroup);
                oTagBoolean.BooleanAlarm.Check();
            }
            if (alarm == AlarmFields.False && oTagBoolean.IsBooleanAlarmFalseEnabled)
            {
                if (!oTagBoolean.IsPropertiesInitialized)
                {
                    oTagBoolean.BooleanAlarmFalse.initProperties(oTagBoolean);
                }
                Subscribe(oTagBoolean, oTagBoolean.BooleanAlarmFalse.AlarmState, oTagBoolean.BooleanAlarmFalse, (int)AlarmFields.False, mapTagsGroup);
                oTagBoolean.BooleanAlarmFalse.Check();
            }
            
        }

        /// <summary>
        /// Uses the same named-mutex scheme as LoadAlarmDocuments. Reset rewinds the vector before
        /// MoveNext walks its elements.
        /// </summary>
        private void AddVector(AbstractVector p_oVector, Dictionary<string, List<string>> mapTagsGroup)
        {
            if (p_oVector is DynamicVector)
            {
                bool isnewmutex;
                ((DynamicVector)p_oVector).mutex = new Mutex(true, p_oVector.AtomicName, out isnewmutex);
                if (!isnewmutex)
                    ((DynamicVector)p_oVector).mutex.WaitOne();
            }

            p_oVector.Reset();

            while (p_oVector.MoveNext())
            {
                object oCurrent = p_oVector.Current;
                
                // If it is inside a tagmanager it means it is a substitution tag or udt and the set of alarm 
                // has failed because of the alarm tag name... At this point it is possible to access its parent 
                // and extract the name of the UDT or the substitution tag
                if (oCurrent is ITagNumeric)
                {
                    // Only an element whose parent manager itself has a parent, meaning it sits
                    // inside a nested manager, gets a parent tag. The parent tag is the last
                    // segment of that manager's slash-separated name. For example,
                    // "Plant/Line1/Pump" gives "Pump".
                    TagManager parent = ((ITagNumeric)oCurrent).GetParent();
                    if (parent != null &&  parent.GetParent() != null)
                    {
                        string[] names = parent.Name.Split('/');
                        string name = names[names.Length - 1];
                        ((ITagNumeric)oCurrent).LimitAlarmHi.SetParentTag(name);
                        ((ITagNumeric)oCurrent).LimitAlarmHiHi.SetParentTag(name);
                        ((ITagNumeric)oCurrent).LimitAlarmLo.SetParentTag(name);
                        ((ITagNumeric)oCurrent).LimitAlarmLoLo.SetParentTag(name);
                        ((ITagNumeric)oCurrent).DeviationAlarm.SetParentTag(name);
                        ((ITagNumeric)oCurrent).FreezeAlarm.SetParentTag(name);
                        ((ITagNumeric)oCurrent).WatchDogAlarm.SetParentTag(name);
                        ((ITagNumeric)oCurrent).EnumerationAlarm.SetParentTag(name);
                     }
                }
                else if(oCurrent is ITagBool)
                {
                    // The boolean case sets the same parent name on both the True and the False
                    // alarm.
                    TagManager parent = ((ITagBool)oCurrent).GetParent();
                    if (parent != null && parent.GetParent() != null)
                    {
                        string[] names = parent.Name.Split('/');
                        string name = names[names.Length - 1];
                        ((ITagBool)oCurrent).BooleanAlarm.SetParentTag(name);
                        ((ITagBool)oCurrent).BooleanAlarmFalse.SetParentTag(name);
                    }
                }

                // Every element is dispatched again, so nested managers or vectors inside a vector
                // are handled recursively.
                AddTag(oCurrent, mapTagsGroup);
            }

            // The mutex is released only after all elements have been dispatched.
            if (p_oVector is DynamicVector)
                ((DynamicVector)p_oVector).mutex.ReleaseMutex();
        }
        
        /// <summary>
        /// Assigns the manager's last name segment as parent tag to each alarm of every numeric or
        /// boolean tag it holds, then dispatches the tag. A nested manager or vector found among
        /// the tags is handled recursively through AddTag(object).
        /// </summary>
        private void AddScopedTags(TagManager p_oParent, Dictionary<string, List<string>> mapTagsGroup)
        {
            foreach (object oRuntimeTag in p_oParent.Tags)
            {
                if (oRuntimeTag is ITagNumeric)
                {
                    // For example, a manager named "Area/Tank" gives each of its tags' alarms the
                    // parent tag "Tank".
                    string[] names = p_oParent.Name.Split('/');
                    string name = names[names.Length - 1];

                    // Numeric alarm objects are null-checked one by one, so a tag lacking one kind
                    // still gets the others set.
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).LimitAlarmHi != null)
                    {
                        ((ITagNumeric)oRuntimeTag).LimitAlarmHi.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).LimitAlarmHiHi != null)
                    {
                        ((ITagNumeric)oRuntimeTag).LimitAlarmHiHi.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).LimitAlarmLo != null)
                    {
                        ((ITagNumeric)oRuntimeTag).LimitAlarmLo.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).LimitAlarmLoLo != null)
                    {
                        ((ITagNumeric)oRuntimeTag).LimitAlarmLoLo.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).DeviationAlarm != null)
                    {
                        ((ITagNumeric)oRuntimeTag).DeviationAlarm.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).FreezeAlarm != null)
                    {
                        ((ITagNumeric)oRuntimeTag).FreezeAlarm.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).WatchDogAlarm != null)
                    {
                        ((ITagNumeric)oRuntimeTag).WatchDogAlarm.SetParentTag(name);
                    }
                    if ((AbstractAlarm)((ITagNumeric)oRuntimeTag).EnumerationAlarm != null)
                    {
                        ((ITagNumeric)oRuntimeTag).EnumerationAlarm.SetParentTag(name);
                    }
                }
                else if(oRuntimeTag is ITagBool)
                {
                    string[] names = p_oParent.Name.Split('/');
                    string name = names[names.Length - 1];

                    ((ITagBool)oRuntimeTag).BooleanAlarm.SetParentTag(name);
                    ((ITagBool)oRuntimeTag).BooleanAlarmFalse.SetParentTag(name);
                }

                // Dispatch happens for every entry, including entries that are neither numeric nor
                // boolean.
                AddTag(oRuntimeTag, mapTagsGroup);
            }
        }

        /// <summary>
        /// Subscribes listening on the tagProperty only if it enabled
        /// </summary>
        /// <param name="p_oIRuntimeTag"></param>
        /// <param name="p_oTagProperty"></param>
        /// <param name="p_oATag"></param>
        /// <param name="p_iId"></param>
        private void Subscribe(ITag p_oIRuntimeTag, ITagProperty p_oTagProperty, IAlarm p_oATag, int p_iId, Dictionary<string, List<string>> mapTagsGroup, bool subscribe = true)
        {
            // A property already in the dictionary whose stored event is still subscribed is left
            // alone, so repeated walks do not attach duplicate events. If the stored event is no
            // longer subscribed, for example after Stopping, it is replaced below.
            bool isNewProperty = true;
            // Check if the property has already been subscribed
            if (m_dictionaryITagProperty.ContainsKey(p_oTagProperty))
            {
                if (p_oTagProperty.IsSubscribed(m_dictionaryITagProperty[p_oTagProperty]))
                    return;

                isNewProperty = false;
            }
            
            // Process to search and assign group variable to the tag alarms, if one of the property alarm ennable
            p_oATag.GroupString = m_oAlarmManager.GetTagGroup(p_oATag.TagName, mapTagsGroup);

            // The event carries the tag, the alarm as Info and the AlarmFields value as Id.
            // OnEvent relies on Info being the alarm and converts Id back to AlarmFields.
            ITagEvent tagEvent = (ITagEvent)CreateEvent(EngEventType.NormalEvent, TagEventType.Alarm);
            tagEvent.Tag = p_oIRuntimeTag;
            tagEvent.Info = p_oATag;
            tagEvent.Id = p_iId;

            // Subscribe for the event
            p_oTagProperty.Subscribe(tagEvent, true);

            // Insert to the dictionary
            if (isNewProperty)
            {
                m_dictionaryITagProperty.Add(p_oTagProperty, tagEvent);
            }
            else
            {
                m_dictionaryITagProperty[p_oTagProperty] = tagEvent;
            }
            // Every call in this class leaves subscribe at its default of true, so the alarm
            // document update below always runs when the tag has a parent manager.
            if (subscribe)
            {
                // The loop climbs to the top-level tag manager, which is the one whose own parent
                // is null. That manager's name plus ".alm" names the alarm document.
                TagManager oParent = p_oIRuntimeTag?.GetParent();
                while (oParent != null)
                {
                    if (oParent.GetParent() != null)
                    {
                        oParent = oParent.GetParent();                            
                    }
                    else
                    {
                        break;
                    }
                }

                if (oParent != null)
                {
                    Dictionary<string, List<int>> dicTagsName = new Dictionary<string, List<int>>();
                    // The tag's key is the last segment of its slash-separated name, matching the
                    // Tag names compared in UpdateAlarmConfig.
                    string tag = p_oIRuntimeTag.Name.ValueString.Split('/').Last();
                    List<int> monitoredFields = m_oAlarmManager.GetTagMonitoredFields(tag);
                    // The alarm's type is added to the monitored list, and 0 is dropped once a
                    // real field is present. For example, [0] becomes [5] for a type of 5.
                    if (!monitoredFields.Contains((int)p_oATag.AlarmType))
                    {
                        monitoredFields.Add((int)p_oATag.AlarmType);
                        if (monitoredFields.Contains(0))
                            monitoredFields.Remove(0);
                    }
                    dicTagsName.Add(tag, monitoredFields);

                    // onlyAdd true merges the fields into the document item. isActivated false
                    // skips SetSubscriptionForTag, and removeTagsWithoutAlarm false keeps every
                    // monitored tag.
                    UpdateAlarmConfig(oParent.Name + ".alm", false, dicTagsName, true, false);                     
                }

            }
        }

        /// <summary>
        /// Dispatches a runtime object to the handler matching its type
        /// </summary>
        /// <param name="oObject"></param>
        /// <param name="mapTagsGroup"></param>
        private void AddTag(object oObject, Dictionary<string, List<string>> mapTagsGroup)
        {
            // The ITag test comes first, so the cast selects the ITag overload. Objects of none of
            // the three types are ignored.
            if (oObject is ITag)
            {
                AddTag((ITag)oObject, mapTagsGroup);
                return;
            }
            if (oObject is TagManager)
            {
                AddScopedTags((TagManager)oObject, mapTagsGroup);
                return;
            }
            if (oObject is AbstractVector)
            {
                AddVector((AbstractVector)oObject, mapTagsGroup);
                return;
            }
        }

        /// <summary>
        /// Called by the tag manager when one alarm field of a tag is switched on or off. A null
        /// tag, or a tag without a parent manager, is ignored.
        /// </summary>
        private void UpdateTagsAlarm(ITag tag, AlarmFields alarmField, bool enable)
        {
            TagManager larger = null;
            Dictionary<string, List<string>> mapTagsGroup;
            Dictionary<string, List<int>> dicTagsName;
            string tagName;
            ITagNumeric oTagNumeric;
            ITagBool oTagBoolean;
            List<int> alarms;

            if (tag == null)
                return;

            // Look for the top level tag manager
            larger = tag.GetParent();
            // The climb stops at the manager whose parent is null; its name plus ".alm" is the
            // document that gets updated.
            while (larger != null && larger.GetParent() != null)
            {
                larger = larger.GetParent();
            }

            if (larger == null)
                return;

            mapTagsGroup = TagsGroupUtil.GetAllTagsGroup();
            dicTagsName = new Dictionary<string, List<int>>();
            // Everything up to and including the last '/' is removed. Without a '/', LastIndexOf
            // returns -1 and nothing is removed. For example, "Area/Tank/Level" gives "Level".
            tagName = tag.Name.ValueString.Remove(0, tag.Name.ValueString.LastIndexOf('/') + 1);
            alarms = m_oAlarmManager.GetTagMonitoredFields(tagName);
            // Enabling adds the field and drops the 0 placeholder. Disabling removes the field and
            // puts 0 back when the list becomes empty. For example, [Hi] with Hi disabled becomes
            // [] and then [0].
            if (enable)
            {
                if (!alarms.Contains((int)alarmField))
                {
                    alarms.Add((int)alarmField);
                    if (alarms.Contains(0))
                        alarms.Remove(0);
                }
            }
            else if (alarms.Contains((int)alarmField))
            {
                alarms.Remove((int)alarmField);
                if (alarms.Count == 0)
                    alarms.Add(0);
            }
            dicTagsName.Add(tagName, alarms);

            // The document is updated for both enable and disable. Only enabling goes on to
            // subscribe the tag's alarm.
            UpdateAlarmConfig(larger.Name + ".alm", enable, dicTagsName, true, false);

            if (!enable)
                return;

            // Only the requested field is subscribed. A tag that is neither numeric nor boolean
            // gets only the document update.
            oTagNumeric = tag as ITagNumeric;
            if (oTagNumeric != null)
            {
                SubscribeAlarmNumeric(oTagNumeric, alarmField, mapTagsGroup);
                return;
            }

            oTagBoolean = tag as ITagBool;
            if (oTagBoolean != null)
            {
                SubscribeAlarmBoolean(oTagBoolean, alarmField, mapTagsGroup);
            }
        }

        /// <summary>
        /// Forwards an enabled-state change of one alarm field to the alarm manager.
        /// </summary>
        private void UpdateTagsAlarmEnabled(string alarmName, int alarmField, bool isActivated)
        {
            m_oAlarmManager.UpdateTagsAlarmEnabledChanged(alarmName, alarmField, isActivated);
        }

        /// <summary>
        /// Registered with the alarm utilities. onlyAdd false means the document item's fields are
        /// not merged; the items are only reloaded and, when activated, inspected.
        /// </summary>
        private void UpdateTagsAlarmConfig(string alarmName, bool isActivated, Dictionary<string, List<int>> alarmsNames, bool removeTagsWithoutAlarm)
        {
            UpdateAlarmConfig(alarmName, isActivated, alarmsNames, false, removeTagsWithoutAlarm);
        }

        /// <summary>
        /// Skipped when no alarm manager exists. Otherwise the save type and connection for
        /// matching items are passed on.
        /// </summary>
        private void AlarmConfigChanged(string regex, int AlarmType, string DatabaseConnection)
        {
            if (m_oAlarmManager != null)
                m_oAlarmManager.AlarmConfigChanged(regex, AlarmType, DatabaseConnection);
        }

        /// <summary>
        /// Assigns the group to the alarm and raises the alarm event when the alarm is already active
        /// </summary>
        private void SetSubscriptionForAlarmInspection(IAlarm p_oAlarm, AlarmFields AlarmField, Dictionary<string, List<string>> mapTagsGroup)
        {
            // The group is set before the event, so the alarm manager sees the current group. An
            // AlarmState above zero counts as active and is reported at once instead of waiting
            // for the next property change.
            p_oAlarm.GroupString = m_oAlarmManager.GetTagGroup(p_oAlarm.TagName, mapTagsGroup);

            if (p_oAlarm.AlarmState.ValueInt > 0)
            {
                m_oAlarmManager.onAlarmEvent(p_oAlarm, AlarmField);
            }
        }

        /// <summary>
        /// Applies per-tag monitored-field lists to the items of one alarm document. Matching items
        /// are reloaded, optionally inspected, and optionally dropped from the monitored tags.
        /// </summary>
        private void UpdateAlarmConfig(string alarmName, bool isActivated, Dictionary<string, List<int>> tagsInAlarm, bool onlyAdd, bool removeTagsWithoutAlarm = true)
        {
            if (m_dicAlarmDocs == null)
                m_dicAlarmDocs = new ConcurrentDictionary<string, ADocument>();

            ADocument oAlrDoc = null;
            // A document missing from the cache is fetched by name and cached only when found. A
            // name that matches no document changes nothing.
            if (!m_dicAlarmDocs.TryGetValue(alarmName, out oAlrDoc))
            {
                // at this point we cannot use the AlarmsUtil.GetAlarmDocumentNameByTagName because the runtime
                // tags might be nested within substitution tags or UDts and in this case using thi funcition
                // would return no alarm config, so since we cannot use this function we need to perform a broader search
                // which is done here
                oAlrDoc = AlarmsEditor.Util.AlarmsUtil.GetAlarmDocument(alarmName);
                if (oAlrDoc != null)
                {
                    m_dicAlarmDocs.TryAdd(alarmName, oAlrDoc);                    
                }
            }
            if (oAlrDoc != null)
            {
                Dictionary<string, List<string>> mapTagsGroup = TagsGroupUtil.GetAllTagsGroup();
                foreach (AlarmItem alarmConfig in oAlrDoc.Alarms)
                {
                    // Tags are matched case-insensitively by comparing upper-cased names, and the
                    // first matching key is used.
                    string key = tagsInAlarm.Keys.FirstOrDefault(t => t.ToUpper() == alarmConfig.Tag.ToUpper());

                    if (key != null)
                    {
                        List<int> monitoredFields;
                        // The key comes from the dictionary's own keys, so TryGetValue succeeds.
                        // The fields are merged only when onlyAdd is set, as a bitwise OR. For
                        // example, Hi and Lo set both bits on the item.
                        if (tagsInAlarm.TryGetValue(key, out monitoredFields) && onlyAdd)
                        {
                            foreach (int m in monitoredFields)
                                alarmConfig.Fields |= (AlarmFields)m;
                        }

                        
                        // Now that the configuration is changed the database server informed should also be destroyed/reloaded.
                        // the same tag might have both the file and the databse as the logging methods, and any one of the alarm fields.
                        if (monitoredFields != null)
                            LoadConfig(oAlrDoc, alarmConfig, monitoredFields.Count > 0);

                        // Only perform new subscription if the tag is activated
                        if (isActivated)
                        {
                            // Runs only for activated updates, so an alarm that is already active
                            // is reported right after the change.
                            SetSubscriptionForTag(alarmConfig.Tag, tagsInAlarm[key], mapTagsGroup);
                        }
                    }
                }

                // Only a deactivating update with removal requested drops the listed tags from the
                // monitored set, and it drops them even when no document item matched.
                if (removeTagsWithoutAlarm && !isActivated && tagsInAlarm != null && tagsInAlarm.Keys != null)
                {
                    foreach (var item in tagsInAlarm.Keys)
                    {
                        m_oAlarmManager.RemoveMonitoredTag(item);                        
                    }
                }
            }
        }

        /// <summary>
        /// Check if there is a need to inspect some of the alarm fields in the alarm tags
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="lstAlarmProperties"></param>
        /// <param name="mapTagsGroup"></param>
        private void SetSubscriptionForTag(string tagName, List<int> lstAlarmProperties, Dictionary<string, List<string>> mapTagsGroup)
        {
            // A blank tag name, an unknown runtime tag or a dummy tag is ignored.
            if (!string.IsNullOrEmpty(tagName))
            {
                // The runtime tag is looked up by the alarm item's tag name and then handled as
                // numeric, or otherwise as boolean.
                ITypeString runtimeTag = TagManager.GetRuntimeTagFromTagName(tagName);
                ITag runtimeTagTmp;

                if ((runtimeTag != null) && (!TagManager.IsDummyTag(runtimeTag)))
                {
                    runtimeTagTmp = runtimeTag as ITag;
                    if (runtimeTagTmp != null)
                    {
                        ITagNumeric AbstractRuntimeTagTmp = runtimeTagTmp as ITagNumeric;
                        if (AbstractRuntimeTagTmp != null)
                        {
                            // The list holds the AlarmFields values of the tag's monitored kinds.
                            if ((lstAlarmProperties.Contains((int)AlarmFields.LoLo)) && (AbstractRuntimeTagTmp.IsLimitAlarmLoLoEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.LimitAlarmLoLo, AlarmFields.LoLo, mapTagsGroup);
                            
                            // Each kind is inspected only when it is both in the requested list
                            // and enabled on the tag.
                            if ((lstAlarmProperties.Contains((int)AlarmFields.Lo)) && (AbstractRuntimeTagTmp.IsLimitAlarmLoEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.LimitAlarmLo, AlarmFields.Lo, mapTagsGroup);
                            
                            if ((lstAlarmProperties.Contains((int)AlarmFields.Hi)) && (AbstractRuntimeTagTmp.IsLimitAlarmHiEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.LimitAlarmHi, AlarmFields.Hi, mapTagsGroup);

                            if ((lstAlarmProperties.Contains((int)AlarmFields.HiHi)) && (AbstractRuntimeTagTmp.IsLimitAlarmHiHiEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.LimitAlarmHiHi, AlarmFields.HiHi, mapTagsGroup);
                            
                            if ((lstAlarmProperties.Contains((int)AlarmFields.Deviation)) && (AbstractRuntimeTagTmp.IsDeviationAlarmEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.DeviationAlarm, AlarmFields.Deviation, mapTagsGroup);

                            if ((lstAlarmProperties.Contains((int)AlarmFields.Freeze)) && (AbstractRuntimeTagTmp.IsFreezeAlarmEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.FreezeAlarm, AlarmFields.Freeze, mapTagsGroup);
                            
                            if ((lstAlarmProperties.Contains((int)AlarmFields.WatchDog)) && (AbstractRuntimeTagTmp.IsWatchDogAlarmEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.WatchDogAlarm, AlarmFields.WatchDog, mapTagsGroup);
                            
                            if ((lstAlarmProperties.Contains((int)AlarmFields.Enumeration)) && (AbstractRuntimeTagTmp.IsEnumerationAlarmEnabled))
                                SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp.EnumerationAlarm, AlarmFields.Enumeration, mapTagsGroup);
                        }
                        else
                        {
                            // A tag that is neither numeric nor boolean is not inspected.
                            ITagBool AbstractRuntimeTagTmp2 = runtimeTagTmp as ITagBool;
                            if(AbstractRuntimeTagTmp2 != null)
                            {
                                if ((lstAlarmProperties.Contains((int)AlarmFields.True)) && (AbstractRuntimeTagTmp2.IsBooleanAlarmTrueEnabled))
                                    SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp2.BooleanAlarm, AlarmFields.True, mapTagsGroup);

                                if ((lstAlarmProperties.Contains((int)AlarmFields.False)) && (AbstractRuntimeTagTmp2.IsBooleanAlarmFalseEnabled))
                                    SetSubscriptionForAlarmInspection(AbstractRuntimeTagTmp2.BooleanAlarmFalse, AlarmFields.False, mapTagsGroup);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Runs inside the single redundancy task started by ProcessTasks.
        /// </summary>
        private void ProcessAlarmHistoryRedundancyFileMerge()
        {
            m_oAlarmManager.ProcessAlarmHistoryRedundancyFileMerge();
        }

        /// <summary>
        /// Runs inside the same single redundancy task slot as the alarm merge.
        /// </summary>
        private void ProcessEventHistoryRedundancyFileMerge()
        {
            m_oEventsManager.ProcessEventHistoryRedundancyFileMerge();
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Both managers, the timed remover and the subscription dictionary are created before any
        /// callback is registered, so a query that arrives early finds them in place.
        /// </summary>
        public AEngine()
        {
            m_oAlarmManager = new AlarmManager();
            m_oEventsManager = new EventsManager();
            
            m_oTimedTagRemover = new TimedTagRemover();
            m_dictionaryITagProperty = new Dictionary<ITagProperty, ITagEvent>();

            // Alarm history queries from the web API and all alarms service queries are routed to
            // this instance for its whole lifetime. Web API event queries are registered on start.
            WebAppServerApi.Controllers.TagController.RegisterOnGetAlarmHistoryEventItems(getAlarmHistoryItems);            
            
            // Stopping does not unregister these service callbacks; they stay bound to this
            // instance.
            AlarmsService.RegisterOnGetEvents(GetEvents);
            AlarmsService.RegisterOnGetOldestEvent(GetOldestEvent);                        
            AlarmsService.RegisterOnSetEvent(addEvent);
            AlarmsService.RegisterOnGetAlarmHistoryItems(getAlarmHistoryItems);

            // A new instance always has no check time yet, so the current time is stored here.
            if (!m_oLastOldestEventCheckTime.HasValue)
                m_oLastOldestEventCheckTime = DateTime.Now;
        }

       /// <summary>
       /// The base engine watches this directory name.
       /// </summary>
       protected override string WatchedDirectory
        {
            get { return "Alarms"; }
        }

        /// <summary>
        /// Name that this engine reports to the base engine.
        /// </summary>
        public override string EngineName
        {
            get { return "Alarms"; }
        }
        
        /// <summary>
        /// The order matters. Event settings are copied first, then the documents are loaded and
        /// the tags subscribed, then the watched extension is set and the remover started, all
        /// before base.Starting runs. The update callbacks are registered only after that, once
        /// every tag is already subscribed.
        /// </summary>
        protected override void Starting() 
        {
            // Set the number of days to save events
            m_oEventsManager.DaysToKeep = ProjectSettingsHandler.DaysToKeepEvents;
            m_oEventsManager.NeverDeleteHistory = ProjectSettingsHandler.NeverDeleteEventsHistory;
            m_oEventsManager.SaveToFile = ProjectSettingsHandler.SaveEventsToDisk;

            RuntimeLogger.Log(MessageSeverity.Notification, RuntimeSource.Internal,
                        string.Format(StringTable.StartingEngine, StringTable.AEditor_Name));

            LoadAlarmDocuments();

            // Set before base.Starting, so the base sees the alarm document extension when it
            // starts.
            m_sWatchedExtension = "*.alm";

            // The remover starts after LoadAlarmDocuments has registered every history file and
            // table.
            m_oTimedTagRemover.Start();

            base.Starting();

            // Subscribe to be able to get updated tag alarms config            
            AlarmsUtil.RegisterUpdateTagsAlarmEvent(new AlarmsUtil.UpdateTagsAlarm(UpdateTagsAlarmConfig));
            AlarmsUtil.RegisterUpdateAlarmConfigEvent(new AlarmsUtil.UpdateAlarmConfig(AlarmConfigChanged));
            TagManager.RegisterUpdateTagsAlarmEvent(UpdateTagsAlarm);
            TagManager.RegisterUpdateTagsAlarmEnabled(UpdateTagsAlarmEnabled);
            // These two web API callbacks are registered here rather than in the constructor, and
            // Stopping unregisters them.
            WebAppServerApi.Controllers.TagController.RegisterOnGetOldestEvent(GetOldestEvent);
            WebAppServerApi.Controllers.TagController.RegisterOnGetEvents(GetEvents);

            RuntimeLogger.Log(MessageSeverity.Notification, RuntimeSource.Internal,
                        string.Format(StringTable.StartedEngine, StringTable.AEditor_Name));
        }

        /// <summary>
        /// The remover restarts before the base reload, then the base reload runs; the alarm
        /// documents are not loaded here.
        /// </summary>
        protected override void Reloading()
        {
            RuntimeLogger.Log(MessageSeverity.Notification, RuntimeSource.Internal,
                        string.Format(StringTable.ReloadingEngine, StringTable.AEditor_Name));

            // Restart runs before base.Reloading.
            m_oTimedTagRemover.Restart();
            base.Reloading();

            RuntimeLogger.Log(MessageSeverity.Notification, RuntimeSource.Internal,
                        string.Format(StringTable.ReloadedEngine, StringTable.AEditor_Name));
        }

        /// <summary>
        /// Undoes Starting: it detaches every property event, drops the document cache, unregisters
        /// the callbacks added in Starting and stops the remover before the base stops.
        /// </summary>
        protected override void Stopping()
        {
            RuntimeLogger.Log(MessageSeverity.Notification, RuntimeSource.Internal,
                        string.Format(StringTable.StoppingEngine, StringTable.AEditor_Name));

            // Unsubscribe all the events
            IEnumerator<KeyValuePair<ITagProperty, ITagEvent>> oEnum = m_dictionaryITagProperty.GetEnumerator();

            try
            {
                // Every recorded property is unsubscribed from its stored event.
                while (oEnum.MoveNext())
                {
                    // The dictionary keeps its entries after this loop. A later Subscribe for the
                    // same property finds the event unsubscribed and replaces it instead of
                    // returning early.
                    KeyValuePair<ITagProperty, ITagEvent> tmp = oEnum.Current;
                    tmp.Key.Subscribe(tmp.Value, false);
                }
            }
            finally
            {
                oEnum.Dispose();
            }

            // Clear the dictionary with the document
            if (m_dicAlarmDocs != null)
            {
                m_dicAlarmDocs.Clear();
                // The cache is set to null rather than only emptied, which is why every other user
                // re-creates it when it finds it null.
                m_dicAlarmDocs = null;
            }

            WebAppServerApi.Controllers.TagController.UnregisterOnGetOldestEvent(GetOldestEvent);            
            WebAppServerApi.Controllers.TagController.UnregisterOnGetEvents(GetEvents);

            // A new delegate over the same method and instance compares equal to the one
            // registered in Starting under .NET delegate equality.
            AlarmsUtil.UnregisterUpdateTagsAlarmEvent(new AlarmsUtil.UpdateTagsAlarm(UpdateTagsAlarmConfig));
            AlarmsUtil.UnregisterUpdateAlarmConfigEvent(new AlarmsUtil.UpdateAlarmConfig(AlarmConfigChanged));
            TagManager.UnregisterUpdateTagsAlarmEvent(UpdateTagsAlarm);
            TagManager.UnregisterUpdateTagsAlarmEnabled(UpdateTagsAlarmEnabled);

            // The remover stops before base.Stopping runs.
            m_oTimedTagRemover.Stop();

            base.Stopping();
                        
            RuntimeLogger.Log(MessageSeverity.Notification, RuntimeSource.Internal,
                        string.Format(StringTable.StoppedEngine, StringTable.AEditor_Name));
        }

        /// <summary>
        /// A redundancy file represents an update arrived on the server to the history of either alarms or events.
        /// Therefore, when we start processing a redundancy file - either alarm or event history - it is more 
        /// efficient that we do not handle anything else until we complete it. This is in
        /// contrast to the watchdir change which is immediate since we do not have a straighforward way of 
        /// determining otherwise by just checking filenames, for instance.
        /// </summary>
        public override void ProcessTasks()
        {
            // Base tasks run first. Then at most one merge starts per call, and the alarm merge
            // has priority over the event merge.
            base.ProcessTasks();            

            // create an asynchronous task to cover the alarm log redundancy file consumption          
            if (RedundancyHelper.HasALRFileToProcess)
            {
                // A single task slot is shared by the alarm and event merges. A new merge starts
                // only when no task exists or the previous one has completed. Otherwise the
                // pending file waits for a later call.
                if (m_oRedundancyTask == null)
                    m_oRedundancyTask = Task.Run(() => ProcessAlarmHistoryRedundancyFileMerge());
                else if (m_oRedundancyTask.IsCompleted)
                    m_oRedundancyTask = Task.Run(() => ProcessAlarmHistoryRedundancyFileMerge());
            }

            // When the alarm merge has just been started, this task is not completed, so
            // the event merge waits for a later call.
            if (!RedundancyHelper.HasEVFileToProcess) return;

            // create an asynchronous task to cover the event log redundancy file consumption          
            if (m_oRedundancyTask == null)
                m_oRedundancyTask = Task.Run(() => ProcessEventHistoryRedundancyFileMerge());
            else if (m_oRedundancyTask.IsCompleted)
                m_oRedundancyTask = Task.Run(() => ProcessEventHistoryRedundancyFileMerge());
        }

        /// <summary>
        /// Events are dropped unless Info is an alarm that implements IAlarmEnabled, is currently
        /// enabled and has a non-blank tag name. The Id set in Subscribe is converted back to its
        /// AlarmFields value.
        /// </summary>
        public override void OnEvent(IEvent ev)
        {
            IAlarm alarm = ev.Info as IAlarm;
            if (alarm == null) return;                
            
            if (!(alarm is IAlarmEnabled))
                return;

            if (!((IAlarmEnabled)alarm).IsEnabled.ValueBool)
                return;

            if (string.IsNullOrEmpty(alarm.TagName.Trim()))
                return;
            
            m_oAlarmManager.onAlarmEvent(alarm, (AlarmFields)Enum.ToObject(typeof(AlarmFields), ev.Id));
        }

        #endregion
        
        #region Public server calls

        /// <summary>
        /// Registered with the alarms service. A null item is ignored; any other item is handed to
        /// the events manager.
        /// </summary>
        private void addEvent(EventItem p_oItem)
        {
            if (p_oItem == null)
                return;
            
            m_oEventsManager.OnEvent(p_oItem);
        }

        /// <summary>
        /// Retrieves an event list spawning a specific time window from the 
        /// history.
        /// </summary>
        /// <param name="start">query start time (inclusive)</param>
        /// <param name="end">query end time</param>
        /// <param name="eventHistFilter">query filter</param>
        /// <returns>list of events within the specified time span</returns>
        public EventItem[] GetEvents(DateTime start, DateTime end, AlarmHistFilter eventHistFilter)
        {
            // Whole days are read in file mode, so the list can hold events outside the range
            // until the time filter below removes them.
            List<EventItem> EventsList = new List<EventItem>();
            try
            {
                // The save type from project settings selects file or database reading on every
                // call.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.SaveType == (int)EventHistSaveType.file)
                {
                    GetEventDataFromFile(start, end, EventsList);
                }
                else
                {
                    GetEventDataFromDB(start, end, EventsList, eventHistFilter);

                    // A database query with a sort property returns rows unchanged, without the
                    // time filter or the descending sort below.
                    if (eventHistFilter != null && !string.IsNullOrEmpty(eventHistFilter.SortProperty))
                    {
                        return EventsList.ToArray();
                    }
                }

                // Both ends of the range are inclusive here, and the newest OrderTime comes first.
                // For example, a file read for day 1 at 10:00 to day 3 at 09:00 loads all three
                // days and then keeps only events inside that window.
                return EventsList.Where(oItem => oItem.EventTime >= start && oItem.EventTime <= end).OrderByDescending(oItem=>oItem.OrderTime).ToArray();
            } finally
            {
                // ToArray has already copied the result, so clearing the list does not affect the
                // returned array.
                EventsList.Clear();
            }
        }

        /// <summary>
        /// Retrieves a list of alarms from a list of tags within a specific time begn and end 
        /// query start time (inclusive) and end
        /// query end time (non-inclusive).
        /// </summary>
        /// <param name="itemsName"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="alarmHistFilter"></param>
        /// <returns></returns>
        public AlarmHistItem[] getAlarmHistoryItems(List<Tuple<string, AlarmFields>> itemsName, DateTime start, DateTime end, AlarmHistFilter alarmHistFilter)
        {
            // Retrieves the alarm list
            List<AlarmHistItem> alarms = new List<AlarmHistItem>();
            // Map to save the alarm documents found within the item names in the list.
            // Since data could be organized in different alarm configuration files it is mandatory to look at 
            // different alarm docs at the end.
            Dictionary<string, List<Tuple<string, AlarmFields>>> dicAlarmDocument = new Dictionary<string, List<Tuple<string, AlarmFields>>>();
            // The cache is emptied at the start of every query, so documents are read afresh.
            try
            {
                if (m_dicAlarmDocs == null)
                    m_dicAlarmDocs = new ConcurrentDictionary<string, ADocument>();                
                else
                    m_dicAlarmDocs.Clear();

                // Create the map to persent repetead actions based on alarm name and tagname
                Dictionary<string, Dictionary<string, List<AlarmFields>>> dicAlarmDocFile = new Dictionary<string, Dictionary<string, List<AlarmFields>>>();

                foreach (Tuple<string, AlarmFields> item in itemsName)
                {
                    // Names starting with '#' are skipped.
                    if (item.Item1.StartsWith('#'))
                        continue;

                    // Get alarm document name
                    string alarmDocName = m_oAlarmManager.GetTagAlarmDocument(item.Item1, item.Item2);

                    // The alarm manager decides the document and save type for each tag and field
                    // pair. These select the database grouping, the file grouping or the fallback
                    // lookup below.
                    int saveType = m_oAlarmManager.GetTagSaveType(item.Item1, item.Item2);

                    ADocument oAlrDoc = null;

                    // Assemble time slots to map all items accordingly
                    switch (saveType)
                    {
                        case (int)AlarmHistSaveType.database:
                            
                            // oAlrDoc is still null at this point, so the key is always the
                            // document name from the alarm manager.
                            string alarmDocNameDB = oAlrDoc == null? alarmDocName : oAlrDoc.Name;
                            // alarm map
                            if (!dicAlarmDocument.ContainsKey(alarmDocNameDB))
                                dicAlarmDocument.Add(alarmDocNameDB, new List<Tuple<string, AlarmFields>>());

                            // Database requests are grouped per document, so each document is
                            // queried once with all its tag and field pairs.
                            dicAlarmDocument[alarmDocNameDB].Add(item);

                            break;
                        // File requests are grouped per document and then per upper-cased tag
                        // name, so "Level" and "level" share one list. For example, (Level, Hi)
                        // and (level, Lo) give "LEVEL" with [Hi, Lo].
                        case (int)AlarmHistSaveType.file:

                            // Dictionary to persent alarms on a specific alarm file
                            if (!dicAlarmDocFile.TryGetValue(alarmDocName, out Dictionary<string, List<AlarmFields>> oUnique))
                            {
                                oUnique = new Dictionary<string, List<AlarmFields>>();
                                dicAlarmDocFile.Add(alarmDocName, oUnique);
                            }

                            // List of alarms (type) on a specific runtime tag/alarm (name)
                            if (!oUnique.TryGetValue(item.Item1.ToUpper(), out List<AlarmFields> oInner))
                            {
                                oInner = new List<AlarmFields>();
                                oUnique.Add(item.Item1.ToUpper(), oInner);
                            }

                            // Fields are appended without a duplicate check, so the same pair
                            // requested twice appears twice in the list.
                            oInner.Add(item.Item2);
                            break;

                        default:
                            string alarmDocNameTgn = AlarmsUtil.GetAlarmDocumentNameByTagName(item.Item1);
                            if (alarmDocNameTgn != null)
                            {
                                if (!m_dicAlarmDocs.TryGetValue(alarmDocNameTgn, out oAlrDoc))
                                {
                                    oAlrDoc = AlarmsUtil.GetAlarmDocument(alarmDocNameTgn);
                                    if (oAlrDoc != null)
                                    {
                                        m_dicAlarmDocs.TryAdd(alarmDocNameTgn, oAlrDoc);
                                    }
                                }

                                if (oAlrDoc != null)
                                {
                                    saveType = oAlrDoc.AlarmType;
                                    alarmDocName = oAlrDoc.Name;
                                }                               
                            }
                            break;                            
                    }
                }

                // The cache is emptied again once the grouping is done.
                if (m_dicAlarmDocs != null)
                {
                    m_dicAlarmDocs.Clear();
                }
                // Here when we have more than one file and database to find the requested data then we need  
                // To consider the limit to be the end and the start date
                // Step one: Getting data from database
                // Step 2: Consider the result with the limit and the type of sorting
                // Step 3: Cut the list according to limit
                // Step 4: Retunr the list in sorting and limited
                if (dicAlarmDocument.Count > 1 && alarmHistFilter != null)
                {
                    // With more than one database document the caller's filter is changed in
                    // place: Limit becomes -1 before any per-document query runs.
                    alarmHistFilter.Limit = -1;
                }
                
                // Database results are appended first and file results after them. No sorting or
                // limiting happens at this level.
                foreach (var item in dicAlarmDocument)
                    GetAlarmDataFromDB(item.Key, item.Value, start, end, alarms, alarmHistFilter);
                
                foreach (var item in dicAlarmDocFile)
                    getAlarmDataFromFile(item.Key, item.Value, start, end, alarms, alarmHistFilter);

                return alarms.ToArray();
            } finally
            {
                // The array has already been copied, so clearing the working list leaves the
                // returned result intact.
                alarms.Clear();
            }
        }

        /// <summary>
        /// Reads each calendar day of the range from the alarm files of one document. It keeps
        /// items with OrderTime in the half-open window [start, end) and returns the same list it
        /// was given. An empty or reversed range returns the list unchanged.
        /// </summary>
        public List<AlarmHistItem> getAlarmDataFromFile(string alarmDoc, Dictionary<string, List<AlarmFields>> dicItems,
                                                        DateTime start, DateTime end, List<AlarmHistItem> alarms, AlarmHistFilter alarmHistFilter)
        {
            if (start >= end)
            {
                return alarms;
            }
            List<DateTime> dicDates = GetDatesBetweenTwoDates(start, end);
            
            if (dicDates != null)
            {
                foreach (var day in dicDates)
                {
                    IList<AlarmHistItem> dayHistoryItems = m_oAlarmManager.getAlarmDataFromFile(alarmDoc, dicItems, day, alarmHistFilter);

                    // Items outside the window are disposed and their slot in the day list is set
                    // to null. Only items inside the window reach the caller's list. For example,
                    // day 1 at 22:00 to day 2 at 02:00 reads both days and keeps four hours of
                    // items.
                    for (int i = 0; i < dayHistoryItems.Count; i++)
                    {
                        if (dayHistoryItems[i].OrderTime >= start && dayHistoryItems[i].OrderTime < end)
                        {
                            alarms.Add(dayHistoryItems[i]);
                        }
                        else
                        {
                            dayHistoryItems[i].Dispose();
                            dayHistoryItems[i] = null;
                        }
                    }
                }
            }

            return alarms;
        }

        /// <summary>
        /// Appends database rows for one document to the caller's list. An empty or reversed range,
        /// or an empty document name, adds nothing.
        /// </summary>
        private List<AlarmHistItem> GetAlarmDataFromDB(string strAlarmFilterGroup, List<Tuple<string, AlarmFields>> listItemsName, DateTime start, DateTime end, List<AlarmHistItem> alarms, AlarmHistFilter alarmHistFilter)
        {
            if (start >= end)
            {
                return alarms;
            }
            if (string.IsNullOrEmpty(strAlarmFilterGroup))
            {
                return alarms;
            }

            List<object> listGroup;
            // When the filter has a "Group" entry, TagsGroup is rebuilt from scratch as a map from
            // group name to its tags. For example, ["A", null, "A"] yields only "A", because nulls
            // and repeated names are skipped.
            if (alarmHistFilter != null && alarmHistFilter.Filters != null && alarmHistFilter.Filters.TryGetValue("Group", out listGroup))
            {
                //Since the previous search contains the group, the tags cannot be filtered from the current 
                //group.

                if (alarmHistFilter.TagsGroup == null)
                    alarmHistFilter.TagsGroup = new Dictionary<string, List<string>>();
                else
                    alarmHistFilter.TagsGroup.Clear();

                foreach (object group in listGroup)
                {
                    if (group != null)
                    {
                        if (!alarmHistFilter.TagsGroup.ContainsKey(group.ToString()))
                        {
                            List<string> tagsFromGroup = TagsGroupUtil.GetTagsFromGroup(group.ToString());
                            alarmHistFilter.TagsGroup.Add(group.ToString(), tagsFromGroup);
                        }    
                    }
                }
            }

            // The date range, the tag list and the possibly extended filter all go to the alarm
            // manager in one call.
            alarms.AddRange(m_oAlarmManager.getAlarmDataFromDB(strAlarmFilterGroup, listItemsName, start, end, alarmHistFilter));

            return alarms;
        }

        /// <summary>
        /// Returns one DateTime per calendar day, from start's date to end's date inclusive. Every
        /// element keeps start's time of day. For example, day 1 at 22:00 to day 3 at 01:00 gives
        /// day 1, day 2 and day 3, each at 22:00. An empty or reversed range returns null.
        /// </summary>
        List<DateTime> GetDatesBetweenTwoDates(DateTime start, DateTime end)
        {
            if (start >= end)
            {
                return null;
            }
            List<DateTime> dates = new List<DateTime>();
            // The loop compares dates only, so end's time of day never excludes its own day.
            for (DateTime date = start; date.Date <= end.Date; date = date.AddDays(1))
                dates.Add(new DateTime(date.Ticks));
            return dates;
        }

        /// <summary>
        /// OnConnect Event, send the Oldests data
        /// from the Systems
        /// </summary>
        /// <returns></returns>
        private DateTime GetOldestEvent()
        {
            // Shared by the alarms service and the web API, and answered by the events manager.
            return m_oEventsManager.GetOldestEvent();
        }

        #endregion

        /// <summary>
        /// Always reports true to the base engine.
        /// </summary>
        public override bool IsSyncUpdate
        {
            get { return true; }
        }       

        /// <summary>
        /// Appends every event of each calendar day in the range without any time trimming;
        /// GetEvents applies the time window afterwards.
        /// </summary>
        private void GetEventDataFromFile(DateTime start, DateTime end, List<EventItem> lstEvent)
        {
            if (start >= end)
            {
                return;
            }

            // Because of the start >= end check above, the date list is never null here.
            List<DateTime> dicDates = GetDatesBetweenTwoDates(start, end);

            if (dicDates != null)
            {
                foreach (var day in dicDates)
                {
                    lstEvent.AddRange(m_oEventsManager.getEventDataFromFile(day));
                }
            }
        }

        /// <summary>
        /// The database query receives the exact range and the filter. An empty or reversed range
        /// adds nothing.
        /// </summary>
        private void GetEventDataFromDB(DateTime start, DateTime end, List<EventItem> lstEvent, AlarmHistFilter alarmHistFilter)
        {
            if (start >= end)
            {
                return;
            }

            lstEvent.AddRange(m_oEventsManager.getEventDataFromDB(start, end, alarmHistFilter));
        }
    }
}
