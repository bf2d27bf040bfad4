/*
 * Holds the per-client state of one web viewer: queued tag changes per screen, per-document
 * liveness counters and tag subscriptions, viewer tag start values, the current user and login
 * blocking. AddItemForUpdate copies a change into the queue of every screen in Screens, and
 * IsAlive empties those queues when no alive count has come in since ResetCount. Documents are
 * tracked by zeroing their counters with ResetViewerDocsCount, counting with
 * IncrementCount(docName), then calling CheckCloseDocs, whose results can be passed to
 * CheckTagsToUnsubscribe. For login, IncrementLoginAttempts counts failures, ShouldBlockLogin asks
 * SecurityHelper, and BlockLogin starts the timed block that IsLoginBlocked checks.
 */
using Kernel;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using Timer = System.Timers.Timer;
using ConfigSuite.Security;
using Kernel.Security;
using ConfigSuite.ProjectSettings;

namespace WebAppServerApi.Classes
{
    public class WebViewer
    {
        private string _id;

        public string Id
        {
            get { return _id; }
            set { this._id = value; }
        }
        public List<ViewerTagItem> ViewerTags { get; set; }

        /// <summary>
        /// Keyed by the entries of Screens, as filled by AddItemForUpdate; each list holds the
        /// changes still waiting for that screen.
        /// </summary>
        public Dictionary<string, List<ChangedItemWithType>> Items { get; set; }

        public List<string> Screens { get; set; }
        /// <summary>
        /// Array with the items subscribed to each document
        /// </summary>
        public Dictionary<string, HashSet<string>> ItemsSubscribeByDoc { get; set; }
        /// <summary>
        /// Counts alive reports per document since the last ResetViewerDocsCount; a value of zero
        /// is what CheckCloseDocs treats as closed.
        /// </summary>
        public Dictionary<string, int> DocsAlives { get; set; }
        public List<AlarmEventHistItem> EventItems { get; set; }

        public HashSet<string> PropertyIndexes { get; set; }
        public List<string> RemovedProperties { get; set; }

        /// <summary>
        /// stores the version of a project that the web client can display (to load new/existent screens)
        /// </summary>
        public Dictionary<string, int> TagManagerVersion { get; set; }

        private bool _needsReload;
        public bool NeedsReload
        {
            get { return _needsReload; }
            set { _needsReload = value; }
        }

        /// <summary>
        /// Raised by IncrementCount and zeroed by ResetCount; IsAlive only tests whether it is at
        /// least one.
        /// </summary>
        private int _aliveCount;

        private User _currentUser;
        public User CurrentUser
        {
            get { return _currentUser; }
            set { this._currentUser = value; }
        }

        private DateTime _activatedTime;
        public DateTime ActivatedTime
        {
            get { return _activatedTime; }
            set { this._activatedTime = value; }
        }

        /// <summary>
        /// MinValue means no block has been set, so the elapsed time is huge and IsLoginBlocked is
        /// false.
        /// </summary>
        private DateTime loginBlockedTime = DateTime.MinValue;
        public DateTime LoginBlockedTime
        {
            get { return loginBlockedTime; }
        }

        /// <summary>
        /// Converts the configured block minutes to seconds and subtracts the seconds since
        /// BlockLogin, e.g. 5 minutes is 300 seconds and a block set 120 seconds ago gives 180.
        /// </summary>
        public int LoginBlockSecondsLeft
        {
            get 
            {
                int actualSeconds;
                TimeSpan blockedTime;


                blockedTime = new TimeSpan(0, ProjectSettingsHandler.SecuritySettings.LoginBlockedTime, 0);
                int blockSeconds = (int)blockedTime.TotalSeconds;

                blockedTime = DateTime.Now - loginBlockedTime;
                actualSeconds = (int)blockedTime.TotalSeconds;

                return (blockSeconds - actualSeconds);

            }
        }
        private int loginTries;
        public int LoginAttempts
        {
            get { return loginTries; }
        }

