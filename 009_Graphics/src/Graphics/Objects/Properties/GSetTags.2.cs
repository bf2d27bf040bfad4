using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using WPFHelpers;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties;

[DataContract(Name ="GSetTags", Namespace = "Graphics.Objects.Properties")]
[KnownType(typeof(LogicalExpr))]
public class GSetTags : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
{
    #region Data Members

    [DataMember(Name = "TagsAndValues")]
    [Browsable(false)]
    private PHIObservableCollectionWpf<TagToSet> _tagsAndValues;

    #endregion Data Members

    #region Properties

    /// <summary>
    /// List of tag-value structures
    /// </summary>
    public PHIObservableCollectionWpf<TagToSet> TagsAndValues
    {
        get { return _tagsAndValues; }
        set
        {
            if (_tagsAndValues != value)
            {
                // Skipping SetChanging during undo/redo keeps replaying a change from recording a
                // new undo step, while SetChanged still updates bound views.
                if (!InUndoRedo)
                    SetChanging("TagsAndValues");
                _tagsAndValues = value;
                SetChanged("TagsAndValues");
            }
        }
    }
    public string TooltipGSetTags
    {
        get
        {
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                return null;
            return StringTable.PropertyGrid_SetTags;
        }
    }
    /// <summary>
    /// Does not serialize
    /// </summary>
    private bool isValidating;

    #endregion Properties

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="GSetTags"/> class.
    /// </summary>
    public GSetTags()
        : base()
    {
        // Starts as equal so that a fresh instance is not flagged as differing from other objects
        // before any comparison.
        m_bIsCommonPropertyEqual = true;

        _tagsAndValues = new PHIObservableCollectionWpf<TagToSet>();
        // The field was assigned just above, so this branch does not run in this constructor.
        if (TagsAndValues == null)
            TagsAndValues = new PHIObservableCollectionWpf<TagToSet>();
        SetChanged("TagsAndValues");
    }

    #endregion Ctor

    #region Methods

    /// <summary>
    /// Creates a list of tag-value elements for copying elements
    /// </summary>
    /// <returns>Copy of the tag-value list</returns>
    public PHIObservableCollectionWpf<TagToSet> CloneItems()
    {
        var cloned = new PHIObservableCollectionWpf<TagToSet>();
        foreach (var item in TagsAndValues)
        {
            // Every entry is rebuilt from Tag and Value, so the copy shares no row objects with
            // this list and editing one list does not change the other.
            var asao = item as TagToSet;
            cloned.Add(new TagToSet(asao.Tag, asao.Value));
        }

        return cloned;
    }

    public void UpdateItems(PHIObservableCollectionWpf<TagToSet> newItems)
    {
        // The clear runs before InUndoRedo is raised, so it still reports SetChanging; the re-adds
        // below do not, which makes the whole replacement one undoable step.
        TagsAndValues.Clear();

        var undoRedoOld = InUndoRedo;
        InUndoRedo = true;
        foreach (var item in newItems)
        {
            var asao = item as TagToSet;
            TagsAndValues.Add(new TagToSet(asao.Tag, asao.Value));
        }

        // Restores the caller's flag instead of setting false, so a call made during undo/redo
        // leaves that mode on.
        InUndoRedo = undoRedoOld;
    }


    /// <summary>
    /// Validates null-values in the elements
    /// </summary>
    public void ValidateEmptyItem()
    {
        if (_tagsAndValues != null)
        {
            var undoRedoOld = InUndoRedo;
            // isValidating stops Items_CollectionChanged from raising SetChanged for the blank
            // row, and InUndoRedo stops SetChanging, so adding it does not count as a user edit.
            isValidating = true;
            InUndoRedo = true;

            // Adds a blank row only when the list is empty or its last row has a tag or a value,
            // so repeated calls keep exactly one trailing blank row for entry. Example: rows
            // (A,1),(B,2) become (A,1),(B,2),("","").
            if (_tagsAndValues.Count == 0 ||
                !String.IsNullOrEmpty(_tagsAndValues.Last().Tag) ||
                !String.IsNullOrEmpty(_tagsAndValues.Last().Value))
            {
                _tagsAndValues.Add(new TagToSet());
            }

            isValidating = false;
            InUndoRedo = undoRedoOld;
        }
    }

    #region Set Notification Changes

