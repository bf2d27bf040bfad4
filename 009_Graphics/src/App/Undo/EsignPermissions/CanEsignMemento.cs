/*
 * Undo/redo step for the CanEsign permission table of a graphic object, or of a named child when
 * the indexed object is a grouping. Restore records the table as it stands into a new memento,
 * replaces its contents with this memento's pairs, and returns the record as the inverse step. The
 * pair (-1, true) encodes an empty table in both directions.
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

namespace App.Undo.EsignPermissions
{
    internal class CanEsignMemento : GraphicsMemento
    {
        /// <summary>
        /// grps and permissions are read together by position and must have the same length.
        /// </summary>
        readonly List<long> grps;
        readonly List<bool> permissions;

        private int Idx;
        private string objName;

        public CanEsignMemento(int idx, List<long> groups, List<bool> perms )
        {
            Idx          = idx;
            grps         = groups;
            permissions  = perms;
        }

        public CanEsignMemento(int idx, string name, List<long> groups, List<bool> perms)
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

            // Snapshot by position: the i-th key and the i-th value form one pair. When the table
            // is empty, -1 is recorded so that restoring the inverse clears the table.
            if ( g.CanEsign.Permissions.Keys.Count > 0 ) {
                for (int i = 0; i < g.CanEsign.Permissions.Keys.Count; i++) {
                    _permissions.Add( g.CanEsign.Permissions.Values.ElementAt( i ) );
                    _groups.Add( g.CanEsign.Permissions.Keys.ElementAt( i ) );

                }
            } else {
                _groups.Add( -1 );
                _permissions.Add( true );
            }

            IMemento<List<object>> reto;
            if ( string.IsNullOrEmpty( objName ) ) {
                reto = new CanEsignMemento(Idx, _groups, _permissions);
            } else {
                reto = new CanEsignMemento(Idx, objName, _groups, _permissions);
            }

            // A negative first group empties the table. Otherwise each stored pair is set, and any
            // key not among the stored groups is removed, so the table ends up holding exactly the
            // stored pairs.
            if ( grps[0] < 0 )
            {
                g.CanEsign.Permissions.Clear();
            } else {
                int i = 0;
                for (int j = 0; j < grps.Count; j++) {
                    long key = grps[ j ];
                    bool value = permissions[ j ];

                    if ( g.CanEsign.Permissions.ContainsKey( grps[ j ] ) )
                        g.CanEsign.Permissions.Remove( key );
                    g.CanEsign.Permissions.Add( key, value );
                    i++;
                }

                // ToList materializes the keys to remove before any removal changes the table.
                foreach (long k in g.CanEsign.Permissions.Keys.Where( x => !grps.Contains( x ) ).ToList())
                    g.CanEsign.Permissions.Remove( k );
            }

            g.CanEsign.UpdateMementoItemsSource();
            return reto;
        }

    }
}
