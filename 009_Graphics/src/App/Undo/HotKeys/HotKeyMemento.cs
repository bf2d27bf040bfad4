/*
 * Undo/redo step for the hot key of one action-capable graphic object, addressed by list index and
 * optionally by child name inside a grouping. Restore records the object's current key and its
 * Alt, Ctrl and Shift flags into a new memento, writes the stored values through the hot key's
 * Display properties, and returns the record, which reverses this step when restored.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Graphics.Objects;
using MementoGV = System.Collections.ObjectModel.ObservableCollection<Graphics.Mementos.GraphicsMemento>;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using System.Collections.Generic;
using Memento;

namespace App.Undo.HotKeys
{
    internal class HotKeyMemento : GraphicsMemento
    {
        readonly string keyAttr;
        /// <summary>
        /// OntKeyAttr is read from HasAltMod and written back to DisplayHasAltMod, so it holds the
        /// Alt modifier.
        /// </summary>
        readonly bool OntKeyAttr;
        readonly bool CtrlKeyAttr;
        readonly bool ShiftKeyAttr;
        private int Idx;
        private string objName;

        public HotKeyMemento(int idx, string nameAttr, bool _OntKeyAttr, bool _CtrlKeyAttr, bool _ShiftKeyAttr)
        {
            Idx              = idx;
            OntKeyAttr       = _OntKeyAttr;
            CtrlKeyAttr      = _CtrlKeyAttr;
            ShiftKeyAttr     = _ShiftKeyAttr;
            keyAttr          = nameAttr;
        }

        public HotKeyMemento(int idx, string name, string nameAttr, bool _OntKeyAttr, bool _CtrlKeyAttr, bool _ShiftKeyAttr)
        {
            Idx = idx;
            OntKeyAttr = _OntKeyAttr;
            CtrlKeyAttr = _CtrlKeyAttr;
            ShiftKeyAttr = _ShiftKeyAttr;
            keyAttr = nameAttr;
            objName = name;
        }



        public override IMemento<List<object>> Restore(List<object> graphicObjects)
        {
            IGraphicObject g = (IGraphicObject) graphicObjects[Idx];

            if ( g is GGrouping && !string.IsNullOrEmpty(objName) ) {
                g = ( g as GGrouping ).FindChildByName( objName );
            }
            // The cast has no type test: the addressed object, or the named child, must derive
            // from AbstractGObjectWithAction.
            AbstractGObjectWithAction ax = (AbstractGObjectWithAction)g;

            string val = "";
            bool ont = false;
            bool ctp = false;
            bool sht = false;
            GHotKeys hotKey = ax.HotKey;
            val = hotKey.HKKey;
            ont = hotKey.HasAltMod;
            ctp = hotKey.HasCtrlMod;
            sht = hotKey.HasShiftMod;

            IMemento<List<object>> reto;
            if (string.IsNullOrEmpty(objName))
            {
                reto = new HotKeyMemento(Idx, val, ont, ctp, sht);
            }
            else {
                reto = new HotKeyMemento(Idx, objName, val, ont, ctp, sht );
            }


            // All four Display setters run while InUndoRedo is true. The flag is set back to false
            // right after, so it is raised only during this restore's writes.
            hotKey.InUndoRedo     = true;
            hotKey.DisplayHKKey   = keyAttr;
            hotKey.DisplayHasAltMod  = OntKeyAttr;
            hotKey.DisplayHasCtrlMod = CtrlKeyAttr;
            hotKey.DisplayHasShiftMod= ShiftKeyAttr;
            hotKey.InUndoRedo = false;
            return reto;
        }

    }
}
