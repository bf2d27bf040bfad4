/*
 * Undo/redo mementos for a dictionary of named properties. Each PropertyValueMemento records an
 * entry position, a property name and a prior value. Restore writes that value back and returns a
 * new memento holding the value it replaced, so undo and redo alternate through the same type.
 * Entries are found by position through ElementAt, so the dictionary's enumeration order must
 * match the order seen when the memento was made.
 */
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System.Linq;
using System.Windows;
using Memento;

namespace UndoHistory {
  abstract class PropertyMemento : IMemento<System.Collections.Generic.Dictionary<string,Kernel.Helpers.ICommonProperty>> {
    public abstract IMemento<System.Collections.Generic.Dictionary<string,Kernel.Helpers.ICommonProperty>> Restore(System.Collections.Generic.Dictionary<string,Kernel.Helpers.ICommonProperty> properties);

    public class PropertyValueMemento:PropertyMemento {int index;object propertyName;bool flag;object oldValue;bool gridVisible;

      public PropertyValueMemento(int index,string propertyName,bool flag,object oldValue,bool gridVisible) {this.index = index;this.propertyName = propertyName;this.flag = flag;this.oldValue = oldValue;this.gridVisible = gridVisible;}

      public override IMemento<System.Collections.Generic.Dictionary<string,Kernel.Helpers.ICommonProperty>> Restore(System.Collections.Generic.Dictionary<string,Kernel.Helpers.ICommonProperty> properties) {
        var entry = properties.ElementAt(index);
        // The returned memento takes a clone of the current value before SetValue overwrites it,
        // and stores the entry's IsCommonPropertyEqual as its gridVisible flag.
        var memento = new PropertyValueMemento(index,(string)propertyName,flag,((System.ICloneable)entry.Value).Clone(),entry.Value.IsCommonPropertyEqual);
        var graphicProperty = entry.Value as IGraphicProperty;
        // InUndoRedo is true only for the duration of SetValue.
        if (graphicProperty != null) graphicProperty.InUndoRedo = true;
        entry.Value.SetValue(oldValue,(string)propertyName);
        if (graphicProperty != null) graphicProperty.InUndoRedo = false;
        // Restoring AlarmType also shows or collapses the GridConfig editor from the stored flag;
        // both branches return the same memento.
        if ((string)propertyName == "AlarmType" && properties.ContainsKey("GridConfig")) {
          var gridConfig = properties["GridConfig"] as GAlarmPropEdit;
          if (gridConfig != null) {
            if (!gridVisible) {gridConfig.IsVisible = Visibility.Collapsed;return memento;}
            gridConfig.IsVisible = Visibility.Visible;
          }
        }
        return memento;
      }

      public bool GetFlag() {return flag;}

      public string PropertyName {get {return (string)propertyName;}}

      public object GetOldValue() {return oldValue;}

      public bool GetGridVisible() {return gridVisible;}

    }

  }

}