        public bool IsLoginBlocked
        {
            get 
            {
                // A block holds while the time since BlockLogin is under the configured minutes,
                // e.g. with 5 minutes a block set 4 minutes ago is still active.
                TimeSpan blockedTime = TimeSpan.FromMinutes(ProjectSettingsHandler.SecuritySettings.LoginBlockedTime);
                TimeSpan difTime = DateTime.Now - loginBlockedTime;
               
                return (difTime < blockedTime);
            }
        }

        public bool ShouldBlockLogin
        {
            // Inverts the helper's answer, so this is true when CheckBlockLoginTries rejects the
            // current failure count.
            get { return !SecurityHelper.CheckBlockLoginTries(loginTries); }
        }

        /// <summary>
        /// Loads the viewer tag list from TagManager, starts with the default user and empty
        /// collections, and leaves the login unblocked.
        /// </summary>
        public WebViewer()
        {
            loginBlockedTime = DateTime.MinValue;
            InitViewerTagList();
            this.CurrentUser = SecurityHandler.DefaultUser;
            this.ActivatedTime = DateTime.Now;
            this.PropertyIndexes = new HashSet<string>();
            this.RemovedProperties = new List<string>();
            this.TagManagerVersion = new Dictionary<string, int>();
            this.ItemsSubscribeByDoc = new Dictionary<string, HashSet<string>>();
            this.DocsAlives = new Dictionary<string, int>();
            this.Items = new Dictionary<string, List<ChangedItemWithType>>();
            this.Screens = new List<string>();
            this.EventItems = new List<AlarmEventHistItem>();
        }

        public void AddItemForUpdate(ChangedItemWithType item)
        {          
            // Locks Items, the same lock IsAlive takes before clearing, so a change is not queued
            // into a dictionary being emptied.
            lock (this.Items)
            {
                // The item goes to every current screen; with Screens empty nothing is queued.
                foreach (string tag in this.Screens)
                {
                    List<ChangedItemWithType> cit;
                    if (!this.Items.TryGetValue(tag, out cit))
                    {
                        cit = new List<ChangedItemWithType>();
                        this.Items.Add(tag, cit);
                    }

                    // Merges by Key so repeated changes to one key update the queued entry instead
                    // of adding another. Because the same item instance is added to each screen's
                    // list, a later in-place update through one list shows in every list holding
                    // it.
                    ChangedItemWithType cit2 = cit.FirstOrDefault(i => i.Key == item.Key);
                    if (cit2 != null)
                    {
                        cit2.Type = item.Type;
                        cit2.Value = item.Value;
                    }
                    else
                    {
                        cit.Add(item);
                    }
                }
            }

        }

        public void IncrementCount()
        {
            this._aliveCount++;
        }
        /// <summary>
        /// If DocsAlives is null it is replaced with an empty dictionary and this call's count is
        /// not recorded.
        /// </summary>
        public void IncrementCount(string docName)
        {
            if (this.DocsAlives != null)
            {
                lock (this.DocsAlives)
                {
                    if (!this.DocsAlives.ContainsKey(docName))
                    {
                        this.DocsAlives.Add(docName, 1);
                    }
                    else
                    {
                        this.DocsAlives[docName]++;
                    }
                }
            }
            else
            {
                this.DocsAlives = new Dictionary<string, int>();
            }



        }
        public void ResetCount()
        {
            this._aliveCount = 0;
        }