    /// <summary>
    /// Items of collection have changed
    /// </summary>
    /// <param name="sender">The collection</param>
    /// <param name="e">Arguments</param>
    private void Items_PropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        // Only the changing side is suppressed during undo/redo; Items_PropertyChanged below
        // always reports, keeping views current.
        if (InUndoRedo)
            return;
        SetChanging("Items");
    }

    /// <summary>
    /// Items of collection have changed
    /// </summary>
    /// <param name="sender">The collection</param>
    /// <param name="e">Arguments</param>
    private void Items_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        SetChanged("Items");
    }

    /// <summary>
    /// Items of collection have changed
    /// </summary>
    /// <param name="sender">The collection</param>
    /// <param name="e">Arguments</param>
    private void Items_CollectionChanging(object sender, PropertyChangingEventArgs e)
    {
        if (InUndoRedo)
            return;
        SetChanging("TagsAndValues");
    }

    /// <summary>
    /// Items of collection have changed
    /// </summary>
    /// <param name="sender">The collection</param>
    /// <param name="e">Arguments</param>
    private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // The changed notification is always skipped while ValidateEmptyItem adds its blank row,
        // but hooks below are still attached to that row.
        if (!isValidating)
            SetChanged("TagsAndValues");

        // Only NewItems[0] is hooked, so an Add event carrying several items leaves the rest
        // without change notifications on their fields.
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
        {
            var newItem = e.NewItems[0] as TagToSet;
            if (newItem != null)
            {
                newItem.RegisterOnPropertyChanging(Items_PropertyChanging);
                newItem.RegisterOnPropertyChanged(Items_PropertyChanged);
            }
        }
    }

    /// <summary>
    /// Sets changing and changed events for the given item or the tag items
    /// </summary>
    public void SetItemsNotificationChanges(GAlarmItem item = null)
    {
        if(item != null)
        {
            item.RegisterOnPropertyChanged(Items_PropertyChanged);
            item.RegisterOnPropertyChanging(Items_PropertyChanging);

            return;
        }

        // Handlers are added on each call, so calling this twice for the same items makes every
        // change report more than once.
        foreach (TagToSet tagItems in TagsAndValues)
        {
            tagItems.RegisterOnPropertyChanged(Items_PropertyChanged);
            tagItems.RegisterOnPropertyChanging(Items_PropertyChanging);
        }
    }

    /// <summary>
    /// Sets changing and changed events for the tag items and the collection
    /// </summary>
    public void SetNotificationChanges()
    {
        foreach (TagToSet tagItems in TagsAndValues)
        {
            tagItems.RegisterOnPropertyChanged(Items_PropertyChanged);
            tagItems.RegisterOnPropertyChanging(Items_PropertyChanging);
        }
        // Hooks the collection itself as well as its current items; later additions are hooked by
        // Items_CollectionChanged.
        TagsAndValues.RegisterOnCollectionChanged(Items_CollectionChanged);
        TagsAndValues.RegisterOnPropertyChanging(Items_CollectionChanging);
    }
    #endregion Set Notification Changes

    #region Clone

    /// <summary>
    /// Creates a new instance of current element. 
    /// </summary>
    /// <returns>The cloned instance</returns>
    public object Clone()
    {
        var cloned = new GSetTags();
        var items = new PHIObservableCollectionWpf<TagToSet>();

        foreach (var item in TagsAndValues)
        {
            var asao = item as TagToSet;
            items.Add(new TagToSet(asao.Tag, asao.Value));
        }

        // Assigning through the property raises SetChanged on the new clone; the clone has no
        // collection or item handlers until SetNotificationChanges is called on it.
        cloned.TagsAndValues = items;
        return cloned;
    }

    #endregion Clone

    /// <summary>
    /// Compares this instance with the specified object
    /// </summary>
    /// <param name="obj">Object to compare with</param>
    /// <returns>
    ///  1, if obj is null or not a <see cref="GSetTags"/>,
    ///  1, if obj does not equals null and number of items are unequal
    ///  1, if obj does not equals null and number of items are equal and one item does not exists in
    ///     the other collection.
    ///  0, if obj does not equals null and number of items is equal and all items exists in the other
    ///     collection.
    /// </returns>
    public int CompareTo(object obj)
    {
        if (obj is not GSetTags asao)
            return 1;

        // Same count required
        if (TagsAndValues.Count != asao.TagsAndValues.Count)
            return 1;

        // Fill list
        List<string> list = new();
        foreach (var item1 in TagsAndValues)
        {
            var i = item1 as TagToSet;
            // Tag and value are joined without a separator, so ("AB","1") and ("A","B1") produce
            // the same key and compare as equal.
            list.Add(i.Tag + i.Value);
        }

        bool itemFound = false;
        // Checks only that every item of obj occurs in this list; duplicates are not counted. With
        // equal counts, (A,1),(A,1) against (A,1),(B,2) gives 1, but the reverse order gives 0.
        foreach (var item2 in asao.TagsAndValues)
        {
            var i = item2 as TagToSet;
            if (!list.Contains(i.Tag + i.Value))
            {
                itemFound = true;
                break;
            }
        }

        // Returns only 0 or 1, never -1, so the result serves as an equality test, not an
        // ordering.
        return !itemFound ? 0 : 1;
    }

    #region ICommonProperty

    /// <summary>
    /// Sets the value of the common property
    /// </summary>
    /// <param name="newValue">The value to set</param>
    /// <param name="propertyName">Name of the property</param>
    public void SetValue(object newValue, string propertyName)
    {
        var setTags = newValue as GSetTags;
        if (setTags != null)
            UpdateItems(setTags.TagsAndValues);

        // Raised even when newValue is not a GSetTags and nothing was copied.
        SetChanged("TagsAndValues");
    }

    private bool m_bIsCommonPropertyEqual;
    /// <summary>
    /// Is common property equal
    /// </summary>
    [Browsable(false)]
    public bool IsCommonPropertyEqual
    {
        get { return m_bIsCommonPropertyEqual; }
        set
        {
            if (m_bIsCommonPropertyEqual != value)
            {
                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
    }

    /// <summary>
    /// Event clone validation events
    /// </summary>
    /// <param name="oTargetObject">Target</param>
    public virtual void CloneValidationEvents(object oTargetObject)
    {
    }

    /// <summary>
    /// Key data have an error, the properties contains an error data
    /// </summary>
    [Browsable(false)]
    public bool HasError
    {
        get { return false; }
    }

    #endregion ICommonProperty

    #region IValidatable

    /// <summary>
    /// Validates the specified text
    /// </summary>
    /// <param name="text">Key value</param>
    /// <param name="errors">Errors detected</param>
    /// <param name="propertyName">Name of the property</param>
    /// <returns>Value indicates whether validation is successful</returns>
    public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
    {
        return true;
    }

    #endregion IValidatable

    #region ITooltip

    public void UpdateTooltip()
    {
        SetChanged("TooltipName");
    }

    #endregion ITooltip
    #endregion Methods

}
