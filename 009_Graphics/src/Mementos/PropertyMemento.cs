/*
 * Records property edits on a multi-object selection for undo and redo, with each memento tied to
 * a position in a name-to-property dictionary. Restore puts back the saved value and returns a new
 * memento holding the value it overwrote, so applying the returned memento reverses the step. For
 * an AlarmType change it also sets the GridConfig editor's visibility from a stored flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Helpers;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;

namespace Mementos
{
    // memento per memorizzare modifiche a piu oggetti (es: property grid multiselection)
    internal abstract class PropertyMemento : IMemento<System.Collections.Generic.Dictionary<string, ICommonProperty>>
    {
        public abstract Memento.IMemento<System.Collections.Generic.Dictionary<string, ICommonProperty>> Restore(System.Collections.Generic.Dictionary<string, ICommonProperty> _objects);

        public class PropertyValueMemento : PropertyMemento
        {
            private int _index; 
            private object _oldValue;
            private string _propName;
            private bool _oldOp;
            private bool _newOp;
            
            /// <summary>
            /// op is stored as the old equality flag and nwop as the GridConfig visibility flag.
            /// </summary>
            public PropertyValueMemento(int i, string n, bool op, object old, bool nwop)
            {
                _index = i;
                _propName = n;
                _newOp = nwop;
                _oldOp = op;
                _oldValue = old;
            }

            public override Memento.IMemento<System.Collections.Generic.Dictionary<string, ICommonProperty>> Restore(System.Collections.Generic.Dictionary<string, ICommonProperty> _objects)
            {
                // The entry is found by position, so the dictionary must list the same entries in
                // the same order as when the memento was made. For example, index 2 means the
                // third pair enumerated.
                var pair = _objects.ElementAt(_index);
                // The inverse memento clones the current value before it is overwritten, keeps the
                // same old flag, and takes the property's current IsCommonPropertyEqual as its
                // visibility flag.
                PropertyValueMemento old = new PropertyValueMemento(_index, _propName, _oldOp, ((ICloneable)pair.Value).Clone(), pair.Value.IsCommonPropertyEqual);
                
                IGraphicProperty igp = pair.Value as IGraphicProperty;
                if (igp != null)
                {
                    // InUndoRedo is set only around SetValue so the property can tell the change
                    // comes from undo or redo, and it is cleared right after.
                    igp.InUndoRedo = true;
                }
                
                pair.Value.SetValue(_oldValue, _propName);
                
                if (igp != null)
                {
                    igp.InUndoRedo = false;
                }
                
                if (_propName == "AlarmType" && _objects.ContainsKey("GridConfig"))
                {
                    GAlarmPropEdit newProp = _objects["GridConfig"] as GAlarmPropEdit;
                    if (newProp != null)
                    {
                        // GridConfig is collapsed when the stored flag is false and visible
                        // otherwise.
                        if (_newOp == false)
                        {
                            newProp.IsVisible = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            newProp.IsVisible = System.Windows.Visibility.Visible;
                        }
                    }
                }
                
                return old;
            }
            
            /// <summary>
            /// Returns the flag passed to the constructor as op.
            /// </summary>
            public bool GetEqualityCheck()
            {
                return _oldOp;
            }
            
            public string PropertyName
            {
                get
                {
                    return _propName;
                }
            }
            
            public object GetValue()
            {
                return _oldValue;
            }
            
            /// <summary>
            /// Returns the flag passed as nwop, which drives GridConfig visibility during Restore.
            /// </summary>
            public bool GetShowGridConfig()
            {
                return _newOp;
            }
        }
    }
}
