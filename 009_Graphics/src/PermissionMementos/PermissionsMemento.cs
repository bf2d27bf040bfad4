/*
 * Undo/redo snapshot of the permission key/value pairs in an object's CanEditDoAction, optionally
 * for a named child of a grouping. Restore records the live pairs into an inverse memento,
 * replaces them with the stored pairs and calls UpdateMementoItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Graphics.Mementos;
using Graphics.Objects;
using Memento;

namespace PermissionMementos
{
    class PermissionsMemento : GraphicsMemento
    {
        int objectIndex;
        /// <summary>
        /// Parallel to permissionValues, so entry i of one pairs with entry i of the other. It must
        /// hold at least one entry, because Restore reads index 0.
        /// </summary>
        List<long> permissionKeys;
        List<bool> permissionValues;
        public PermissionsMemento(int index,List<long> keys, List<bool> values)
        {
            objectIndex = index;
            permissionKeys = keys;
            permissionValues = values;
        }
        object childName;
        public PermissionsMemento(int index,string child, List<long> keys, List<bool> values)
        {
            objectIndex = index;
            permissionKeys = keys;
            permissionValues = values;
            childName = child;
        }
        //Called when a mement needs to be restored, to launch undo and redo
        public override IMemento<List<object>> Restore(List<object> a)
        {
            AbstractGObject obj= (AbstractGObject)a[objectIndex];
            if (obj is GGrouping && !String.IsNullOrEmpty((string)childName))
            {
                obj = ((GGrouping)obj).FindChildByName((string)childName) as AbstractGObject;
            }
            List<bool> PermissionsPropagateRes = new List<bool>();
            List<long> PermissionsKeyRestored = new List<long>();
            Memento.IMemento<List<object>> memento;
            // An empty set is recorded as the single pair (-1, true). This keeps the inverse lists
            // non-empty, and the negative first key tells a later Restore to clear.
            if (obj.CanEditDoAction.Permissions.Keys.Count > 0)
            {
                for (int i = 0; i < obj.CanEditDoAction.Permissions.Keys.Count; i++)
                {
                    // Pairs the i-th value with the i-th key, relying on Keys and Values
                    // enumerating in matching order.
                    PermissionsPropagateRes.Add(obj.CanEditDoAction.Permissions.Values.ElementAt(i));
                    PermissionsKeyRestored.Add(obj.CanEditDoAction.Permissions.Keys.ElementAt(i));
                }
            }
            else
            {
                PermissionsKeyRestored.Add(-1);
                PermissionsPropagateRes.Add(true);
            }

            if (String.IsNullOrEmpty((string)childName))
            {
                memento = new PermissionsMemento(objectIndex, PermissionsKeyRestored, PermissionsPropagateRes);
            }
            else
            {
                memento = new PermissionsMemento(objectIndex, (string)childName, PermissionsKeyRestored, PermissionsPropagateRes);
            }
            // Any negative first key is treated as the empty marker, whatever follows it.
            if (permissionKeys[0] < 0)
                obj.CanEditDoAction.Permissions.Clear();
            else
            {
                int j = 0;
                for (int i = 0; i < permissionKeys.Count; i++)
                {
                    long key = permissionKeys[i];
                    bool tmp = permissionValues[i];
                    // If we can modify that keyvalue just modify it otherwise add a new pair
                    if (obj.CanEditDoAction.Permissions.ContainsKey(permissionKeys[i]))
                        obj.CanEditDoAction.Permissions.Remove(key);
                    obj.CanEditDoAction.Permissions.Add(key, tmp);
                    j++;
                }
                //If new restore is smaller than current data we need to remove the rest
                if (j < obj.CanEditDoAction.Permissions.Count)
                {
                    // After the loop, j equals permissionKeys.Count, and live keys not in the
                    // stored list are removed. Example: live {1:true, 2:false} with stored keys
                    // [2,3] and values [true,true] replaces 2 and adds 3, giving a count of 3,
                    // which is more than 2, so key 1 is dropped, leaving {2:true, 3:true}.
                    foreach (long extraKey in obj.CanEditDoAction.Permissions.Keys.Where(k => !permissionKeys.Contains(k)).ToList())
                        obj.CanEditDoAction.Permissions.Remove(extraKey);
                }
            }
            obj.CanEditDoAction.UpdateMementoItemsSource();

            return memento;
        }
        
    }
}
