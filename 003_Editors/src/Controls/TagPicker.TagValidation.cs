/*
 * Validates text typed into the picker's text box as a tag reference or, optionally, a constant of
 * the expected Type, then updates the error flags and the stored tag name to match. TryToChangeTag
 * drives the check: it calls IsValidDynTag and then IsValidConstant. IsValidDynTag also writes
 * m_validationMessage, which TryToChangeTag reads to decide whether to offer tag creation. The
 * remaining members pass calls through to the inner text box or store the type filter and accept
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Controls;
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;

namespace Editors.Controls
{
    public partial class TagPicker : UserControl, System.ComponentModel.IDataErrorInfo, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Accepts txt if it is a valid tag name or, when m_acceptsConstants is set, a constant of the
        /// expected Type. On success it raises "NameTag" and the ValidateTagHandler callback; on failure
        /// it may offer tag creation.
        /// </summary>
        void TryToChangeTag(string txt)
        {
            bool _valid;

            // The tag check runs first; a constant is tried only when it fails and
            // m_acceptsConstants is set, so m_validationMessage still holds the tag check's
            // message.
            _valid = IsValidDynTag(txt);
            if (!_valid && m_acceptsConstants)
                _valid = IsValidConstant(txt);

            if (_valid)
            {
                // TPNameTag is assigned only when it differs, avoiding a redundant property
                // change.
                m_hasValidationError = false;
                TPHasError = false;
                m_nameTag = txt;
                if (TPNameTag != m_nameTag)
                    TPNameTag = m_nameTag;

                InformarMudanca("NameTag");
                if (ValidateTagHandler != null)
                    ValidateTagHandler();
                return;
            }

            // A message that mentions neither the tag error nor the path error (for example a
            // syntax error) flags the error but keeps the current name and offers no creation.
            if (!m_validationMessage.Contains(StringTable.tpErrorTag) && !m_validationMessage.Contains(StringTable.tpErrorPath))
            {
                m_hasValidationError = true;
                TPHasError = true;
                return;
            }

            // Only a message that is exactly the tag or path error is cleared before creation is
            // offered; longer messages containing them are kept.
            if (m_validationMessage.Equals(StringTable.tpErrorTag) || m_validationMessage.Equals(StringTable.tpErrorPath))
                m_validationMessage = "";

            // When OnCanCreateNewTag returns true, the method returns without setting the error
            // flags or clearing the name.
            if (OnCanCreateNewTag())
                return;

            // Otherwise the name is cleared and focus goes back to the text box so the user can
            // correct it.
            m_hasValidationError = true;
            TPHasError = true;
            m_nameTag = "";
            if (TPNameTag != m_nameTag)
                TPNameTag = m_nameTag;

            InformarMudanca("NameTag");
            ptbTagName.Focus();
        }

        public int CaretIndex
        {
            get { return ptbTagName.CaretIndex; }
            set { ptbTagName.CaretIndex = value; }
        }

        public WPFHelpers.Controls.PhiTextBox GetTextObj()
        {
            return ptbTagName;
        }
        public string GetText()
        {
            // Text is read through the TagAutoCompleteBox type, so the cast must succeed for this
            // call to work.
            return ((TagAutoCompleteBox)ptbTagName).Text;
        }
        public bool GetFocus()
        {
            return ptbTagName.Focus();
        }
        public void SelectAllText()
        {
            ptbTagName.SelectAll();
        }
        public void SetText(int pos, string theString)
        {
            ptbTagName.ForceFirstChar(pos, theString);
        }
        public bool IsTextboxFocused
        {
            get
            {
                // The null check lets this be read before the text box has been created.
                if (ptbTagName == null)
                    return false;

                return ptbTagName.IsFocused;
            }
        }

        public HashSet<string> TagsTypeFilter
        {
            get { return m_tagsTypeFilter; }
            set { m_tagsTypeFilter = value; }
        }

        public string TagsExcludedTypesString
        {
            get { return m_tagsExcludedTypesString; }
            set
            {
                // Only the whole string is trimmed, not each entry, so "A, B" yields the entries
                // "A" and " B".
                m_tagsExcludedTypesString = value;
                m_tagsTypeFilter = new HashSet<string>(
                    value.Trim().Split(','));
            }
        }

        public bool WasValidated
        {
            get { return m_wasValidated; }
            set
            {
                // An empty NameTag always forces false, whatever value is assigned.
                if (NameTag == "")
                    m_wasValidated = false;
                else
                    m_wasValidated = value;
            }
        }
        /// <summary>
        /// Indica se este TagPicker está habilitado a aceitar screenTags
        /// </summary>
        public bool AcceptsScreenTag
        {
            get { return m_acceptsScreenTag; }
            set { m_acceptsScreenTag = value; }
        }
        /// <summary>
        /// Indica se este TagPicker está habilitado a aceitar genericTags
        /// </summary>
        public bool AcceptsGenericTag
        {
            get { return m_acceptsGenericTag; }
            set { m_acceptsGenericTag = value; }
        }

        private bool IsValidDynTag(string a)
        {
            bool _return;
            string screenTag;

            // A true boolean in base.Tag accepts any text and leaves m_validationMessage
            // unchanged.
            if (base.Tag is bool && (bool)base.Tag)
                return true;

            // An empty or null message from IsValidTag means the text is valid.
            m_validationMessage = Kernel.Tag.ViewerTagManager.IsValidTag(a, Type, AdressesITag, AcceptTagIndex, AcceptsScreenTag, AcceptsDynamicVector);
            _return = string.IsNullOrEmpty(m_validationMessage);

            // The screen-tag check runs only when screen tags are accepted and the general check
            // failed.
            if (!m_acceptsScreenTag || _return)
                return _return;

            // The text is normalised to screen-tag form: "@x" becomes "#x", "@@x" becomes "##x"
            // and then "#x", and "abc" becomes "#abc".
            screenTag = a;
            if (screenTag.Contains('@'))
            {
                screenTag = screenTag.Replace('@', '#');
                if (screenTag.StartsWith("##"))
                    screenTag = screenTag.Substring(1);
            }
            else if (!screenTag.Contains('#'))
            {
                screenTag = "#" + screenTag;
            }

            using (Kernel.Tag.ScreenTagEnumerator enumerator = new Kernel.Tag.ScreenTagEnumerator(screenTag))
            {
                // Only the first screen tag produced by the enumerator is checked, and an empty
                // sequence counts as a syntax error. An invalid tag keeps the message from
                // IsValidTag.
                if (!enumerator.MoveNext())
                {
                    m_validationMessage = StringTable.tpErrorSintax;
                    _return = false;
                }
                else if (enumerator.Current.IsValid(screenTags))
                {
                    m_validationMessage = "";
                    _return = true;
                }
                else
                {
                    _return = false;
                }
            }
            return (_return);
        }

        private bool IsValidConstant(string a)
        {
            int r;

            switch (Type)
            {
                // An empty Type accepts any text as a constant.
                case "":
                    return true;
                case "Int16":
                case "Int32":
                case "Int64":
                case "UInt16":
                case "UInt32":
                case "UInt64":
                    // Each integer type name is checked with int.TryParse.
                    return int.TryParse(a, out r);
                case "Single":
                case "Double":
                    double f;
                    // Exponents and group separators are allowed, and the text is parsed with
                    // Constants.CurrentFloatFormat as the format provider.
                    return double.TryParse(a, NumberStyles.Float | NumberStyles.AllowThousands, Constants.CurrentFloatFormat, out f);
                case "DateTime":
                    DateTime dt;
                    return DateTime.TryParse(a, out dt);
                case "Boolean":
                // "Nullable`1" is checked as a boolean, so only true or false text passes.
                case "Nullable`1":
                    bool b;
                    return bool.TryParse(a, out b);
                case "String":
                    // String constants must begin and end with a double quote, as in "\"abc\"".
                    return a.StartsWith("\"") && a.EndsWith("\"");
                default:
                    // Any other type name rejects every constant.
                    return false;
            }
        }

    } // end partial class TagPicker
}
