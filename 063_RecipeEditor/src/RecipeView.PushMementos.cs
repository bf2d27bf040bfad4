/*
 * Turns property-change notifications from the recipe view into undo/redo mementos and records
 * them in the history. ProcessPropertyChanging sorts by property name: recipe settings such as
 * path, triggers and type index go to their own Push helpers, which read the current setting
 * value. Smart-item and anchor names are decoded from PHIPropertyChangingEventArgs into change,
 * add or remove mementos. Each memento identifies its target by its position in
 * referencedElements, not by reference. Built mementos go through PushRecipeMemento; smart changes
 * that yield no memento call SaveSmart instead.
 */
namespace RecipeEditor
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using Editors;
    using Editors.Controls;
    using global::RecipeEditor.Mementos;
    using global::RecipeEditor.Objects.Properties;
    using WPFHelpers;
    using WPFHelpers.Controls;

    public partial class RecipeView : ScrollViewer, IView
    {
        protected virtual void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            string propertyName = e.PropertyName;
            SmartItem smartItem = null;
            AnchorItem anchorItem = null;
            RecipeMemento memento = null;

            // Listed smart-config names fall through to the child-object decoding below, named
            // settings push their own memento and return, and any other name is ignored.
            switch (propertyName)
            {
                case "Tag":
                case "Line":
                case "Token":
                case "Quant1":
                case "Quant2":
                case "UntilEnd1":
                case "UntilEnd2":
                case "SmartItems":
                case "ValueAnchored":
                    break;

                case "TypeIndex":
                    PushTypeIndexMemento();
                    return;

                case "RecipePath":
                    PushRecipePathMemento();
                    return;

                case "TriggerLoad":
                    PushTriggerLoadMemento();
                    return;

                case "TriggerSave":
                    PushTriggerSaveMemento();
                    return;

                case "RelativePath":
                    PushRelativePathMemento();
                    return;

                default:
                    return;
            }

            // The kind of memento follows from ChildObject: a SmartItem, an object array, or, for
            // "Remove" and "Add" change types, an index or nothing.
            if (e is PHIPropertyChangingEventArgs eventArgs)
            {
                if (eventArgs.ChildObject is SmartItem smartData)
                {
                    memento = new RecipeSmartItemChangedMemento(
                        referencedElements.IndexOf(Document),
                        settings.SmartConfig.SmartItems.IndexOf(smartData),
                        smartData.Clone() as SmartItem);
                }
                else if (eventArgs.ChildObject is object[] indices)
                {
                    // The array carries a smart item and an anchor in either order, so each of the
                    // first two slots is tested for both types; if both slots hold the same type,
                    // the second slot's value wins.
                    if (indices.Length > 0)
                    {
                        if (indices[0] is SmartItem)
                        {
                            smartItem = indices[0] as SmartItem;
                        }
                        else if (indices[0] is AnchorItem)
                        {
                            anchorItem = indices[0] as AnchorItem;
                        }
                    }

                    if (indices.Length > 1)
                    {
                        if (indices[1] is SmartItem)
                        {
                            smartItem = indices[1] as SmartItem;
                        }
                        else if (indices[1] is AnchorItem)
                        {
                            anchorItem = indices[1] as AnchorItem;
                        }
                    }

                    // A memento is built only when both parts were found; otherwise it stays null
                    // and the change falls through to SaveSmart.
                    if (smartItem != null && anchorItem != null)
                    {
                        memento = new RecipeAnchorItemChangedMemento(
                            referencedElements.IndexOf(Document),
                            settings.SmartConfig.SmartItems.IndexOf(smartItem),
                            anchorItem.Clone() as AnchorItem,
                            smartItem.Anchors.IndexOf(anchorItem));
                    }
                }
                else if (eventArgs.ChangingType == "Remove")
                {
                    // The item is fetched from SmartItems by the removed index so the memento
                    // keeps the object together with its position.
                    if (eventArgs.ChildObject is int removeIndex)
                    {
                        memento = new RecipeSmartItemsRemoveMemento(
                            referencedElements.IndexOf(Document),
                            settings.SmartConfig.SmartItems[removeIndex],
                            removeIndex);
                    }
                }
                else if (eventArgs.ChangingType == "Add")
                {
                    // Records the list count at the time of the event, e.g. 3 for a list of three
                    // items, which is the index an appended item would take.
                    memento = new RecipeSmartItemsAddMemento(
                        referencedElements.IndexOf(Document),
                        settings.SmartConfig.SmartItems.Count);
                }
            }

            // Reached by smart-config names only; when no memento was built, for example an array
            // without an anchor, the settings are saved without a history entry.
            if (memento != null)
            {
                PushRecipeMemento(memento);
            }
            else
            {
                SaveSmart();
            }
        }

        /// <summary>
        /// Single entry point for every memento here; history.Do records it as a new undoable step.
        /// </summary>
        public void PushRecipeMemento(RecipeMemento memento)
        {
            // leave it we're already in an undo/redo scenario.
            if (history.InUndoRedo)
            {
                return;
            }

            history.Do(memento);
        }

        private void PushRecipePathMemento()
        {
            RecipePathMemento memento;

            int pathIndex = referencedElements.IndexOf(ptbPath);
            int saveModeIndex = referencedElements.IndexOf(cBoxSaveMode);
            // The save mode is inferred from the extension: a path ending in ".rpf" records File,
            // anything else XML; the match is case-sensitive, so "a.RPF" gives XML.
            memento = new RecipePathMemento(
                pathIndex,
                Settings.RecipePath,
                saveModeIndex,
                Settings.RecipePath.EndsWith(".rpf") ? RecipeSaveMode.File : RecipeSaveMode.XML);

            PushRecipeMemento(memento);
        }

        private void PushEditingTagMemento(int arg)
        {
            RecipeEditingTagMemento memento;

            int itemsIndex = referencedElements.IndexOf(RecipeItems);
            // With no tag copy selected, an empty name is stored; arg is passed through unchanged.
            string tagName = SelectedTagCopy == null ? "" : SelectedTagCopy.TagName;
            memento = new RecipeEditingTagMemento(itemsIndex, tagName, arg);

            PushRecipeMemento(memento);
        }

        private void PushItemsRemoveMemento(int arg, bool shiftKey)
        {
            RecipeItemsRemoveMemento memento;
            int index = referencedElements.IndexOf(RecipeItems);

            // Both branches store the same index arg, but with shift the item is taken from
            // RecipeItems at arg, otherwise the selected tag copy is kept.
            if (shiftKey)
            {
                memento = new RecipeItemsRemoveMemento(index, arg, RecipeItems[arg]);
            }
            else
            {
                memento = new RecipeItemsRemoveMemento(index, arg, SelectedTagCopy);
            }

            PushRecipeMemento(memento);
        }

        private void PushTriggerSaveMemento()
        {
            RecipeTriggerMemento memento;

            // Save and load triggers share one memento type and are told apart only by the
            // referencedElements index of their control.
            memento = new RecipeTriggerMemento(referencedElements.IndexOf(tpTriggerSave), Settings.TriggerSave);

            PushRecipeMemento(memento);
        }

        private void PushTriggerLoadMemento()
        {
            RecipeTriggerMemento memento;

            memento = new RecipeTriggerMemento(referencedElements.IndexOf(tpTriggerLoad), Settings.TriggerLoad);

            PushRecipeMemento(memento);
        }

        private void PushRelativePathMemento()
        {
            RecipeRelativePathMemento memento;

            // Stores the relative-path flag under the index of m_oRelative.
            memento = new RecipeRelativePathMemento(referencedElements.IndexOf(m_oRelative), Settings.IsRelativePath);

            PushRecipeMemento(memento);
        }

        private void PushTypeIndexMemento()
        {
            RecipeTypeIndexMemento memento;

            // Keyed to Document, like the smart-item mementos, rather than to a dedicated control.
            memento = new RecipeTypeIndexMemento(referencedElements.IndexOf(Document), Settings.TypeIndex);

            PushRecipeMemento(memento);
        }
    }
}
