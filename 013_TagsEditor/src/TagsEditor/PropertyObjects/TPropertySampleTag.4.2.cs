using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Memento;
using Microsoft.Win32;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using WPFHelpers;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {




        /// <summary>
        /// function to register commands to redo
        /// </summary>
        private void OnCommonPropertyChanging(object sender, PropertyChangingEventArgs e)
        {

            // Changes made while an undo or redo is being replayed are not recorded, so replaying
            // a step never pushes a new record onto the history.
            if (!undoHistory.InUndoRedo)
            {
                // The sender is found by its position among the registered common properties. The
                // index is also stored in the record, so the dictionary order has to stay the same
                // between recording and undo.
                int index = F4FIASU4Ie2.Values.ToList().IndexOf(sender as ICommonTagProperty);

                // If the sender is not in the map, IndexOf gives -1 and ElementAt throws. Only
                // properties that were added to the map should raise this event.
                KeyValuePair<string, ICommonTagProperty> objeto = F4FIASU4Ie2.ElementAt(index);

                // The value is cloned before the change is applied, so the record keeps the old
                // value and not a live reference that is about to change.
                PropertyChangeRecord momento = new PropertyChangeRecord(index, objeto.Key, errorSourceValues.Values.Contains(objeto.Value), ((ICloneable)objeto.Value).Clone(), objeto.Value.IsCommonPropertyEqual);

                undoHistory.Do(momento);

            }


        }
    }
}
