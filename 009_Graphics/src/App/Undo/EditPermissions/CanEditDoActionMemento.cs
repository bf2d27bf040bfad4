/*
 * Undo/redo step for the CanEditDoAction permission table of one graphic object, found by its
 * index in the object list and, inside a grouping, by child name. Restore snapshots the current
 * table into a new memento of this type, overwrites the table with the stored group/permission
 * pairs, and returns the snapshot, which undoes this step when restored in turn.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Graphics.Mementos;
using Graphics.Objects;
using MementoGV = System.Collections.ObjectModel.ObservableCollection<Graphics.Mementos.GraphicsMemento>;
using Graphics;
using System.Collections.Generic;
using Memento;
using System.Linq;
using WPFHelpers;

namespace App.Undo.EditPermissions
{
    internal class CanEditDoActionMemento : GraphicsMemento
    {
        /// <summary>
        /// Parallel lists: permissions[j] belongs to group grps[j]. A first group below zero stands
        /// for an empty table.
        /// </summary>
        readonly List<long> grps;
        readonly List<bool> permissions;

        int Idx;
        string objName;

        public CanEditDoActionMemento(int idx, List<long> groups, List<bool> perms )
        {
            Idx          = idx;
            grps         = groups;
            permissions  = perms;
        }

        public CanEditDoActionMemento(int idx, string name, List<long> groups, List<bool> perms)
        {
            Idx = idx;
            grps = groups;
            permissions = perms;
            objName = name;
        }

        public override IMemento<List<object>> Restore(List<object> graphicObjects)
        {
            AbstractGObject g = (AbstractGObject)graphicObjects[Idx];

            if ( g is GGrouping && !string.IsNullOrEmpty(objName) ) {
                g = (g as GGrouping).FindChildByName(objName) as AbstractGObject;
            }

            List<bool> _permissions = new List<bool>();
            List<long> _groups = new List<long>();

            // Copies the table into parallel lists by position, pairing the i-th key with the i-th
            // value; {5:true, 7:false} becomes groups [5,7] and permissions [true,false]. An empty
            // table is recorded as the single pair (-1, true).
            if ( g.CanEditDoAction.Permissions.Keys.Count > 0 ) {
                for (int i = 0; i < g.CanEditDoAction.Permissions.Keys.Count; i++) {
                    _permissions.Add( g.CanEditDoAction.Permissions.Values.ElementAt( i ) );
                    _groups.Add( g.CanEditDoAction.Permissions.Keys.ElementAt( i ) );

                }
            } else {
                _groups.Add( -1 );
                _permissions.Add( true );
            }

            IMemento<List<object>> reto;
            if ( string.IsNullOrEmpty( objName ) ) {
                reto = new CanEditDoActionMemento(Idx, _groups, _permissions);
            } else {
                reto = new CanEditDoActionMemento(Idx, objName, _groups, _permissions);
            }

            // Worked case: stored [5]/[false] applied to {5:true, 7:false} sets 5 to false, then
            // the stale-key pass drops 7, leaving {5:false}.
            if ( grps[0] < 0 )
            {
                g.CanEditDoAction.Permissions.Clear();
            } else {
                int i = 0;
                for (int j = 0; j < grps.Count; j++) {
                    long key = grps[ j ];
                    bool value = permissions[ j ];

                    // Removing an existing key first means Add never meets a key that is already
                    // present.
                    if ( g.CanEditDoAction.Permissions.ContainsKey( grps[ j ] ) )
                        g.CanEditDoAction.Permissions.Remove( key );
                    g.CanEditDoAction.Permissions.Add( key, value );
                    i++;
                }

                // The stale keys are copied to a list first so the table is not changed while its
                // Keys are being enumerated.
                foreach (long stale in g.CanEditDoAction.Permissions.Keys.Where( k => !grps.Contains( k ) ).ToList())
                    g.CanEditDoAction.Permissions.Remove( stale );
            }

            g.CanEditDoAction.UpdateMementoItemsSource();
            return reto;
        }
    }
}
