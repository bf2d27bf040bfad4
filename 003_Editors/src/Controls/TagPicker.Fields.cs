using System.Collections.Generic;
using System.ComponentModel;

namespace Editors.Controls
{
    /// <summary>
    /// The fields the pieces of TagPicker read and no piece declares. The validation state is kept
    /// once, in the fields the DataBaseBrowser piece names.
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

        /// <summary>The handlers of PropertyChanged.</summary>
        private PropertyChangedEventHandler m_propertyChanged;

        /// <summary>AcceptsConstants.</summary>
        private bool m_acceptsConstants;

        /// <summary>The tag types the picker does not offer (TagsTypeFilter).</summary>
        private HashSet<string> m_tagsTypeFilter;

        /// <summary>TagsExcludedTypesString.</summary>
        private string m_tagsExcludedTypesString;

        /// <summary>WasValidated.</summary>
        private bool m_wasValidated;

        /// <summary>AcceptsScreenTag.</summary>
        private bool m_acceptsScreenTag;

        /// <summary>AcceptsGenericTag.</summary>
        private bool m_acceptsGenericTag;

        /// <summary>AcceptsDynamicVector.</summary>
        private bool m_acceptsDynamicVector;

        /// <summary>ValidateBeforeLoaded.</summary>
        private bool m_validateBeforeLoaded;

        /// <summary>IsMTV.</summary>
        private bool m_isMTV;

        /// <summary>The tag documents whose tags the picker does not offer (BlockedTagDocuments).</summary>
        private List<string> m_blockedTagDocuments;

        private OnValidateTag TagValidated
        {
            get { return ValidateTagHandler; }
            set { ValidateTagHandler = value; }
        }
    }
}
