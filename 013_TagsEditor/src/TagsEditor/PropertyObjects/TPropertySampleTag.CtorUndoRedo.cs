/*
 * Builds a property-grid object that wraps one or more tags in child property editors and replays
 * undo and redo of their shared properties. The constructors turn each tag into a child editor
 * chosen by its interface, either from a list of selected objects or from one vector. Both
 * constructors create the same set of dictionaries and an undo history bound to the
 * commonTagProperties dictionary. Undo and Redo read the memento on top of the history and then
 * move the history. They then copy the memento's equality flag onto the matching live entry and
 * refresh that property when the memento is marked dirty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Tag;
using Kernel.Helpers;
using Memento;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region Constructor

        /// <summary>
        /// Makes one child editor per selected tag, or per item when the selection is a vector or a
        /// TagManager. The checks run from numeric to bool to plain tag, so a tag that is both
        /// ITagNumeric and ITagBool gets a numeric editor.
        /// </summary>
        public TPropertySampleTag(List<object> selectedTags)
        {

            Properties = new ObservableCollection<TProperty>();
            subPropertyDescriptors = new Dictionary<string, Dictionary<object, PropertyDescriptor>>();
            FlagStates = new Dictionary<string, bool?>();
            propertyInfosByName = new Dictionary<string, Dictionary<object, PropertyInfo>>();
            ExtraFlagStates = new Dictionary<string, bool?>();
            ChangeNotifiers = new Dictionary<string, INotifyPropertyChanged>();
            PropertyNotifiers = new Dictionary<string, INotifyPropertyChanged>();
            propertyNotifiers = new Dictionary<string, INotifyPropertyChanged>();
            isUpdating = true;
            primaryProperties = new Dictionary<string, object>();
            secondaryProperties = new Dictionary<string, object>();
            ExtraValues = new Dictionary<string, object>();
            commonTagProperties = new Dictionary<string, ICommonTagProperty>();
            // The history is given the commonTagProperties dictionary created on the line above,
            // so that assignment must come first or the history would receive null.
            undoHistory = new UndoRedoHistory<Dictionary<string, ICommonTagProperty>>(commonTagProperties);

            //from each previously selected property creates a child with read-write properties.
            for (int i = 0; i < selectedTags.Count; i++)
            {
                // An entry that is not an AbstractTypeString becomes null here and falls through
                // every type test to the final else branch.
                AbstractTypeString tag = selectedTags[i] as AbstractTypeString;

                if (tag is ITagNumeric itagnum)
                {
                    Properties.Add(new TPropertyTagNumeric(tag.AtomicName, itagnum, false));
                }
                else if (tag is ITagBool itagBoolSample)
                {
                    Properties.Add(new TPropertyBool(tag.AtomicName, itagBoolSample, false));
                }
                else if (tag is AbstractVector vectorTag)
                {
                    // A vector is expanded only when its sample is an ITag; any other vector adds
                    // no child editors.
                    if (vectorTag.getSample() is ITag)
                    {
                        // Reset comes before the MoveNext loop so the walk starts at the vector's
                        // first item whatever position an earlier enumeration left it in.
                        vectorTag.Reset();

                        while (vectorTag.MoveNext())
                        {
                            AbstractTypeString vectorItem = vectorTag.Current;

                            // Inside the vector, items that are neither numeric nor bool are cast
                            // to ITag and get a plain tag editor.
                            if (vectorItem is ITagNumeric)
                            {
                                Properties.Add(new TPropertyTagNumeric(vectorItem.AtomicName, (ITagNumeric)vectorItem, false));
                            }
                            else if (vectorItem is ITagBool)
                            {
                                Properties.Add(new TPropertyBool(vectorItem.AtomicName, (ITagBool)vectorItem, false));
                            }
                            else
                            {
                                Properties.Add(new TPropertyTag(vectorItem.AtomicName, (ITag)vectorItem, false));
                            }
                        }
                    }
                }
                else if (tag is TagManager tm)
                {
                    // A TagManager is expanded all or nothing: one child that is not an ITag stops
                    // the scan and none of its children are added. An empty TagManager keeps
                    // allTag true but adds nothing.
                    bool allTag = true;

                    for (int y = 0; y < tm.Tags.Count; y++)
                    {
                        // The child is cast to ITypeString first, so a child that is not an
                        // ITypeString counts as a non-tag as well.
                        if (!(tm.Tags[y] as ITypeString is ITag))
                        {
                            allTag = false;
                            break;
                        }
                    }

                    if (allTag)
                    {
                        for (int y = 0; y < tm.Tags.Count; y++)
                        {
                            AbstractTypeString itemTag = tm.Tags[y] as AbstractTypeString;

                            if (itemTag is ITagNumeric)
                            {
                                Properties.Add(new TPropertyTagNumeric(itemTag.AtomicName, (ITagNumeric)itemTag, false));
                            }
                            else if (itemTag is ITagBool)
                            {
                                Properties.Add(new TPropertyBool(itemTag.AtomicName, (ITagBool)itemTag, false));
                            }
                            else
                            {
                                Properties.Add(new TPropertyTag(itemTag.AtomicName, (ITag)itemTag, false));
                            }
                        }
                    }
                }
                else
                {
                    // Any other selected object is cast directly to ITag for a plain tag editor.
                    Properties.Add(new TPropertyTag(tag.AtomicName, (ITag)tag, false));
                }
            }

        }

        /// <summary>
        /// Wraps every item of a single vector, keeps the vector in m_oTagArray and then builds the
        /// common properties from the new child editors.
        /// </summary>
        public TPropertySampleTag(AbstractVector oTagArray)
        {
            Properties = new ObservableCollection<TProperty>();
            subPropertyDescriptors = new Dictionary<string, Dictionary<object, PropertyDescriptor>>();
            FlagStates = new Dictionary<string, bool?>();
            propertyInfosByName = new Dictionary<string, Dictionary<object, PropertyInfo>>();
            ExtraFlagStates = new Dictionary<string, bool?>();
            ChangeNotifiers = new Dictionary<string, INotifyPropertyChanged>();
            PropertyNotifiers = new Dictionary<string, INotifyPropertyChanged>();
            propertyNotifiers = new Dictionary<string, INotifyPropertyChanged>();
            isUpdating = true;
            primaryProperties = new Dictionary<string, object>();
            secondaryProperties = new Dictionary<string, object>();
            ExtraValues = new Dictionary<string, object>();
            commonTagProperties = new Dictionary<string, ICommonTagProperty>();
            undoHistory = new UndoRedoHistory<Dictionary<string, ICommonTagProperty>>(commonTagProperties);

            // The vector is stored before it is enumerated, so the loop below walks the same
            // instance that the object keeps.
            m_oTagArray = oTagArray;

            AbstractTypeString oItem;

            m_oTagArray.Reset();

            while (m_oTagArray.MoveNext())
            {
                oItem = m_oTagArray.Current;

                // Same order as in the list constructor: numeric first, then bool, then any other
                // item as a plain tag.
                if (oItem is ITagNumeric)
                {
                    Properties.Add(new TPropertyTagNumeric(oItem.AtomicName, (ITagNumeric)oItem, false));
                }
                else if (oItem is ITagBool)
                {
                    Properties.Add(new TPropertyBool(oItem.AtomicName, (ITagBool)oItem, false));
                }
                else
                {
                    Properties.Add(new TPropertyTag(oItem.AtomicName, (ITag)oItem, false));
                }

            }

            // Runs only after Properties is fully filled, so it sees every child editor.
            CreateCommomProps();

        }
        #endregion

        #region Methods

        /// <summary>
        /// Undo de operação.
        /// </summary>
        public bool Undo()
        {

            if (undoHistory.CanUndo)
            {
                // The top entry is peeked before undoHistory.Undo() runs, because that call moves
                // the history past the entry. A top entry that is not a PropertyValueMemento still
                // gets undone but skips the bookkeeping below.
                TagPropertiesMemento.PropertyValueMemento itemUndoChanged = undoHistory.PeekUndo() as TagPropertiesMemento.PropertyValueMemento;

                undoHistory.Undo();

                if (itemUndoChanged != null)
                {
                    // When the saved value is not an ICommonTagProperty, nothing is refreshed, yet
                    // the method still returns true.
                    ICommonTagProperty itemEntry = itemUndoChanged.GetSavedValue() as ICommonTagProperty;

                    if (itemEntry != null)
                    {
                        try
                        {
                            // isUpdating stays false while the entry is updated and refreshed. The
                            // finally block sets it back to true even if the refresh throws.
                            isUpdating = false;

                            // The live entry is looked up by property name, primary dictionary
                            // first and then secondary. When neither holds the name, the saved
                            // value itself receives the equality flag.
                            if (primaryProperties.ContainsKey(itemUndoChanged.GetPropertyName()))
                            {
                                // If the primary value is not an ICommonTagProperty, the as-cast
                                // yields null here.
                                itemEntry = primaryProperties[itemUndoChanged.GetPropertyName()] as ICommonTagProperty;
                            }
                            else if (secondaryProperties.ContainsKey(itemUndoChanged.GetPropertyName()))
                            {
                                itemEntry = secondaryProperties[itemUndoChanged.GetPropertyName()] as ICommonTagProperty;
                            }

                            itemEntry.IsCommonPropertyEqual = itemUndoChanged.GetUseCommonEquality();

                            // Only entries saved as dirty cause a refresh of that property across
                            // the wrapped tags.
                            if (itemUndoChanged.GetIsDirty())
                            {
                                RefreshCommonProperties(itemUndoChanged.GetPropertyName());
                            }
                        }
                        finally
                        {
                            isUpdating = true;
                        }
                    }
                }

                // True means the history had an entry to undo, not that a property was updated.
                return true;
            }
            return false;
        }


        /// <summary>
        /// Mirrors Undo for the redo stack. It adds one step: it restores enabled states that
        /// depend on a secondary boolean property.
        /// </summary>
        public bool Redo()
        {

            if (undoHistory.CanRedo)
            {
                // The entry is peeked before undoHistory.Redo() runs, for the same reason as in
                // Undo.
                TagPropertiesMemento.PropertyValueMemento entry = undoHistory.PeekRedo() as TagPropertiesMemento.PropertyValueMemento;

                undoHistory.Redo();

                if (entry != null)
                {

                    ICommonTagProperty commonEntryRedo = entry.GetSavedValue() as ICommonTagProperty;

                    if (commonEntryRedo != null)
                    {
                        try
                        {
                            // Cleared while the entry is rewritten, and set back to true in the
                            // finally block below.
                            isUpdating = false;

                            if (primaryProperties.ContainsKey(entry.GetPropertyName()))
                            {
                                commonEntryRedo = primaryProperties[entry.GetPropertyName()] as ICommonTagProperty;
                            }
                            else if (secondaryProperties.ContainsKey(entry.GetPropertyName()))
                            {
                                commonEntryRedo = secondaryProperties[entry.GetPropertyName()] as ICommonTagProperty;

                                // Dependent enabled states are restored only for secondary
                                // properties whose notifier in propertyNotifiers lists them, and only
                                // when the saved value is a PropBool.
                                if (propertyNotifiers.ContainsKey(entry.GetPropertyName()))
                                {
                                    // The dependent names are looked up in PropertyNotifiers, a
                                    // different dictionary from propertyNotifiers, which holds the
                                    // source notifier. If the saved PropBool is true, every listed
                                    // notifier that implements IPropertyEnabled is enabled; if it
                                    // is false, each is disabled.
                                    INotifyPropertyChanged prop = propertyNotifiers[entry.GetPropertyName()];

                                    if (prop is Editors.PropertyObjects.IEnabledProperties && entry.GetSavedValue() is Editors.PropertyObjects.PropBool)
                                    {
                                        foreach (string propName in ((Editors.PropertyObjects.IEnabledProperties)prop).GetPropertiesNamesToEnabled())
                                        {
                                            if (PropertyNotifiers.ContainsKey(propName) && (PropertyNotifiers[propName] is Editors.PropertyObjects.IPropertyEnabled))
                                            {
                                                ((Editors.PropertyObjects.IPropertyEnabled)PropertyNotifiers[propName]).IsEnabled = ((Editors.PropertyObjects.PropBool)entry.GetSavedValue()).Value;
                                            }
                                        }
                                    }
                                }
                            }

                            // This runs for primary, secondary and unmatched names alike, after
                            // any enabled-state update.
                            commonEntryRedo.IsCommonPropertyEqual = entry.GetUseCommonEquality();

                            if (entry.GetIsDirty())
                            {
                                RefreshCommonProperties(entry.GetPropertyName());
                            }
                        }
                        finally
                        {
                            isUpdating = true;
                        }
                    }

                }

                // Returns true whenever CanRedo held, even if the top entry was not a
                // PropertyValueMemento.
                return true;
            }

            return false;
        }


        #endregion
    }
}
