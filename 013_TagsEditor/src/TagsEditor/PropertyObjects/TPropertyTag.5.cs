/*
 * Keeps the tag editor's property objects and the underlying kernel tag in step, and tells whether
 * the edited tag belongs to a user-defined data type. SetNotificationChanges subscribes this
 * object's ProcessPropertyChanged and ProcessPropertyChanging handlers to the editor fields, and
 * subscribes ApplyPropertyValue to changes on the kernel tag's own properties. The Tag property
 * exposes the kernel tag to code but not to the property display. IsDataType climbs the kernel
 * tag's parent chain to its root. It then answers from the root's creation flag or from the
 * TagManager.UDTs registry.
 */
using Editors.PropertyObjects;
using Kernel.Tag;
using System.ComponentModel;
namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag : TProperty, ITagsSettings
    {
        /// <summary>
        /// Needs m_InitialValue's matching type, m_Description, every other listed field, m_Comm
        /// with its Tag, and m_Tag set before it runs, because each of them is dereferenced without
        /// a null check. Any of them being null throws a NullReferenceException before the
        /// registered flag is set.
        /// </summary>
        public virtual void SetNotificationChanges()
        {
            // m_bNotificationsRegistered is set to true only after every registration below succeeds, so later
            // calls add nothing. Without it, each call would attach the handlers again and one
            // edit would be processed once per call. If a registration throws partway through, the
            // flag stays false and a retry re-registers the handlers that were already attached.
            if ((!this.m_bNotificationsRegistered))
            {
                // The initial-value object is tested against five concrete types as an else-if
                // chain, so an object matching several tests is registered once, under the first
                // match. A null m_InitialValue, or one of any other type, fails every "is" test
                // and gets no handlers.
                if (this.m_InitialValue is PropDateTime)
                {
                    ((PropDateTime)(this.m_InitialValue)).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                    ((PropDateTime)(this.m_InitialValue)).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                }
                else
                {
                    if (this.m_InitialValue is PropBool)
                    {
                        ((PropBool)(this.m_InitialValue)).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                        ((PropBool)(this.m_InitialValue)).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                    }
                    else
                    {
                        if (this.m_InitialValue is ValidatedPropEditInt)
                        {
                            ((ValidatedPropEditInt)(this.m_InitialValue)).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                            ((ValidatedPropEditInt)(this.m_InitialValue)).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                        }
                        else
                        {
                            if (this.m_InitialValue is ValidatedPropEditDouble)
                            {
                                ((ValidatedPropEditDouble)(this.m_InitialValue)).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                                ((ValidatedPropEditDouble)(this.m_InitialValue)).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                            }
                            else
                            {
                                if (this.m_InitialValue is PropEdit)
                                {
                                    ((PropEdit)(this.m_InitialValue)).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                                    ((PropEdit)(this.m_InitialValue)).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                                }
                            }
                        }
                    }
                }
                // The description field gets both its changed and changing handlers here, which is
                // why it does not appear in either of the two lists below.
                this.m_Description.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_Description.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));

                // Each editor field reports completed edits to ProcessPropertyChanged.
                // m_dataExchange is hooked through the standard PropertyChanged event rather than
                // a Register method. It has no counterpart in the changing list that follows.
                m_sTagName.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bRetentiveValue.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bIsViewerTag.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bValueOnBadQuality.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                m_dataExchange.PropertyChanged += new PropertyChangedEventHandler(this.ProcessPropertyChanged);
                this.m_bPublishEnabled.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_sNamespacePath.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_pcPublishAccess.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_iPublishIntervalMs.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bPublishOnChange.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_dPublishDeadband.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bPublishQuality.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bPublishTimestamp.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bIsRemoteTag.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_sRemoteNamespacePath.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_sRemoteSourceApplicationName.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_sRemoteSourceAddress.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_sRemoteConnectionName.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bRemoteReadOnly.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_bRemoteWriteEnabled.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_sRemoteFallbackValue.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_iRemoteTimeoutMs.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_pcRemoteQualityBehavior.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_pcOpcAccess.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));
                this.m_Comm.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.ProcessPropertyChanged));

                // Changing notifications cover the same fields as the changed list above, except
                // m_dataExchange and m_Description, so ProcessPropertyChanging sees an edit before
                // it is applied.
                this.m_sTagName.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bRetentiveValue.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bIsViewerTag.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bValueOnBadQuality.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bPublishEnabled.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_sNamespacePath.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_pcPublishAccess.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_iPublishIntervalMs.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bPublishOnChange.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_dPublishDeadband.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bPublishQuality.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bPublishTimestamp.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bIsRemoteTag.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_sRemoteNamespacePath.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_sRemoteSourceApplicationName.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_sRemoteSourceAddress.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_sRemoteConnectionName.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bRemoteReadOnly.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_bRemoteWriteEnabled.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_sRemoteFallbackValue.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_iRemoteTimeoutMs.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_pcRemoteQualityBehavior.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_pcOpcAccess.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));
                this.m_Comm.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.ProcessPropertyChanging));

                // These subscribe in the other direction: changes raised by the kernel tag's Name,
                // RetentiveValue, InitialValue, Description, OPCAccess and ValueOnBadQuality
                // properties call ApplyPropertyValue. The Comm property is reached through
                // m_Comm.Tag rather than m_Tag, so m_Comm must already be bound to a tag.
                this.m_Tag.Name.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));
                this.m_Tag.RetentiveValue.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));
                this.m_Tag.InitialValue.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));
                this.m_Tag.Description.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));
                this.m_Comm.Tag.Comm.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));
                m_Tag.OPCAccess.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));
                this.m_Tag.ValueOnBadQuality.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(this.ApplyPropertyValue));

                // Set only after every subscription above has been made, so a throw anywhere
                // earlier leaves the object marked as not registered.
                m_bNotificationsRegistered = true;
            }
        }
        /// <summary>
        /// Browsable(false) keeps the raw kernel tag out of property grids. Code can still read it
        /// through this getter.
        /// </summary>
        [Editors.HidePropertyAttribute()]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual Kernel.Tag.ITag Tag
        {
            get
            {
                // Returns the field as it is, with no null check. IsDataType treats a null m_Tag
                // as "not a data type", so callers of this getter should be ready for null as
                // well.
                return m_Tag;
            }
        }

        /// <summary>
        /// True only when the top-most ancestor of the kernel tag counts as a user-defined data
        /// type, either because it is still being created or because its name is registered. A tag
        /// with no parent is never a data type, even if it is itself a registered type.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool IsDataType
        {
            get
            {
                // With no kernel tag there is nothing to inspect, so the answer is false rather
                // than an exception.
                if (this.m_Tag == null)
                    return false;
                else
                {
                    // Starts from the parent, not from m_Tag itself, and stops at the first
                    // ancestor whose own parent is null. For example, with tag → folder → root →
                    // null, the first step gives folder, the loop moves once to root, and root's
                    // null parent ends the loop with parTagType = root.
                    var parTagType = this.m_Tag.GetParent();
                    while (parTagType != null && parTagType.GetParent() != null)
                        parTagType = parTagType.GetParent();
                    // Reached only when m_Tag had no parent at all, since the loop never moves
                    // onto a null ancestor.
                    if (parTagType == null)
                        return false;
                    // A root whose Version is 0 is decided by its IsCreatingUdt flag alone, and
                    // the UDT registry is not consulted for it even if its name is listed there.
                    if (parTagType.Version == 0)
                        return parTagType.IsCreatingUdt;
                    // The root's name is upper-cased before the lookup, so a root named "Pump" is
                    // looked up as "PUMP". A match therefore depends on the registry holding that
                    // upper-case key or comparing keys case-insensitively. A null name or a null
                    // registry skips the lookup.
                    if (parTagType.Name != null &&
                        TagManager.UDTs != null)
                        return TagManager.UDTs.ContainsKey(parTagType.Name.ToUpper());
                    // Also covers a root with a null name while the registry exists, and any root
                    // whose name the registry does not contain, which reaches this line after the
                    // lookup returns false.
                    return false;
                }
            }
        }
    }
}
