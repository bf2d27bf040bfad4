using System;
using System.Collections.Generic;
using System.Linq;
using Memento;
using Kernel.Helpers;
using Graphics.Objects.Properties;

namespace PropertyUndo {
    /// <summary>
    /// Undo record over a property table whose entries are addressed by position, so the
    /// dictionary's order must match the order seen when the record was made.
    /// </summary>
    internal abstract class PropertyMemento : IMemento<Dictionary<string, ICommonProperty>> {
        public abstract IMemento<Dictionary<string, ICommonProperty>> Restore(Dictionary<string, ICommonProperty> properties);

        protected PropertyMemento() {
        }

        public class PropertyValueMemento : PropertyMemento {
            private int index;
            private string propertyName;
            private bool flagged;
            private object oldValue;
            private bool commonEqual;

#if false // repeat of PropertyMemento.cs
            public PropertyValueMemento(int index, string propertyName, bool flagged, object oldValue, bool commonEqual) {
                this.index = index;
                this.propertyName = propertyName;
                this.flagged = flagged;
                this.oldValue = oldValue;
                this.commonEqual = commonEqual;
            }

            /// <summary>
            /// Captures a clone of the current value as the redo record before overwriting, so undo
            /// and redo can alternate.
            /// </summary>
            public override IMemento<Dictionary<string, ICommonProperty>> Restore(Dictionary<string, ICommonProperty> properties) {
                // ElementAt walks the dictionary by position; an index past the end throws.
                KeyValuePair<string, ICommonProperty> entry = properties.ElementAt(this.index);
                // The cast throws if the property does not implement ICloneable.
                PropertyMemento.PropertyValueMemento redo = new PropertyMemento.PropertyValueMemento(this.index, this.propertyName, this.flagged, ((ICloneable)entry.Value).Clone(), entry.Value.IsCommonPropertyEqual);
                IGraphicProperty graphicProperty = entry.Value as IGraphicProperty;
                if (graphicProperty != null) {
                    // Raised around SetValue so the property can tell an undo or redo write from a
                    // user edit.
                    graphicProperty.InUndoRedo = true;
                }

                entry.Value.SetValue(this.oldValue, this.propertyName);
                if (graphicProperty != null) {
                    graphicProperty.InUndoRedo = false;
                }

                // Restoring the alarm type also resets grid settings visibility: hidden when the
                // selected objects' values differed, shown when they matched.
                if (this.propertyName == "AlarmType" && properties.ContainsKey("GridConfig")) {
                    GAlarmPropEdit gridConfig = properties["GridConfig"] as GAlarmPropEdit;
                    if (gridConfig != null) {
                        if (!this.commonEqual)
                        {
                            gridConfig.IsVisible = System.Windows.Visibility.Collapsed;
                            // Returns here so only one visibility branch applies; the result is
                            // the same redo record.
                            return redo;
                        }
                        else
                            gridConfig.IsVisible = System.Windows.Visibility.Visible;
                    }
                }

                return redo;
            }
#endif

            public bool GetFlagged() {
                return this.flagged;
            }

#if false // repeat of PropertyMemento.cs
            public string PropertyName {
                get {
                    return this.propertyName;
                }
            }
#endif

            public object GetOldValue() {
                return this.oldValue;
            }

            public bool GetCommonEqual() {
                return this.commonEqual;
            }

        }
    }
}
