/*
 * Maps an edited property name to the matching memento pusher for a tag, and finds the tag behind
 * a selected property object. PushPropertyMemento checks the tag's interfaces before type-specific
 * pushers and ignores names it does not list. ResolveSelectedTag recurses through managers and
 * arrays on their selected member until it reaches a TPropertyTag.
 */
using System.Windows.Controls;
using TagsEditor.PropertyObjects;
using Editors;
using Kernel.Tag;

namespace TagsEditor;
/// <summary>
/// Vista que permite editar la base de datos de Tags
/// </summary>
public partial class TView : Grid, IView
{
    /// <summary>
    /// Each case returns after its pusher, so at most one memento is pushed per call; an unlisted
    /// name or a tag of the wrong kind pushes nothing.
    /// </summary>
    void PushPropertyMemento(int index, ITag tag, string name)
    {
        switch (name)
        {
            //TagCommon
            case "InitialValue":
                PushTagInitialValueMemento(index, tag);
                return;
            case "Description":
                // Unlike the other pushers, this one takes the tag before the index.
                PushTagDescriptionMemento(tag, index);
                return;
            case "OpcAccess":
                PushOpcAccessMemento(index, tag);
                return;
            case "Communication":
                PushCommMemento(index, tag);
                return;
            case "ValueOnBadQuality":
                PushValueOnBadQualityMemento(index, tag);
                return;
            case "IsViewerTag":
                PushIsViewerTagMemento(index, tag);
                return;

            //TagBool
            case "OnMsg":
                // Tags that are also ITagNumeric are excluded, so on/off messages are recorded
                // only for purely boolean tags.
                if (tag is ITagBool && !(tag is ITagNumeric))
                    PushTagOnMsgMemento(index, tag as ITagBool);
                return;
            case "OffMsg":
                if (tag is ITagBool && !(tag is ITagNumeric))
                    PushTagOffMsgMemento(index, tag as ITagBool);
                return;

            //TagNumeric
            case "EngUnits":
                if (tag is ITagNumeric)
                    PushTagEngUnitsMemento(index, tag as ITagNumeric);
                return;
            case "MinValue":
                if (tag is ITagNumeric)
                    PushTagMinValueMemento(index, tag as ITagNumeric);
                return;
            case "MaxValue":
                if (tag is ITagNumeric)
                    PushTagMaxValueMemento(index, tag as ITagNumeric);
                return;
            case "SetPoint":
                if (tag is ITagNumeric)
                    PushTagSetPointMemento(index, tag as ITagNumeric);
                return;
            case "RetentiveValue":
                // No type check here, so every tag kind reaches this pusher.
                PushTagRetentiveValueMemento(index, tag);
                return;
        }
    }

    /// <summary>
    /// A null argument returns null, since no type test or name comparison matches it. Example: a
    /// manager selecting a 1-D array that selects a TPropertyTag yields that Tag after two
    /// recursive calls.
    /// </summary>
    private ITag ResolveSelectedTag(object a)
    {
        //Miro a ver si es una property o una property manager.                        
        if (a is TPropertyTag)
            return ((TPropertyTag)a).Tag;
        if (a is TPropertyTagManager)
            return ResolveSelectedTag(((TPropertyTagManager)a).SelectedMember);
        // Arrays are matched by exact runtime type name, so subclasses of these types fall through
        // to null.
        string aTypeName = a?.GetType().Name;
        if (aTypeName == "TPropertyTagArray1Dim")
            return ResolveSelectedTag(((TPropertyTagArray1Dim)a).SelectedMember);
        if (aTypeName == "TPropertyTagArray2Dim")
            return ResolveSelectedTag(((TPropertyTagArray2Dim)a).SelectedMember);
        if (aTypeName == "TPropertyTagArray3Dim")
            return ResolveSelectedTag(((TPropertyTagArray3Dim)a).SelectedMember);
        return null;
    }
}
