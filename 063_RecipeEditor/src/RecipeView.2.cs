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
                    tID5BnJLeNK();
                    return;

                case "RecipePath":
                    dbT5BS6aR8i();
                    return;

                case "TriggerLoad":
                    XqX5BcCmDEC();
                    return;

                case "TriggerSave":
                    EKr5BbkBQuf();
                    return;

                case "RelativePath":
                    o945BkGWXML();
                    return;

                default:
                    return;
            }

            if (e is PHIPropertyChangingEventArgs eventArgs)
            {
                if (eventArgs.ChildObject is SmartItem smartData)
                {
                    memento = new RecipeSmartItemChangedMemento(
                        hWU5v2oPDum.IndexOf(Document),
                        sIZ5v9CKUHJ.SmartConfig.SmartItems.IndexOf(smartData),
                        smartData.Clone() as SmartItem);
                }
                else if (eventArgs.ChildObject is object[] indices)
                {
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

                    if (smartItem != null && anchorItem != null)
                    {
                        memento = new RecipeAnchorItemChangedMemento(
                            hWU5v2oPDum.IndexOf(Document),
                            sIZ5v9CKUHJ.SmartConfig.SmartItems.IndexOf(smartItem),
                            anchorItem.Clone() as AnchorItem,
                            smartItem.Anchors.IndexOf(anchorItem));
                    }
                }
                else if (eventArgs.ChangingType == "Remove")
                {
                    if (eventArgs.ChildObject is int removeIndex)
                    {
                        memento = new RecipeSmartItemsRemoveMemento(
                            hWU5v2oPDum.IndexOf(Document),
                            sIZ5v9CKUHJ.SmartConfig.SmartItems[removeIndex],
                            removeIndex);
                    }
                }
                else if (eventArgs.ChangingType == "Add")
                {
                    memento = new RecipeSmartItemsAddMemento(
                        hWU5v2oPDum.IndexOf(Document),
                        sIZ5v9CKUHJ.SmartConfig.SmartItems.Count);
                }
            }

            if (memento != null)
            {
                PushRecipeMemento(memento);
            }
            else
            {
                cFF5BMXow3V();
            }
        }

        public void PushRecipeMemento(RecipeMemento memento)
        {
            // leave it we're already in an undo/redo scenario.
            if (lyR5vL5MXRl.InUndoRedo)
            {
                return;
            }

            lyR5vL5MXRl.Do(memento);
        }

        private void dbT5BS6aR8i()
        {
            RecipePathMemento memento;

            int pathIndex = hWU5v2oPDum.IndexOf(ptbPath);
            int saveModeIndex = hWU5v2oPDum.IndexOf(cBoxSaveMode);
            memento = new RecipePathMemento(
                pathIndex,
                Settings.RecipePath,
                saveModeIndex,
                Settings.RecipePath.EndsWith(".rpf") ? RecipeSaveMode.File : RecipeSaveMode.XML);

            PushRecipeMemento(memento);
        }

        private void DGo5BPAfYmO(int arg)
        {
            RecipeEditingTagMemento memento;

            int itemsIndex = hWU5v2oPDum.IndexOf(RecipeItems);
            string tagName = SelectedTagCopy == null ? "" : SelectedTagCopy.TagName;
            memento = new RecipeEditingTagMemento(itemsIndex, tagName, arg);

            PushRecipeMemento(memento);
        }

        private void xXe5B7po3Iq(int arg, bool shiftKey)
        {
            RecipeItemsRemoveMemento memento;
            int index = hWU5v2oPDum.IndexOf(RecipeItems);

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

        private void EKr5BbkBQuf()
        {
            RecipeTriggerMemento memento;

            memento = new RecipeTriggerMemento(hWU5v2oPDum.IndexOf(tpTriggerSave), Settings.TriggerSave);

            PushRecipeMemento(memento);
        }

        private void XqX5BcCmDEC()
        {
            RecipeTriggerMemento memento;

            memento = new RecipeTriggerMemento(hWU5v2oPDum.IndexOf(tpTriggerLoad), Settings.TriggerLoad);

            PushRecipeMemento(memento);
        }

        private void o945BkGWXML()
        {
            RecipeRelativePathMemento memento;

            memento = new RecipeRelativePathMemento(hWU5v2oPDum.IndexOf(m_oRelative), Settings.IsRelativePath);

            PushRecipeMemento(memento);
        }

        private void tID5BnJLeNK()
        {
            RecipeTypeIndexMemento memento;

            memento = new RecipeTypeIndexMemento(hWU5v2oPDum.IndexOf(Document), Settings.TypeIndex);

            PushRecipeMemento(memento);
        }
    }
}
