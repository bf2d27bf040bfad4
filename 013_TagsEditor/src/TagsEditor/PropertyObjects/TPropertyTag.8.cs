/*
 * Presents one tag's settings as property-grid editor objects and keeps those editors and the tag
 * in step in both directions. The constructor builds one editor per setting, seeds each from the
 * tag, picks the initial-value editor from the runtime type of the tag's stored initial value, and
 * registers handlers last. Edits made in an editor reach ProcessPropertyChanging and
 * ProcessPropertyChanged, which raise SetChanging/SetChanged under the grid-facing name and write
 * the value back into the tag. Changes made on the tag side arrive through OnTagPropertyChanging,
 * which copies the new value into the matching editor. m_bNotifyPropertyChanges turns off
 * write-back while copiaDados copies another instance, and Dispose removes the tag callbacks
 * before disposing the editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Kernel.Messages;
using Kernel.Tag;

using ConfigSuite.Internationalization;

using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Each settable public property replaces the whole editor object rather than editing it,
    /// pushes the new editor's value into m_Tag where a tag field exists, and then raises
    /// SetChanged.
    /// </summary>
    public class TPropertyTag : TProperty, ITagsSettings
    {
        /// <summary>
        /// Holds the tag name for display; unlike the other editors, neither its setter nor
        /// ProcessPropertyChanged writes anything back to the tag.
        /// </summary>
        protected PropReadOnly m_sTagName;

        /// <summary>
        /// The attributes give localization keys for tooltip, description, display name and
        /// category; OrderAttribute places the entry within the Tag category (10 here, ahead of
        /// InitialValue at 20 and Description at 25).
        /// </summary>
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Name")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_TagName")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_TagName")]
        [ConfigSuite.AttributeHelper.OrderAttribute(10)]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        public virtual PropReadOnly TagName
        {
            get
            {
                return m_sTagName;
            }
            set
            {
                m_sTagName = value;
                SetChanged("TagName");
            }
        }

        /// <summary>
        /// Holds one of five editor kinds chosen in the constructor: PropDateTime, PropBool,
        /// ValidatedPropEditInt, ValidatedPropEditDouble or PropEdit. It is typed as object, so
        /// every access tests the runtime type first.
        /// </summary>
        protected object m_InitialValue;

        [ConfigSuite.AttributeHelper.OrderAttribute(20)]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_InitialValue")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_InitialValue")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_InitialValue")]
        public virtual object InitialValue
        {
            get
            {
                return m_InitialValue;
            }
            set
            {
                m_InitialValue = value;

                // The first type that matches decides how the value is written. A value of none of
                // these types is still stored, but nothing reaches the tag; SetChanged is raised
                // in either case.
                if (value is PropDateTime)
                    m_Tag.InitialValue.Value =
                        ((PropDateTime)m_InitialValue).Value;
                else if (value is PropBool)
                    m_Tag.InitialValue.Value =
                        ((PropBool)m_InitialValue).Value;
                else if (value is ValidatedPropEditInt)
                    m_Tag.InitialValue.Value =
                        ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Value;
                else if (value is ValidatedPropEditDouble)
                    m_Tag.InitialValue.Value =
                        ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value;
                else if (value is PropEdit)
                    m_Tag.InitialValue.Value = ((PropEdit)m_InitialValue).Text;

                SetChanged("InitialValue");
            }
        }

        /// <summary>
        /// Description editor; its text is stored on the tag's Description property as a string.
        /// </summary>
        protected Editors.PropertyObjects.PropEdit m_Description;

        [ConfigSuite.AttributeHelper.OrderAttribute(25)]
        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Description")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Description")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_Description")]
        public virtual Editors.PropertyObjects.PropEdit Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
                // Reads Text from the new editor straight away, so assigning null throws
                // NullReferenceException before SetChanged runs.
                m_Tag.Description.ValueString = m_Description.Text;
                SetChanged("Description");
            }
        }

        protected Editors.PropertyObjects.PropBool m_bRetentiveValue;
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_RetentiveValue")]
        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.OrderAttribute(70)]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_RetentiveValue")]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_RetentiveValue")]
        public virtual Editors.PropertyObjects.PropBool RetentiveValue
        {
            get
            {
                return m_bRetentiveValue;
            }
            set
            {
                m_bRetentiveValue = value;
                // Same pattern: the new editor's bool is copied into the tag's RetentiveValue, so
                // the editor must not be null.
                m_Tag.RetentiveValue.ValueBool = m_bRetentiveValue.Value;
                SetChanged("RetentiveValue");
            }
        }

        /// <summary>
        /// Combo whose SelectedIndex is the tag's OPC access code. The constructor adds options in
        /// the order Read, Write, ReadWrite, None, so indexes 0 to 3 map to those entries.
        /// </summary>
        protected Editors.PropertyObjects.PropCombo m_pcOpcAccess;
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.OrderAttribute(50)]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_OpcAccess")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_OpcAccess")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_OPCAccess")]
        public virtual Editors.PropertyObjects.PropCombo OpcAccess
        {
            get
            {
                return m_pcOpcAccess;
            }
            set
            {
                m_pcOpcAccess = value;
                // The index is stored unchanged. For example, choosing ReadWrite writes 2 to
                // OPCAccess.ValueInt.
                m_Tag.OPCAccess.ValueInt = m_pcOpcAccess.SelectedIndex;

                SetChanged("OpcAccess");
            }
        }

        /// <summary>
        /// Communication editor built around the tag itself. The setter only stores the editor; URI
        /// changes reach the tag through ProcessPropertyChanged.
        /// </summary>
        protected Editors.PropertyObjects.PropComm m_Comm;

        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Communication")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_Communication")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_Communication")]
        [ConfigSuite.AttributeHelper.OrderAttribute(80)]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        public virtual Editors.PropertyObjects.PropComm Comm
        {
            get
            {
                return m_Comm;
            }
            set
            {
                m_Comm = value;

                SetChanged("Comm");
            }
        }

        /// <summary>
        /// Viewer-tag flag. On the tag it is a plain bool rather than a tag property, so
        /// SetNotificationChanges registers no tag-side callback for it.
        /// </summary>
        protected Editors.PropertyObjects.PropBool m_bIsViewerTag;

        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_IsViewerTag")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_ViewerTagScope")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_IsViewerTag")]
        [ConfigSuite.AttributeHelper.OrderAttribute(70)]
        public virtual Editors.PropertyObjects.PropBool IsViewerTag
        {
            get
            {
                return m_bIsViewerTag;
            }
            set
            {
                m_bIsViewerTag = value;
                m_Tag.IsViewerTag = m_bIsViewerTag.Value;

                SetChanged("IsViewerTag");
            }
        }

        protected Editors.PropertyObjects.PropBool m_bValueOnBadQuality;

        [ConfigSuite.AttributeHelper.AttributeCategory("Category_Tag")]
        [ConfigSuite.AttributeHelper.OrderCategory(ConfigSuite.AttributeHelper.CategoryIndex.Tag)]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_ValueOnBadQuality")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_ValueOnBadQuality")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Tag_ValueOnBadQuality")]
        [ConfigSuite.AttributeHelper.OrderAttribute(70)]
        public virtual Editors.PropertyObjects.PropBool ValueOnBadQuality
        {
            get
            {
                return m_bValueOnBadQuality;
            }
            set
            {
                m_bValueOnBadQuality = value;
                // Here the bool is boxed into Value, whereas ProcessPropertyChanged writes the
                // same setting through ValueBool.
                m_Tag.ValueOnBadQuality.Value = (object)m_bValueOnBadQuality.Value;

                SetChanged("ValueOnBadQuality");
            }
        }

        /// <summary>
        /// The tag being edited. Every editor is seeded from it and writes back into it; Dispose
        /// sets it to null.
        /// </summary>
        protected ITag m_Tag;

        /// <summary>
        /// Makes SetNotificationChanges register its handlers only once; it is set only after every
        /// registration is done.
        /// </summary>
        private bool m_bNotificationsRegistered;

        /// <summary>
        /// When false, ProcessPropertyChanged neither raises SetChanged nor writes to the tag.
        /// copiaDados clears it while it copies.
        /// </summary>
        protected bool m_bNotifyPropertyChanges;

        /// <summary>
        /// tag must not be null, because its members are read directly. It must also implement
        /// ITagComm, or the cast below throws InvalidCastException. IsUDT only controls whether the
        /// communication editor is visible.
        /// </summary>
        public TPropertyTag(string sTagName, ITag tag, bool IsUDT)
            : base()
        {
            m_bNotifyPropertyChanges = true;

            m_Tag = tag;

            m_sTagName = new PropReadOnly();
            m_bRetentiveValue = new PropBool();
            m_pcOpcAccess = new Editors.PropertyObjects.PropCombo();
            m_bIsViewerTag = new PropBool();
            m_bValueOnBadQuality = new PropBool();

            // The communication editor is collapsed for UDT tags and visible otherwise.
            m_Comm = new PropComm((ITagComm)m_Tag);
            if (!IsUDT)
                m_Comm.IsVisible = Visibility.Visible;
            else
                m_Comm.IsVisible = Visibility.Collapsed;

            // The order of options is fixed because SelectedIndex is used as the tag's OPCAccess
            // code, both when seeding and when writing back.
            m_pcOpcAccess.Options = new List<string>();
            m_pcOpcAccess.Options.Add(StringTable.OpcAccess_Read);
            m_pcOpcAccess.Options.Add(StringTable.OpcAccess_Write);
            m_pcOpcAccess.Options.Add(StringTable.OpcAccess_ReadWrite);
            m_pcOpcAccess.Options.Add(StringTable.OpcAccess_None);

            // Seeding runs before SetNotificationChanges, so these assignments reach no handler
            // and write nothing back to the tag.
            m_sTagName.Text = sTagName;
            m_bRetentiveValue.Value = m_Tag.RetentiveValue.ValueBool;
            m_bIsViewerTag.Value = m_Tag.IsViewerTag;
            m_bValueOnBadQuality.Value = m_Tag.ValueOnBadQuality.ValueBool;
            m_pcOpcAccess.SelectedIndex = m_Tag.OPCAccess.ValueInt;

            // The runtime type of the stored value picks the editor. For example, 3.5 gives a
            // ValidatedPropEditDouble, 7 gives a ValidatedPropEditInt, and a string, null or any
            // other type falls to PropEdit.
            object value = m_Tag.InitialValue.Value;

            if (value is DateTime)
            {
                m_InitialValue = new PropDateTime();
                ((PropDateTime)m_InitialValue).Value = (DateTime)value;
            }
            else if (value is bool)
            {
                m_InitialValue = new PropBool();
                ((PropBool)m_InitialValue).Value = (bool)value;
            }
            else if (value is Int32)
            {
                m_InitialValue = new ValidatedPropEditInt();
                ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Value = (Int32)value;
            }
            else if (value is double)
            {
                m_InitialValue = new ValidatedPropEditDouble();
                ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value = (double)value;
            }
            else
            {
                // Fallback text editor: null becomes an empty string and any other value is shown
                // through ToString.
                m_InitialValue = new PropEdit();
                ((PropEdit)m_InitialValue).ShowAcPopup = false;
                ((PropEdit)m_InitialValue).PropertyName = "InitialValue";
                ((PropEdit)m_InitialValue).Text = value == null ? "" : value.ToString();
            }

            m_Description = new Editors.PropertyObjects.PropEdit();
            m_Description.ShowAcPopup = false;
            m_Description.PropertyName = "Description";
            m_Description.Text = m_Tag.Description.ValueString;

            // Registration comes last, after every editor field exists, because
            // SetNotificationChanges subscribes to each of them.
            SetNotificationChanges();
        }

        /// <summary>
        /// Matches the sender by reference against each editor field and raises SetChanging under
        /// the grid name. The communication editor reports as "CommUri", and an unknown sender is
        /// ignored. Unlike the changed handler, this one does not check m_bNotifyPropertyChanges.
        /// </summary>
        public virtual void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == m_sTagName)
            {
                SetChanging("TagName");
            }
            else if (sender == m_InitialValue)
            {
                SetChanging("InitialValue");
            }
            else if (sender == m_Description)
            {
                SetChanging("Description");
            }
            else if (sender == m_bRetentiveValue)
            {
                SetChanging("RetentiveValue");
            }
            else if (sender == m_pcOpcAccess)
            {
                SetChanging("OpcAccess");
            }
            else if (sender == m_bValueOnBadQuality)
            {
                SetChanging("ValueOnBadQuality");
            }
            else if (sender == m_bIsViewerTag)
            {
                SetChanging("IsViewerTag");
            }
            else if (sender == m_Comm)
            {
                SetChanging("CommUri");
            }
        }

        /// <summary>
        /// Matches the sender by reference, raises SetChanged and copies the editor's value into
        /// the tag, unless notifications are switched off.
        /// </summary>
        public virtual void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications named IsCommonPropertyEqual are dropped before any other check.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (m_bNotifyPropertyChanges)
            {
                if (sender == m_sTagName)
                {
                    SetChanged("TagName");
                }
                else if (sender == m_InitialValue)
                {
                    // The runtime type of the editor picks the typed setter on the tag: Value for
                    // text, then ValueBool, ValueDateTime, ValueInt or ValueReal.
                    SetChanged("InitialValue");

                    if (sender is PropEdit)
                    {
                        m_Tag.InitialValue.Value = ((PropEdit)m_InitialValue).Text;
                    }
                    else if (sender is PropBool)
                    {
                        m_Tag.InitialValue.ValueBool = ((PropBool)m_InitialValue).Value;
                    }
                    else if (sender is PropDateTime)
                    {
                        m_Tag.InitialValue.ValueDateTime = ((PropDateTime)m_InitialValue).Value;
                    }
                    else if (sender is ValidatedPropEditInt)
                    {
                        m_Tag.InitialValue.ValueInt = ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Value;
                    }
                    else if (sender is ValidatedPropEditDouble)
                    {
                        // The double editor holds a nullable value. An empty value is not
                        // written.
                        if (((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value.HasValue)
                            m_Tag.InitialValue.ValueReal = ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value.Value;
                    }
                }
                else if (sender == m_Description)
                {
                    SetChanged("Description");
                    m_Tag.Description.Value = m_Description.Text;
                }
                else if (sender == m_bRetentiveValue)
                {
                    SetChanged("RetentiveValue");
                    m_Tag.RetentiveValue.ValueBool = m_bRetentiveValue.Value;
                }
                else if (sender == m_pcOpcAccess)
                {
                    SetChanged("OpcAccess");
                    m_Tag.OPCAccess.ValueInt = m_pcOpcAccess.SelectedIndex;
                }
                else if (sender == m_bValueOnBadQuality)
                {
                    SetChanged("ValueOnBadQuality");
                    m_Tag.ValueOnBadQuality.ValueBool = m_bValueOnBadQuality.Value;
                }
                else if (sender == m_bIsViewerTag)
                {
                    SetChanged("IsViewerTag");
                    m_Tag.IsViewerTag = m_bIsViewerTag.Value;
                }
                else if (sender == m_Comm)
                {
                    // One URI updates two tag members: the Comm string and CommUri.Uri. It is
                    // raised to the grid as "CommUri".
                    SetChanged("CommUri");
                    m_Tag.Comm.ValueString = m_Comm.CommUri;
                    m_Tag.CommUri.Uri = m_Comm.CommUri;
                }
            }
        }

        /// <summary>
        /// Subscribes this object to the changing and changed events of every editor, and
        /// subscribes OnTagPropertyChanging to the tag's own properties. The constructor calls it,
        /// and the m_bNotificationsRegistered flag turns any later call into a no-op.
        /// </summary>
        public virtual void SetNotificationChanges()
        {
            if (m_bNotificationsRegistered)
                return;

            // Only the editor currently held for the initial value is subscribed, matched by the
            // same type tests used elsewhere.
            if (m_InitialValue is PropDateTime)
            {
                ((PropDateTime)m_InitialValue).RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                ((PropDateTime)m_InitialValue).RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            else if (m_InitialValue is PropBool)
            {
                ((PropBool)m_InitialValue).RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                ((PropBool)m_InitialValue).RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            else if (m_InitialValue is ValidatedPropEditInt)
            {
                ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            else if (m_InitialValue is ValidatedPropEditDouble)
            {
                ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            else if (m_InitialValue is PropEdit)
            {
                ((PropEdit)m_InitialValue).RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                ((PropEdit)m_InitialValue).RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            m_sTagName.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_sTagName.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            m_Description.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_Description.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            m_bRetentiveValue.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_bRetentiveValue.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            m_pcOpcAccess.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_pcOpcAccess.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            m_bValueOnBadQuality.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_bValueOnBadQuality.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            m_bIsViewerTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_bIsViewerTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            m_Comm.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            m_Comm.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            // Tag-side callbacks cover name, communication, OPC access, bad-quality value,
            // retentive value, description and initial value. The communication one is reached
            // through m_Comm.Tag, which Dispose also uses to remove it.
            m_Tag.Name.RegisterOnChanging(OnTagPropertyChanging);
            m_Comm.Tag.Comm.RegisterOnChanging(OnTagPropertyChanging);
            m_Tag.OPCAccess.RegisterOnChanging(OnTagPropertyChanging);
            m_Tag.ValueOnBadQuality.RegisterOnChanging(OnTagPropertyChanging);
            m_Tag.RetentiveValue.RegisterOnChanging(OnTagPropertyChanging);
            m_Tag.Description.RegisterOnChanging(OnTagPropertyChanging);
            m_Tag.InitialValue.RegisterOnChanging(OnTagPropertyChanging);

            m_bNotificationsRegistered = true;
        }

        /// <summary>
        /// Exposes the wrapped tag to code while keeping it out of the property grid.
        /// </summary>
        [Editors.HideProperty]
        [Browsable(false)]
        public virtual ITag Tag
        {
            get
            {
                return m_Tag;
            }
        }

        /// <summary>
        /// Climbs GetParent links to the top TagManager. A root with Version 0 answers with
        /// IsCreatingUdt; otherwise the root name, upper-cased, is looked up in the static UDTs
        /// table (a root named "Motor" is looked up as "MOTOR"). A null tag, root, name or table
        /// gives false.
        /// </summary>
        [Browsable(false)]
        public bool IsDataType
        {
            get
            {
                if (m_Tag == null)
                    return false;

                TagManager root = m_Tag.GetParent();

                while (root != null && root.GetParent() != null)
                    root = root.GetParent();

                if (root == null)
                    return false;

                if (root.Version == 0)
                    return root.IsCreatingUdt;

                if (root.Name == null)
                    return false;

                if (TagManager.UDTs != null)
                    return TagManager.UDTs.ContainsKey(root.Name.ToUpper());

                return false;
            }
        }

        /// <summary>
        /// Raises a change under the name "AlarmsSettings"; AlarmSettings_Click raises
        /// "AlarmSettings" instead.
        /// </summary>
        public void SelectAlarmsSettings()
        {
            SetChanged("AlarmsSettings");
        }

        /// <summary>
        /// Called before a tag property changes. It resolves the property's name from its index and
        /// compares it with upper-case names, returns true on every path, and does nothing once the
        /// object is disposed.
        /// </summary>
        private bool OnTagPropertyChanging(ITagProperty property, int propertyIndex, object newValue)
        {
            if (_disposed)
                return true;

            string sPropertyName = m_Tag.GetPropertyName(propertyIndex);
            if (sPropertyName == null)
                return true;

            if (sPropertyName == "INITIALVALUE")
            {
                // A branch runs only when both the editor kind and the runtime type of newValue
                // match and the values differ. These tests stop an editor from being set to the
                // value it already shows, because editor changes flow back to the tag through
                // ProcessPropertyChanged. The PropEdit branch calls ToString on newValue, so
                // newValue must not be null there.
                if (m_InitialValue != newValue)
                {
                    if (m_InitialValue is PropEdit
                        && ((PropEdit)m_InitialValue).Text != newValue.ToString())
                    {
                        ((PropEdit)m_InitialValue).Text = newValue.ToString();
                    }
                    else if (m_InitialValue is PropBool && newValue is bool
                        && ((PropBool)m_InitialValue).Value != (bool)newValue)
                    {
                        ((PropBool)m_InitialValue).Value = (bool)newValue;
                    }
                    else if (m_InitialValue is PropDateTime && newValue is DateTime
                        && ((PropDateTime)m_InitialValue).Value != (DateTime)newValue)
                    {
                        ((PropDateTime)m_InitialValue).Value = (DateTime)newValue;
                    }
                    else if (m_InitialValue is ValidatedPropEditInt && newValue is int
                        && ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Value != (int)newValue)
                    {
                        ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Value = (int)newValue;
                    }
                    else if (m_InitialValue is ValidatedPropEditDouble && newValue is double
                        && ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value != (double)newValue)
                    {
                        ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value = (double)newValue;
                    }
                }
            }
            else if (sPropertyName == "DESCRIPTION")
            {
                if (m_Description != newValue)
                {
                    // The new description is taken through ToString, so a null newValue throws
                    // NullReferenceException.
                    m_Description.Text = newValue.ToString();
                }
            }
            else if (sPropertyName == "RETENTIVEVALUE")
            {
                if (m_bRetentiveValue != newValue)
                {
                    // The cast unboxes newValue, so anything other than a boxed bool throws
                    // InvalidCastException.
                    m_bRetentiveValue.Value = (bool)newValue;
                }
            }
            else if (sPropertyName == "ISVIWERTAG")
            {
                if (m_bIsViewerTag != newValue)
                {
                    m_bIsViewerTag.Value = (bool)newValue;
                }
            }
            else if (sPropertyName == "VALUEONBADQUALITY")
            {
                if (m_bValueOnBadQuality != newValue)
                {
                    m_bValueOnBadQuality.Value = (bool)newValue;
                }
            }
            else if (sPropertyName == "OPCACCESS")
            {
                // Compared by index. The unboxing cast requires a boxed int, for example 3 selects
                // the None option.
                if (m_pcOpcAccess.SelectedIndex != (int)newValue)
                {
                    m_pcOpcAccess.SelectedIndex = (int)newValue;
                }
            }
            else if (sPropertyName == "NAME")
            {
                if (m_sTagName != newValue)
                {
                    m_sTagName.Text = newValue.ToString();
                }
            }
            else if (sPropertyName == "COMM")
            {
                // The two URIs are compared as strings, so setting the same URI again changes
                // nothing.
                if (m_Comm.CommUri != newValue.ToString())
                {
                    // The old URI is read before CommUri is replaced, so the old and new values
                    // can both be passed to HdaURI.ChangedTypeName.
                    string sOldUri = m_Comm.Tag.Comm.ValueString;
                    m_Comm.CommUri = newValue.ToString();

                    string sTypeName = Kernel.Helpers.HdaURI.ChangedTypeName(sOldUri, newValue.ToString());
                    // "Communication" is raised only when ChangedTypeName returns a non-empty name
                    // other than IsRead or IsEnabled.
                    if (!string.IsNullOrEmpty(sTypeName)
                        && !sTypeName.Equals("IsRead")
                        && !sTypeName.Equals("IsEnabled"))
                    {
                        SetChanged("Communication");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies settings from another TPropertyTag into this one's editors; any other type is
        /// ignored. Name, OPC access and communication are left as they are.
        /// </summary>
        public override void copiaDados(TProperty tProp)
        {
            TPropertyTag propTag;

            if (!(tProp is TPropertyTag))
                return;

            // While the flag is off, the editors' changed events neither write to m_Tag nor raise
            // SetChanged, so the copy only updates the editors.
            m_bNotifyPropertyChanges = false;

            propTag = (TPropertyTag)tProp;

            // The dirty flag is taken from the source instead of being set by the copy.
            m_bChanged = propTag.m_bChanged;

            m_bRetentiveValue.Value = propTag.m_bRetentiveValue.Value;

            m_bIsViewerTag.Value = propTag.m_bIsViewerTag.Value;

            m_bValueOnBadQuality.Value = propTag.m_bValueOnBadQuality.Value;

            // The initial value is copied only when both editors are the same kind. A text editor
            // on one side and an int editor on the other leaves this value unchanged.
            if (m_InitialValue is PropEdit && propTag.m_InitialValue is PropEdit)
                ((PropEdit)m_InitialValue).Text = ((PropEdit)propTag.m_InitialValue).Text;
            else if (m_InitialValue is PropBool && propTag.m_InitialValue is PropBool)
            {
                ((PropBool)m_InitialValue).Value = ((PropBool)propTag.m_InitialValue).Value;
            }
            else if (m_InitialValue is PropDateTime && propTag.m_InitialValue is PropDateTime)
            {
                ((PropDateTime)m_InitialValue).Value = ((PropDateTime)propTag.m_InitialValue).Value;
            }
            else if (m_InitialValue is ValidatedPropEditInt && propTag.m_InitialValue is ValidatedPropEditInt)
            {
                ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Value = ((PropEditInt)(ValidatedPropEditInt)propTag.m_InitialValue).Value;
            }
            else if (m_InitialValue is ValidatedPropEditDouble && propTag.m_InitialValue is ValidatedPropEditDouble)
            {
                ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Value = ((PropEditDouble)(ValidatedPropEditDouble)propTag.m_InitialValue).Value;
            }

            m_Description.Text = propTag.m_Description.Text;

            // Write-back is switched on again once the copy is finished.
            m_bNotifyPropertyChanges = true;
        }

        [Browsable(false)]
        public override Object TagObject
        {
            get { return m_Tag; }
        }

        /// <summary>
        /// Always reads as null; assigned values are discarded.
        /// </summary>
        [Browsable(false)]
        public string LayoutValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns "string" for a text editor, "date-time" for a date editor, and an empty string
        /// for any other kind.
        /// </summary>
        public override string getIndex()
        {
            if (this.InitialValue is PropEdit)
            {
                return "string";
            }
            else if (this.InitialValue is PropDateTime)
            {
                return "date-time";
            }
            else
                return "";
        }

        /// <summary>
        /// Click handler that only raises a change named "AlarmSettings".
        /// </summary>
        public void AlarmSettings_Click(object sender, RoutedEventArgs e)
        {
            SetChanged("AlarmSettings");
        }

        /// <summary>
        /// Builds a reference from the parent's name and the tag's AtomicName. An empty string
        /// stands in for a missing tag or parent, and the flag passed is always false.
        /// </summary>
        public override EditorReference GetEditorReference()
        {
            string parent;
            if (m_Tag != null)
            {
                if (m_Tag.GetParent() != null)
                    parent = m_Tag.GetParent().Name;
                else
                    parent = "";
            }
            else
                parent = "";
            string child;
            if (m_Tag != null)
                child = m_Tag.AtomicName;
            else
                child = "";
            return new Kernel.Messages.TagEditorReference(parent, child, false);
        }

        /// <summary>
        /// Repeat calls return at once. The tag-side callbacks are removed first, while m_Comm and
        /// m_Tag are still set, then each editor is disposed and its field cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Release all resources
            if (disposing)
            {
                if (m_Tag != null)
                {
                    // The communication callback is removed through m_Comm.Tag, the same path used
                    // to register it, so m_Comm must still be set at this point.
                    if (m_Comm != null && m_Comm.Tag != null)
                        m_Comm.Tag.Comm.UnregisterOnChanging(OnTagPropertyChanging);
                    if (m_Tag.Description != null)
                        m_Tag.Description.UnregisterOnChanging(OnTagPropertyChanging);
                    if (m_Tag.InitialValue != null)
                        m_Tag.InitialValue.UnregisterOnChanging(OnTagPropertyChanging);
                    if (m_Tag.OPCAccess != null)
                        m_Tag.OPCAccess.UnregisterOnChanging(OnTagPropertyChanging);
                    if (m_Tag.Name != null)
                        m_Tag.Name.UnregisterOnChanging(OnTagPropertyChanging);
                    if (m_Tag.RetentiveValue != null)
                        m_Tag.RetentiveValue.UnregisterOnChanging(OnTagPropertyChanging);
                    if (m_Tag.ValueOnBadQuality != null)
                        m_Tag.ValueOnBadQuality.UnregisterOnChanging(OnTagPropertyChanging);
                }

                if (m_Comm != null)
                {
                    m_Comm.Dispose();
                    m_Comm = null;
                }

                if (m_Description != null)
                {
                    m_Description.Dispose();
                    m_Description = null;
                }

                // The initial-value editor is disposed through a cast chosen by its runtime type,
                // as in the other type tests.
                if (m_InitialValue != null)
                {
                    if (m_InitialValue is PropDateTime)
                    {
                        ((PropDateTime)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is PropBool)
                    {
                        ((PropBool)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is ValidatedPropEditInt)
                    {
                        ((PropEditInt)(ValidatedPropEditInt)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is ValidatedPropEditDouble)
                    {
                        ((PropEditDouble)(ValidatedPropEditDouble)m_InitialValue).Dispose();
                    }
                    else if (m_InitialValue is PropEdit)
                        ((PropEdit)m_InitialValue).Dispose();

                    m_InitialValue = null;
                }

                if (m_pcOpcAccess != null)
                {
                    m_pcOpcAccess.Dispose();
                    m_pcOpcAccess = null;
                }

                if (m_sTagName != null)
                {
                    m_sTagName.Dispose();
                    m_sTagName = null;
                }

                if (m_bRetentiveValue != null)
                {
                    m_bRetentiveValue.Dispose();
                    m_bRetentiveValue = null;
                }

                if (m_bIsViewerTag != null)
                {
                    m_bIsViewerTag.Dispose();
                    m_bIsViewerTag = null;
                }

                if (m_bValueOnBadQuality != null)
                {
                    m_bValueOnBadQuality.Dispose();
                    m_bValueOnBadQuality = null;
                }

                // Dropping the tag reference comes last, after every callback on it has been
                // removed.
                m_Tag = null;
            }

            // The base class is disposed whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
