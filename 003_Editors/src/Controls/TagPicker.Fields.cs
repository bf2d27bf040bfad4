using System.Collections.Generic;
using System.ComponentModel;

namespace Editors.Controls
{
    /// <summary>
    /// The fields the pieces of TagPicker read and no piece declares. The validation state is kept
    /// once: the scrambled names of TagPicker.2/.3/.5 are properties over the fields the
    /// DataBaseBrowser piece names, and the browse-button callbacks of TagPicker.5 over the fields
    /// of the first piece.
    /// </summary>
    public partial class TagPicker
    {
        /// <summary>Set while the text of the picker is not an accepted tag.</summary>
        private bool m_hasValidationError;

        /// <summary>The accepted tag name (NameTag).</summary>
        private string m_nameTag = "";

        /// <summary>The message of the last failed validation; empty when none.</summary>
        private string m_validationMessage = "";

        /// <summary>An unknown tag is rejected without offering to create it.</summary>
        private bool m_rejectUnknownTag;

        private bool Lqswhmc8oaU
        {
            get { return m_hasValidationError; }
            set { m_hasValidationError = value; }
        }

        private string PDewh69G5va
        {
            get { return m_nameTag; }
            set { m_nameTag = value; }
        }

        private string T9WwhXBE7yS
        {
            get { return m_validationMessage; }
            set { m_validationMessage = value; }
        }

        /// <summary>The screen tags the picker accepts (ScreenTagsDictionary).</summary>
        private Dictionary<string, string> IoywhA5kZTT
        {
            get { return screenTags; }
            set { screenTags = value; }
        }

        private TagBrowserButtonClick bx
        {
            get { return EditorButtonClick; }
            set { EditorButtonClick = value; }
        }

        private TagBrowserShow bz
        {
            get { return EditorButtonShowing; }
            set { EditorButtonShowing = value; }
        }

        private TagBrowserClose ca
        {
            get { return EditorButtonClosing; }
            set { EditorButtonClosing = value; }
        }

        /// <summary>The handlers of PropertyChanged.</summary>
        private PropertyChangedEventHandler cb;

        /// <summary>AcceptsConstants.</summary>
        private bool jo5whTngipL;

        /// <summary>The tag types the picker does not offer (TagsTypeFilter).</summary>
        private HashSet<string> GH8wh3huK10;

        /// <summary>TagsExcludedTypesString.</summary>
        private string ikRwh0nBZwA;

        /// <summary>WasValidated.</summary>
        private bool nYmwhBCGUbB;

        /// <summary>AcceptsScreenTag.</summary>
        private bool S4VwhvOP0mt;

        /// <summary>AcceptsGenericTag.</summary>
        private bool UbXwhryauWT;

        /// <summary>AcceptsDynamicVector.</summary>
        private bool eLewhKLIIEV;

        /// <summary>ValidateBeforeLoaded.</summary>
        private bool gOSwhfB5IVd;

        /// <summary>IsMTV.</summary>
        private bool MSowhhRGgLS;

        /// <summary>The tag documents whose tags the picker does not offer (BlockedTagDocuments).</summary>
        private List<string> bM2wh11Ixvd;

        /// <summary>
        /// The handlers of OnValidateTagEvent, raised when a tag was accepted (TryToChangeTag) or
        /// created (ValidateNameTag).
        /// </summary>
        private OnValidateTag SZKwh9Vp2gs
        {
            get { return ValidateTagHandler; }
            set { ValidateTagHandler = value; }
        }

        private OnValidateTag TagValidated
        {
            get { return ValidateTagHandler; }
            set { ValidateTagHandler = value; }
        }
    }
}
