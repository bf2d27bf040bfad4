/*
 * Holds the event wiring and per-instance state of a data grid for editing tag items. Two routed
 * events let handlers be attached through the element tree. Static events are shared by every grid
 * instance. Their register helpers first remove any matching handler and then add it once, so
 * repeated registration does not duplicate calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers.Controls;
using Kernel.Tag;
using Editors.Controls.Validation;

namespace Editors.Controls
{
    public partial class TagsGrid : DataGridFix, IDisposable
    {
        public static readonly RoutedEvent BrowseItemEvent;
        /// <summary>
        /// Add and remove go through the element's routed event store via AddHandler and
        /// RemoveHandler, not through a delegate field.
        /// </summary>
        public event RoutedEventHandler BrowseItem
        {
            add { AddHandler(BrowseItemEvent, value); }
            remove { RemoveHandler(BrowseItemEvent, value); }
        }

        public static readonly RoutedEvent OnChangeEvent;
        public event RoutedEventHandler OnChange
        {
            add { AddHandler(OnChangeEvent, value); }
            remove { RemoveHandler(OnChangeEvent, value); }
        }

        public static event DocumentExists DocumentExistsEvent;
        public static event SaveDocument SaveDocumentEvent;

        public static void RegisterSaveDocumentEvent(SaveDocument handler)
        {
            // Removing an existing copy first means that registering the same handler repeatedly
            // still leaves exactly one subscription.
            if (SaveDocumentEvent != null)
                UnregisterSaveDocumentEvent(handler);
            SaveDocumentEvent += handler;
        }

        public static void UnregisterSaveDocumentEvent(SaveDocument handler)
        {
            if (SaveDocumentEvent is not null)
            {
                // GetInvocationList returns an array, so removals inside the loop do not disturb
                // the iteration. Each matching entry triggers one removal, so a handler added
                // three times is removed three times.
                Delegate[] l = SaveDocumentEvent.GetInvocationList();
                for (int i = 0; i < l.Length; i++)
                {
                    Delegate d = l[i];
                    // Matching on Target and Method treats a new delegate built from the same
                    // method on the same object as the same handler.
                    if (d.Target == handler.Target && d.Method == handler.Method)
                    {
                        SaveDocumentEvent -= handler;
                    }
                }
            }
        }

        public static event Refresh RefreshEvent;
        public static void RegisterRefreshEvent(Refresh handler)
        {
            // This follows the same rule as RegisterSaveDocumentEvent, written as two branches:
            // with no subscribers it simply adds, and otherwise it removes a match before adding.
            if (RefreshEvent == null)
                RefreshEvent += handler;
            else
            {
                UnregisterRefreshEvent(handler);
                RefreshEvent += handler;
            }
        }

        public static void UnregisterRefreshEvent(Refresh handler)
        {
            if (RefreshEvent is not null)
            {
                Delegate[] l = RefreshEvent.GetInvocationList();
                for (int i = 0; i < l.Length; i++)
                {
                    Delegate d = l[i];
                    if (d.Target == handler.Target && d.Method == handler.Method)
                    {
                        RefreshEvent -= handler;
                    }
                }
            }
        }

        public static event UpdateLogicalTree UpdateLogicalTreeEvent;

        private List<TagsListItem> oItems;
        public ObservableCollection<TagsListItem> oTagsList = new ObservableCollection<TagsListItem>();
        private string oHostName;
        public string HostName
        {
            // A null host name yields "this", while a host name of "Panel" yields "this.Panel".
            get { return oHostName == null ? "this" : "this." + oHostName; }
            set { oHostName = value; }
        }
        /// <summary>
        /// Each access builds a new list, so later changes to oTagsList do not alter a list already
        /// returned, though the items in both are the same references.
        /// </summary>
        private List<TagsListItem> oTags => oTagsList.Select(ti => ti).ToList();
        public bool TGridCellChanged = false;
        private bool oEditScaledVal = false;
        public bool canOrder = false;
        private bool oInsertNewTag = false;

        private string oCurrentFolder;
        private bool oTagsChanged = false;
        private bool oTagsRefreshed = false;
        private bool oTagsSerialized = false;
        private bool oTagsLoaded = false;
        private bool oDisposed = false;

        private bool oInserting = false;
        private List<Kernel.Tag.ITypeString> oCustomVariables;
        private Dictionary<string, TagManager> oCustomVariablesWithGroup;

        private TagsListItem oStopThreading;
        private TagsListItem oStartThreading;
        private List<TagsListErrorItem> oErrList;
        private int oPrevRowsCount = 0;

        private TagsValidationRules valRules = new();
    }
}
