/*
 * Compares a tag property with another property or a raw value, passes value changes on to the
 * owning tag, clones the property's type and value, and manages who is subscribed to its changing
 * events. When the owner is an AbstractTag, NotifyOwnerTag updates that tag's quality timestamp
 * for this property index, marks the value changed, then runs the owner's alarm and retentive
 * checks. A TagKey owner goes to ViewerTagManager instead. The register and unregister pairs work
 * on the _propertyChanging and _canChanging delegates behind the Changing and CanChanging events.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

using ServiceCommonTypes;
using ServiceCommonTypes.Tags;


namespace Kernel.Tag {
    #region TagProperty

    /// <summary>
    /// 实时资料项的内容类。
    /// </summary>
    public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable {
        #region Methods

        /// <summary>
        /// 比较大小
        /// </summary>
        /// <param name="obj">另一个资料项</param>
        /// <returns>0 代表相等；1 代表this比value大；-1 代表this比value小</returns>
        public Int32 CompareTo(Object obj) {
            if(obj is ITagProperty otherTag) {
                // The other property's type picks the comparison, not this one's. Integer and
                // Float both compare through ValueReal, so 3 against 3.0 gives 0.
                switch(otherTag.Type) {
                    case EnumTagType.Integer:
                    case EnumTagType.Float:
                        if(ValueReal < otherTag.ValueReal)
                            return -1;
                        if(ValueReal != otherTag.ValueReal)
                            return 1;
                        return 0;
                    case EnumTagType.Boolean:
                        // Booleans give only 0 when equal or -1 otherwise, never 1.
                        return (otherTag.ValueBool == ValueBool) ? 0 : -1;
                    case EnumTagType.String:
                        return ValueString.CompareTo(otherTag.ValueString);
                    case EnumTagType.DateTime:
                        return ValueDateTime.CompareTo(otherTag.ValueDateTime);
                    default:
                        return -1;
                }
            } else {
                // A raw value is wrapped in a temporary property with the same owner and type, so
                // it is converted the same way. It then goes through the ITagProperty branch and
                // is disposed right after.
                TagProperty tbk = new TagProperty(_tag);

                tbk.Init(_type, 255);
                tbk.Value = obj;

                int ret = CompareTo(tbk);
                tbk.Dispose();

                tbk = null;
                return ret;
            }
        }

        private void UpdateOwnerTimestamp() {
            if(this.Tag is AbstractTag tag) {
                tag.UpdateTimestamp();
            }
        }

        private void UpdateOwnerQualityTimestamp(AbstractTag c) {
            if(c is not null)
                c.UpdateQualityTimestamp(_propIndex);
        }

        private void CheckOwnerAlarm(AbstractTag c) {
            if(c is not null)
                c.CheckAlarm(this);
        }

        private void CheckOwnerRetentive(AbstractTag c) {
            if(c is not null)
                c.CheckRetentive(this);
        }

        private void NotifyOwnerTag() {
            if(this.Tag == null)
                return;

            AbstractTag at = this.Tag as AbstractTag;

            if(at != null) {
                UpdateOwnerQualityTimestamp(at);
                // The flag is set before the alarm and retentive checks receive this property.
                _valueChanged = true;
                CheckOwnerAlarm(at);
                CheckOwnerRetentive(at);
                return;
            }

            TagKey t = this.Tag as TagKey;

            // Viewer tags only persist retained values when _propIndex is zero.
            if(t != null && _propIndex == 0) {
                ViewerTagManager.CheckViewerTagRetentive(t.Name, Value);
            }
        }

        #region ICloneable Member

        /// <summary>
        /// 克隆当前资料内容
        /// </summary>
        /// <returns>返回一个和原资料内容完全相等的TagProperty</returns>
        public object Clone(object tag) {
            // The result is the plain clone, but with the given owner in place of this property's
            // owner.
            TagProperty result = Clone() as TagProperty;

            result._tag = tag;

            return result;
        }

        /// <summary>
        /// 克隆当前资料内容
        /// </summary>
        /// <returns>返回一个和原资料内容完全相等的TagProperty</returns>
        public object Clone() {
            // Only _type and _value are set here on top of the constructor, so the clone keeps
            // this owner and this code copies no event subscribers.
            return new TagProperty(this.Tag) {
                _type = this._type,
                _value = this._value
            };
        }
        #endregion

        public void RegisterOnChanging(PropertyChangingHandler handler) {
            // Removing the equal handler (same method and target) first keeps one handler from
            // being subscribed twice.
            if(_propertyChanging != null)
                Changing -= handler;

            Changing += handler;
        }

        public void UnregisterOnChanging(PropertyChangingHandler handler) {
            // Handlers match by Method alone, so one call removes every subscriber of that method,
            // whatever its target. Looping over the copied invocation array keeps these removals
            // from disturbing the iteration.
            Delegate[] list = (_propertyChanging == null) ? null : _propertyChanging.GetInvocationList();

            if(list != null)
                for(int i = 0; i < list.Length; i++) {
                    Delegate d = list[i];

                    if(d.Method == handler.Method)
                        Changing -= (PropertyChangingHandler)d;
                }
        }

        public void RegisterOnCanChanging(CanChangingHandler handler) {
            // This follows the same remove-then-add rule as RegisterOnChanging. With no subscriber
            // yet there is nothing to remove.
            if(_canChanging != null)
                CanChanging -= handler;

            CanChanging += handler;
        }

        public void UnregisterOnCanChanging(CanChangingHandler handler) {
            // This uses the same method-only matching as UnregisterOnChanging, so one call can
            // remove several entries.
            Delegate[] list = (_canChanging == null) ? null : _canChanging.GetInvocationList();

            if(list != null)
                for(int i = 0; i < list.Length; i++) {
                    Delegate d = list[i];

                    if(d.Method == handler.Method)
                        CanChanging -= (CanChangingHandler)d;
                }
        }

        #endregion
    } // class TagProperty

    #endregion
} // namespace Kernel.Tag
