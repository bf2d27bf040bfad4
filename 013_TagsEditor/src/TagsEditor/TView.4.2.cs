/*
 * Records undo mementos for tag edits and finds the tag behind the current property-grid
 * selection. RecordPropertyMemento turns a changed property name into a call to the matching
 * Push…Memento method. FindSelectedTag unwraps manager and array wrapper objects, following each
 * SelectedMember until it reaches a TPropertyTag.
 */
using System.Windows;
using System.Windows.Controls;
using TagsEditor.PropertyObjects;
using Editors;
using Kernel.Tag;
using Memento;
using TagsEditor.Tag.Memento;
using System.ComponentModel;
using TagsEditor.Tag;
using System.Windows.Media.Animation;
using System.ComponentModel.Design;
using Kernel;

namespace TagsEditor
{
    public partial class TView : Grid, IView
    {
        #region private Methods*
        /// <summary>
        /// Chooses a memento by the exact property name string. A name with no matching case pushes
        /// nothing, so the change leaves no undo entry.
        /// </summary>
        private void RecordPropertyMemento(int index, ITag tag, string propertyName)
        {
            switch (propertyName)
            {
                case "InitialValue":
                    PushTagInitialValueMemento(index, tag);
                    break;
                case "Description":
                    // This push method takes the tag first and the index second, unlike the other
                    // push methods.
                    PushTagDescriptionMemento(tag, index);
                    break;
                case "RetentiveValue":
                    PushTagRetentiveValueMemento(index, tag);
                    break;
                case "Communication":
                    PushCommMemento(index, tag);
                    break;
                case "OpcAccess":
                    PushOpcAccessMemento(index, tag);
                    break;
                case "IsViewerTag":
                    PushIsViewerTagMemento(index, tag);
                    break;
                case "ValueOnBadQuality":
                    PushValueOnBadQualityMemento(index, tag);
                    break;
                default:
                    // Names for specific tag types are checked only after the common names fail.
                    // "MinValue" on an ITagBool, or "OnMsg" on an ITagNumeric, therefore pushes
                    // nothing.
                    if (tag is ITagNumeric)
                    {
                        switch (propertyName)
                        {
                            case "MinValue":
                                PushTagMinValueMemento(index, tag as ITagNumeric);
                                break;
                            case "MaxValue":
                                PushTagMaxValueMemento(index, tag as ITagNumeric);
                                break;
                            case "EngUnits":
                                PushTagEngUnitsMemento(index, tag as ITagNumeric);
                                break;
                            case "SetPoint":
                                PushTagSetPointMemento(index, tag as ITagNumeric);
                                break;
                        }
                    }
                    else if (tag is ITagBool)
                    {
                        switch (propertyName)
                        {
                            case "OnMsg":
                                PushTagOnMsgMemento(index, tag as ITagBool);
                                break;
                            case "OffMsg":
                                PushTagOffMsgMemento(index, tag as ITagBool);
                                break;
                        }
                    }
                    break;
            }
        }

        private ITag FindSelectedTag(object SelectedProperty)
        {
            // The result comes from recursion. Each wrapper hands its SelectedMember back to this
            // method until a TPropertyTag returns its Tag, or the chain ends in null.
            if (SelectedProperty is TPropertyTag)
                return (SelectedProperty as TPropertyTag).Tag;
            if (SelectedProperty is TPropertyTagManager)
                return FindSelectedTag((SelectedProperty as TPropertyTagManager).SelectedMember);
            // The `is` tests above are false for null, so a null selection reaches this check and
            // returns null before GetType could throw.
            if (SelectedProperty == null)
                return null;
            // Array wrappers are matched by their runtime type name, so a subclass with a
            // different name falls to default and gives null. For example, a TPropertyTagArray2Dim
            // whose SelectedMember is a TPropertyTag resolves to that tag in two calls.
            switch (SelectedProperty.GetType().Name)
            {
                case "TPropertyTagArray1Dim":
                    return FindSelectedTag((SelectedProperty as TPropertyTagArray1Dim).SelectedMember);
                case "TPropertyTagArray2Dim":
                    return FindSelectedTag((SelectedProperty as TPropertyTagArray2Dim).SelectedMember);
                case "TPropertyTagArray3Dim":
                    return FindSelectedTag((SelectedProperty as TPropertyTagArray3Dim).SelectedMember);
                default:
                    break;
            }
            return null;
        }
        #endregion
    }
}
