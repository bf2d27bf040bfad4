/*
 * A combo-style graphic property that holds a list of string options, a selected index into it,
 * and layout and enablement settings: minimum size, group box visibility, an enabled checkbox with
 * its text, and a margin. Setters report changes through SetChanged, which is inherited from
 * AbstractPropertyContainer. The SelectedIndex, IsEnabledChecked and Margin setters also call
 * SetChanging first, except while InUndoRedo is set. Clone builds a copy of the same runtime type;
 * Clone(object) builds a copy with no selection when the two instances disagree on the index.
 * SetValue pulls one named value, or all of them, from another instance, and deserialization
 * records the loaded index as InitialValue.
 */
using Editors;
using Graphics.Helpers;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Propriété de graphique qui permet de stocker une liste d'options
    /// </summary>
    public class GPropCombo : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Liste de toutes les options possibles
        /// </summary>
        protected List<string> m_lsOptions = new List<string>();

        /// <summary>
        /// Index de l'option sélectionné
        /// </summary>
        protected int m_nSelectedIndex;

        /// <summary>
        /// Activer ou non la propriété de liste
        /// </summary>
        [DataMember(Name = "PropComboEnabled")]
        private bool _PropComboEnabled = true;

        /// <summary>
        /// Largeur minimum
        /// </summary>
        protected double m_dMinWidth = 10d;

        /// <summary>
        /// Hauteur minimum
        /// </summary>
        protected double m_dMinHeight = 20d;

        /// <summary>
        /// Written only by OnDeserialize, where it receives the selected index as loaded; it is
        /// read back through the read-only InitialValue.
        /// </summary>
        private int _InitialValue;

        /// <summary>
        /// GroupBox Visibility
        /// </summary>
        private Visibility _GroupBoxVisibility
           = Visibility.Collapsed;

        /// <summary>
        /// Backing field for IsEnabledText; Dispose sets it to null.
        /// </summary>
        private string _IsEnabledText = "";

        /// <summary>
        /// Backing field for IsEnabledChecked, which starts checked.
        /// </summary>
        private bool _IsEnabledChecked = true;

        /// <summary>
        /// Margin
        /// </summary>
        private Thickness _Margin
            = new Thickness(0.0d);

        /// <summary>
        /// Is the value the same for the common properties
        /// </summary>
        protected bool m_bIsCommonPropertyEqual = true;

        /// <summary>
        /// Contains if the control has a validation error
        /// </summary>
        [DataMember(Name = "HasError")]
        protected bool m_bHasError;

        /// <summary>
        /// Runs just before serialization. When m_bHasError is set, it calls Validate with empty
        /// text and a fresh list, then clears the list, so any collected messages are thrown away.
        /// In this class Validate does nothing, so any effect comes from an override.
        /// </summary>
        [OnSerializing]
        void OnSerialize(StreamingContext p_oContext)
        {
            List<MessageData> errors = null;
            if (m_bHasError)
            {
                if (errors == null)
                    errors = new List<MessageData>();
                Validate("", ref errors);
                errors.Clear();
            }
        }

        /// <summary>
        /// Makes Dispose run its cleanup at most once, even when it is called repeatedly.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// On managed disposal it nulls each option string, empties the list and drops the
        /// reference, and nulls IsEnabledText. It then calls the base and marks the instance
        /// disposed. Afterwards Options returns null and SelectedValue returns an empty string.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                if (m_lsOptions != null)
                {
                    for (int i = 0; i < m_lsOptions.Count; i++)
                        m_lsOptions[i] = null;

                    m_lsOptions.Clear();
                    m_lsOptions = null;
                }
                _IsEnabledText = null;
            }

            base.Dispose(disposing);
            _disposed = true;
        }

        /// <summary>
        /// Liste des options possibles
        /// </summary>
        [HideProperty]
        public virtual List<string> Options
        {
            get { return m_lsOptions; }
            // Stores the caller's list reference as is, with no copy, so later changes to that
            // list show up here. SetChanged fires even if the same list is assigned again, and no
            // SetChanging call precedes it.
            set
            {
                m_lsOptions = value;
                SetChanged("Options");
            }
        }

        /// <summary>
        /// Index de l'option sélectionné
        /// </summary>
        [HideProperty]
        public virtual int SelectedIndex
        {
            get { return m_nSelectedIndex; }
            set
            {
                // Returns early only when the value is unchanged and not -1. For example, setting
                // 2 while the index is 2 does nothing, but setting -1 while it is -1 still raises
                // all notifications. No range check is made, so an index past the end of Options
                // is stored as given.
                if (m_nSelectedIndex != -1 && m_nSelectedIndex == value)
                    return;
                if (!InUndoRedo)
                    SetChanging("SelectedIndex");
                m_nSelectedIndex = value;
                SetChanged("SelectedIndex");
                // SelectedValue is computed from the index, so its change is announced along with
                // the index.
                SetChanged("SelectedValue");
            }
        }

        /// <summary>
        /// Activer ou non la propriété de liste
        /// </summary>
        public bool PropComboEnabled
        {
            get { return _PropComboEnabled; }
            set
            {
                if (_PropComboEnabled == value)
                    return;
                _PropComboEnabled = value;
                SetChanged("PropComboEnabled");
            }
        }

        /// <summary>
        /// Estimation de la largeur minimum en pixel
        /// </summary>
        [HideProperty]
        public virtual double MinWidth
        {
            get { return m_dMinWidth; }
            // Has no equality check, so assigning the same width still raises SetChanged;
            // MinHeight behaves the same way.
            set
            {
                m_dMinWidth = value;
                SetChanged("MinWidth");
            }
        }

        /// <summary>
        /// Estimation de la hauteur minimum en pixel
        /// </summary>
        [HideProperty]
        public virtual double MinHeight
        {
            get { return m_dMinHeight; }
            set
            {
                m_dMinHeight = value;
                SetChanged("MinHeight");
            }
        }        

        /// <summary>
        /// Hidden from property grids; it exposes the index captured at deserialization.
        /// </summary>
        [Browsable(false)]
        public int InitialValue
        {
            get { return _InitialValue; }
        }

        /// <summary>
        /// GroupBox Visibility
        /// </summary>
        public Visibility GroupBoxVisibility
        {
            get { return _GroupBoxVisibility; }
            // Unlike IsEnabledChecked and Margin, this setter never calls SetChanging.
            set
            {
                if (_GroupBoxVisibility == value)
                    return;

                _GroupBoxVisibility = value;
                SetChanged("GroupBoxVisibility");
            }
        }

        /// <summary>
        /// Get/set IsEnabled text
        /// </summary>
        public string IsEnabledText
        {
            get { return _IsEnabledText; }
            set
            {
                if (_IsEnabledText == value)
                    return;

                _IsEnabledText = value;
                SetChanged("IsEnabledText");
            }
        }

        /// <summary>
        /// Get/set IsEnabled checked 
        /// </summary>
        public bool IsEnabledChecked
        {
            get { return _IsEnabledChecked; }
            set
            {
                if (_IsEnabledChecked == value)
                    return;

                // SetChanging is skipped while InUndoRedo is set; SetChanged is still raised
                // either way.
                if (!InUndoRedo)
                    SetChanging("IsEnabledChecked");

                _IsEnabledChecked = value;
                SetChanged("IsEnabledChecked");
            }
        }

        public Thickness Margin
        {
            get { return _Margin; }
            set
            {
                // Thickness is compared by value, so an equal margin built from a new instance
                // causes no notification.
                if (_Margin == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Margin");

                _Margin = value;
                SetChanged("Margin");
            }
        }

        /// <summary>
        /// Valeur de l'option sélectionné
        /// </summary>
        public string SelectedValue
        {
            get
            {
                // Returns an empty string for a null list, a negative index, or an index past the
                // end. With options {"A","B"}, index 1 gives "B", while index 2 or -1 gives "".
                if (m_lsOptions == null)
                    return string.Empty;
                if (m_nSelectedIndex <= -1)
                    return string.Empty;
                if (m_nSelectedIndex >= m_lsOptions.Count)
                    return string.Empty;
                return m_lsOptions[m_nSelectedIndex];
            }
        }

        /// <summary>
        /// Duplique la propriété
        /// </summary>
        public virtual object Clone()
        {
            // CreateInstance on GetType() requires a parameterless constructor in any derived type
            // and yields the derived type. SelectedIndex can be set before Options because its
            // setter checks no range. Options are copied into a new list, so the clone shares no
            // list with the source. PropComboEnabled, HasError, IsCommonPropertyEqual and
            // InitialValue are not copied and keep the new instance's defaults.
            var clone = Activator.CreateInstance(GetType()) as GPropCombo;

            clone.SelectedIndex = SelectedIndex;

            clone.MinWidth = MinWidth;
            clone.MinHeight = MinHeight;

            clone.GroupBoxVisibility = GroupBoxVisibility;
            clone.IsEnabledChecked = IsEnabledChecked;
            clone.IsEnabledText = IsEnabledText;
            clone.Margin = Margin;

            clone.Options = new System.Collections.Generic.List<string>();
            foreach (string t in Options)
                clone.Options.Add(t);

            return clone;
        }

        /// <summary>
        /// Duplique la propriété, sans index sélectionné s'il diffère de celui de l'objet passé en paramètre
        /// </summary>
        public virtual object Clone(object obj)
        {
            // Returns null when the argument is not a GPropCombo. If this index is 1 and the other
            // is 3, the clone gets -1; if both are 2, the clone gets 2. All other values come from
            // this instance, never from the argument.
            if (!(obj is GPropCombo))
                return null;

            var clone = Activator.CreateInstance(GetType()) as GPropCombo;

            if (SelectedIndex != ((GPropCombo)obj).SelectedIndex)
                clone.SelectedIndex = -1;
            else
                clone.SelectedIndex = SelectedIndex;

            clone.MinWidth = MinWidth;
            clone.MinHeight = MinHeight;

            clone.GroupBoxVisibility = GroupBoxVisibility;
            clone.IsEnabledChecked = IsEnabledChecked;
            clone.IsEnabledText = IsEnabledText;
            clone.Margin = Margin;

            clone.Options = new System.Collections.Generic.List<string>();
            foreach (string t in Options)
                clone.Options.Add(t);

            return clone;
        }

        /// <summary>
        /// Comparer ce contrôle à un autre
        /// </summary>
        public int CompareTo(object obj)
        {
            // Only SelectedIndex is compared. The result is 1 for null, another type, or a
            // different index, and 0 otherwise; it never returns -1, so it tests equality rather
            // than ordering.
            var a = obj as GPropCombo;

            if (a == null)
                return 1;

            if (a.SelectedIndex != SelectedIndex)
                return 1;

            return 0;
        }

        /// <summary>
        /// Affecte à cette propriété les attributs de l'objet passé en paramètre
        /// </summary>
        /// <param name="newValue">Nouvel objet</param>
        /// <param name="propertyName">Nom de la propriété ayant changée. null ou vide = Toutes</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Anything that is not a GPropCombo is ignored.
            var c = newValue as GPropCombo;

            if (c == null)
                return;

            switch (propertyName)
            {
                case null:
                case "":
                    // Options are replaced only if the source has a list and it differs in content
                    // or this list is null. The current list is emptied in place before a new list
                    // is assigned and filled.
                    if (c.Options != null && (Options == null || !Options.SequenceEqual(c.Options)))
                    {
                        if (Options != null)
                            Options.Clear();
                        Options = new System.Collections.Generic.List<string>();
                        foreach (string t in c.Options)
                            Options.Add(t);
                        SetChanged("Options");
                    }
                    // Each value goes through its setter and then SetChanged is called explicitly.
                    // As a result, a setter that returned early on an equal value still produces a
                    // notification. PropComboEnabled is not copied in this branch or any other.
                    SelectedIndex = c.SelectedIndex;
                    SetChanged("SelectedIndex");
                    MinWidth = c.MinWidth;
                    SetChanged("MinWidth");
                    MinHeight = c.MinHeight;
                    SetChanged("MinHeight");
                    GroupBoxVisibility = c.GroupBoxVisibility;
                    SetChanged("GroupBoxVisibility");
                    IsEnabledChecked = c.IsEnabledChecked;
                    SetChanged("IsEnabledChecked");
                    IsEnabledText = c.IsEnabledText;
                    SetChanged("IsEnabledText");
                    Margin = c.Margin;
                    SetChanged("Margin");
                    break;
                case "Options":
                    // In this branch the existing list is refilled in place, and only when both
                    // lists exist and differ. When this instance's Options is null, nothing
                    // changes.
                    if (Options != null && c.Options != null && !Options.SequenceEqual(c.Options))
                    {
                        Options.Clear();
                        foreach (string t in c.Options)
                            Options.Add(t);
                        SetChanged("Options");
                    }
                    break;
                case "SelectedIndex":
                    SelectedIndex = c.SelectedIndex;
                    SetChanged("SelectedIndex");
                    break;
                case "MinWidth":
                    MinWidth = c.MinWidth;
                    SetChanged("MinWidth");
                    break;
                case "MinHeight":
                    MinHeight = c.MinHeight;
                    SetChanged("MinHeight");
                    break;
                case "IsEnabledText":
                    IsEnabledText = c.IsEnabledText;
                    SetChanged("IsEnabledText");
                    break;
                case "IsEnabledChecked":
                    IsEnabledChecked = c.IsEnabledChecked;
                    SetChanged("IsEnabledChecked");
                    break;
                case "GroupBoxVisibility":
                    GroupBoxVisibility = c.GroupBoxVisibility;
                    SetChanged("GroupBoxVisibility");
                    break;
                case "Margin":
                    Margin = c.Margin;
                    SetChanged("Margin");
                    break;
            }
        }

        /// <summary>
        /// Mémorise l'index sélectionné chargé lors de la désérialisation.
        /// </summary>
        /// <param name="p_oContext">The <see cref="StreamingContext"/> instance containing the event data.</param>
        [OnDeserialized]
        private void OnDeserialize(StreamingContext p_oContext)
        {
            _InitialValue = m_nSelectedIndex;
        }

        /// <summary>
        /// Read-only here; the field behind it is serialized as "HasError" and decides whether
        /// OnSerialize calls Validate.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return m_bHasError; }
        }

        /// <summary>
        /// Validate the binded objects
        /// </summary>
        /// <param name="text">new value</param>
        /// <param name="errors">List of errors</param>
        /// <param name="propertyName">Property to validate</param>
        /// <param name="objectName">Object name</param>
        /// <param name="fileName">file name</param>
        /// <param name="filePath">File path</param>
        /// <returns>True if the validation is successful</returns>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
                                        string objectName = "", string fileName = "", string filePath = "")
        {
            // The base version always succeeds and leaves errors untouched; derived types can
            // override it to add messages.
            return true;
        }

        /// <summary>
        /// Set if the value is common to all common properties
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            // Raises SetChanged only on an actual change and never calls SetChanging.
            set
            {
                if (m_bIsCommonPropertyEqual == value)
                    return;
                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Empty in this class; it is virtual so derived types can override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
    }
}