        /// <summary>
        /// Zeroes each counter but keeps the keys, so a document that does not report before
        /// CheckCloseDocs runs is reported as closed.
        /// </summary>
        public void ResetViewerDocsCount()
        {
            if (this.DocsAlives != null)
            {
                lock (this.DocsAlives)
                {
                    foreach (string key in this.DocsAlives.Keys)
                    {
                        this.DocsAlives[key] = 0;
                    }
                }
            }
            else
            {
                this.DocsAlives = new Dictionary<string, int>();
            }

             

        }
        /// <summary>
        /// Returns false when no count has come in since the last ResetCount, and then also
        /// discards the page's pending changes.
        /// </summary>
        public bool IsAlive()
        {
            // With no count since ResetCount, e.g. ResetCount then IsAlive with no IncrementCount
            // between, the queued changes are dropped and false is returned.
            if (this._aliveCount < 1)
            {
                lock (this.Items)
                {
                    this.Items.Clear();
                }


                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks if a document has closed to reset count
        /// </summary>
        /// <returns></returns>
        public HashSet<string> CheckCloseDocs()
        {
            HashSet<string> closedDocs = new HashSet<string>();
            // Only reads the counters; the closed documents stay in DocsAlives and
            // ItemsSubscribeByDoc.
            lock (this.DocsAlives)
            {
                foreach (string docName in this.DocsAlives.Keys)
                {
                    // if the document is closed, add to the list
                    if (this.DocsAlives[docName] == 0)
                    {
                        closedDocs.Add(docName);
                    }
                }
            }
            return closedDocs;
        }

        /// <summary>
        /// When a document is closed we need to verify if another opened one needs some tag of the tags it had opened
        /// </summary>
        /// <param name="docName">The name of the doc that was closed</param>
        /// <param name="tags">The tags it was using that now will be free</param>
        public List<string> CheckTagsToUnsubscribe(string docName, HashSet<string> tags)
        {
            List<string> tagsToSubscribe = new List<string>();
            foreach (string tag in tags)
            {
                // FirstOrDefault on a dictionary yields a default pair whose Value is null when no
                // other document holds the tag, which is what the next check detects. The returned
                // list holds only tags no other document subscribes to.
                var anotherDocHasTag = this.ItemsSubscribeByDoc.FirstOrDefault(kvp => kvp.Key != docName && kvp.Value != null && kvp.Value.Contains(tag));

                if (anotherDocHasTag.Value == null)
                {
                    tagsToSubscribe.Add(tag);
                }
            }
            return tagsToSubscribe;
        }

        /// <summary>
        /// Keeps only the part after the last slash, e.g. "Area/Line/Temp" becomes "Temp", so
        /// lookups in GetViewerTagValue use short names.
        /// </summary>
        private void InitViewerTagList()
        {
            ViewerTags = new List<ViewerTagItem>();
            List<ITag> allTags = TagManager.GetViewerTags();

            foreach (ITag tag in allTags)
            {
                string tagName = tag.Name.ValueString;
                if (tagName.Contains("/"))
                {
                    tagName = tagName.Split("/").Last();
                }

                ViewerTagItem vitem = new ViewerTagItem(tagName, (int)tag.Type, tag.InitialValue.Value);

                ViewerTags.Add(vitem);
            }
        }

        public ViewerTagItem GetViewerTagValue(string tagName)
        {
            if (this.ViewerTags == null)
            {
                InitViewerTagList();
            }


            // Matching is case-insensitive through ToUpper and the first match wins; a null or
            // empty name returns null without searching.
            if (!string.IsNullOrEmpty(tagName))
            {
                foreach (ViewerTagItem viewerTag in this.ViewerTags)
                {
                    if (viewerTag.TagName.ToUpper() == tagName.ToUpper())
                    {
                        return viewerTag;
                    }
                }
                return null;
            }
            else
            {
                return null;
            }


        }

        public void ResetLoginAttempts()
        {
            loginTries = 0;
        }

        public void IncrementLoginAttempts()
        {
            loginTries++;
        }

        /// <summary>
        /// Stamps the block start and clears the failure count, so counting starts again from zero
        /// after the block.
        /// </summary>
        public void BlockLogin()
        {
            loginBlockedTime = DateTime.Now;
            ResetLoginAttempts();
        }
    }
}
