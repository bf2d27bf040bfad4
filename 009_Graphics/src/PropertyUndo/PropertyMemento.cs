using System;
using System.Collections.Generic;
using System.Linq;
using Graphics.Objects.Properties;
using Memento;
using Graphics.Objects;
using Kernel.CoreGraphics.Interfaces;
using System.Windows;
using Kernel.Helpers;

namespace PropertyUndo
{
    /// <summary>
    /// One undo/redo step over a graphic object's property table; applying it returns the step that
    /// reverses it.
    /// </summary>
    internal abstract class PropertyMemento : IMemento<Dictionary<string, ICommonProperty>>
    {
#if false // repeat of PropertyMemento.2.cs
        public abstract IMemento<Dictionary<string, ICommonProperty>> Restore(Dictionary<string, ICommonProperty> properties);

        public class PropertyValueMemento : PropertyMemento
        {
            readonly int _cmdIndex;
            readonly string _propertyName;
            readonly bool _valueExpected;
            readonly object _newValue;
            readonly bool _equalOldNewValue;

            public PropertyValueMemento(int cmdIndex, string propertyName, bool valueExpected, object newValue, bool equalOldNewValue)
            {
                _cmdIndex = cmdIndex;
                _propertyName = propertyName;
                _valueExpected = valueExpected;
                _newValue = newValue;
                _equalOldNewValue = equalOldNewValue;
            }

            public string PropertyName
            {
                get { return _propertyName; }
            }

            public bool GetIsCommon()
            {
                return _valueExpected;
            }

            public object GetValue()
            {
                return _newValue;
            }

            public bool GetWasVisible()
            {
                return _equalOldNewValue;
            }

            public override IMemento<Dictionary<string, ICommonProperty>> Restore(Dictionary<string, ICommonProperty> properties)
            {
                // The entry is chosen by position, so the table must enumerate in the same order
                // as when this memento was made; an index outside it throws.
                KeyValuePair<string, ICommonProperty> dependsOn = properties.ElementAt(_cmdIndex);
                // Captured before SetValue so the returned memento holds the value being replaced,
                // plus the current equality flag.
                PropertyValueMemento undo = new PropertyValueMemento(_cmdIndex, _propertyName, _valueExpected, ((ICloneable)dependsOn.Value).Clone(), dependsOn.Value.IsCommonPropertyEqual); // we will give back the current property as a form of undo
                // marks the property as being in undo/redo while its value is set
                IGraphicProperty gCommonProp = dependsOn.Value as IGraphicProperty;
                if (gCommonProp != null)
                {
                    // Set only for the duration of SetValue, so the property can tell a restore
                    // apart from an edit.
                    gCommonProp.InUndoRedo = true;
                }
                dependsOn.Value.SetValue(_newValue, _propertyName);
                if (gCommonProp != null)
                {
                    gCommonProp.InUndoRedo = false;
                }

                // Change UI
                if (_propertyName == "AlarmType" && properties.ContainsKey("GridConfig"))
                {
                    if (properties["GridConfig"] is GAlarmPropEdit gAlarmProp)
                    {
                        // Visibility follows the flag stored when this memento was created.
                        if (_equalOldNewValue)
                        {
                            gAlarmProp.IsVisible = Visibility.Visible;
                        }
                        else
                        {
                            gAlarmProp.IsVisible = Visibility.Collapsed;
                        }
                    }
                }
                return undo;
            }
        }
#endif
    }
}
