/*
 * Builds the property list shown for a multi-selection and pushes edits made on the shared
 * property objects back into each selected object. GetSelectionCommonProperties folds
 * BuildCommonProperties over the items. The first call, with a null list, resets the per-name
 * tables from the first item's browsable properties. Each later call records the next item and
 * updates its name's tri-state flag in FlagStates: null means not yet known, true means equal so
 * far, false means different. ExtraValues caches a reference value per name so later items are
 * compared against it. OnItemPropertyChanged works the other way, copying a changed shared value
 * into every selected object while isApplyingValue marks the events those copies raise as ones to
 * ignore.
 */
using Editors.PropertyObjects;
using Kernel;
using Kernel.DataExchange;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region Private

        /// <summary>
        /// При изменении св-в объектов, нужно пересчитывать общие св-ва для всех объектов.
        /// И сообщать об этом PropertyGrid.
        /// </summary>
        private void OnItemPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            // Set while values are being copied into the selected objects; without this return
            // each copy would re-enter this handler and propagate again.
            if (isApplyingValue)
                return;

            // IsCommonPropertyEqual is itself assigned further down, so reacting to it here would
            // loop back into this handler.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (e.PropertyName == "Error")
                return;

            if ((sender as IPropertyEnabled) != null && e.PropertyName == "IsEnabled")
                return;

            // Changes replayed by undo or redo are not propagated to the selection a second time.
            if (undoHistory.InUndoRedo)
                return;

            if (!isUpdating)
                return;

            // beginChangedHandler and endChangedHandler bracket the propagation; either may be
            // null and is then skipped.
            beginChangedHandler?.Invoke();

            // По объекту-отправителю получить продублированное св-во.
            KeyValuePair<string, object> a = Enumerable.SingleOrDefault(primaryProperties, x => x.Value == sender);

            // SingleOrDefault throws if the sender is stored under more than one name; when the
            // sender is absent it returns the default pair, whose Key is null, which sends control
            // to the secondary lookup.
            if (a.Key != null)
            {
                if (ObjectProperties.ContainsKey(a.Key))
                {
                    // Each selected object's own value for this name is read through its own
                    // descriptor and then receives the sender's new state.
                    foreach (KeyValuePair<object, PropertyDescriptor> kvpp in ObjectProperties[a.Key])
                    {
                        Object v = kvpp.Value.GetValue(kvpp.Key);
                        SetCommonPropertyValue(a.Value, v, e.PropertyName);
                    }

                    // After the copy every object holds the sender's value, so the shared object
                    // is marked equal.
                    ICommonTagProperty commonTag = a.Value as ICommonTagProperty;

                    if (commonTag != null)
                        commonTag.IsCommonPropertyEqual = true;
                }
            }
            else
            {
                // Secondary properties are nested objects; their per-object counterparts are
                // reached by reflection through SubProperties.
                a = Enumerable.SingleOrDefault(secondaryProperties, x => x.Value == sender);

                if (a.Key != null)
                {
                    foreach (KeyValuePair<object, PropertyInfo> kvpp in SubProperties[a.Key])
                    {
                        ICommonTagProperty comm = kvpp.Value.GetValue(kvpp.Key, null) as ICommonTagProperty;

                        // Objects whose nested value is null or not an ICommonTagProperty are
                        // skipped.
                        if (comm == null)
                            continue;

                        isApplyingValue = true;

                        // IsCommonPropertyEqual is set before SetValue, both inside the
                        // isApplyingValue window, so the events either raises are ignored by this
                        // handler.
                        comm.IsCommonPropertyEqual = true;
                        comm.SetValue(a.Value, e.PropertyName);

                        isApplyingValue = false;
                    }

                    ICommonTagProperty commonTag = a.Value as ICommonTagProperty;

                    if (commonTag != null)
                        commonTag.IsCommonPropertyEqual = true;

                    // Nested values have changed, so the common view for this name is recomputed.
                    RefreshCommonProperties(a.Key);
                }
            }

            endChangedHandler?.Invoke();
        }

        /// <summary>
        /// Copies the state of the shared object sender into one selected object's value Item. An
        /// ICommonTagProperty is told which member changed through Name; a pair of
        /// TagDataExchangeSettingsModel objects is copied whole; any other pairing is left
        /// unchanged. The finally blocks clear isApplyingValue even if the copy throws.
        /// </summary>
        private void SetCommonPropertyValue(object sender, object Item , string Name)
        {
            ICommonTagProperty commonSubTag = Item as ICommonTagProperty;

            if (commonSubTag != null)
            {
                try
                {
                    isApplyingValue = true;

                    commonSubTag.IsCommonPropertyEqual = true;

                    commonSubTag.SetValue(sender, Name);
                }
                finally
                {
                    isApplyingValue = false;
                }

                return;
            }

            TagDataExchangeSettingsModel dntgForSender = sender as TagDataExchangeSettingsModel;

            if (dntgForSender is null)
                return;

            TagDataExchangeSettingsModel dntgForItem = Item as TagDataExchangeSettingsModel;

            if (dntgForItem is null)
                return;

            try
            {
                isApplyingValue = true;

                dntgForItem.CopyFrom(dntgForSender);
            }
            finally
            {
                isApplyingValue = false;
            }
        }

        /// <summary>
        /// Returns the descriptors taken from the first item in Properties, minus any dropped later
        /// for a type mismatch, or an empty collection when Properties is empty. The list is not
        /// filtered by which properties the later items actually have.
        /// </summary>
        public System.ComponentModel.PropertyDescriptorCollection GetSelectionCommonProperties ()
        {
            List<PropertyDescriptor> tpComm = null;

            foreach (TProperty item in Properties)
                tpComm = BuildCommonProperties(tpComm, item);

            if (tpComm == null)
                tpComm = new List<PropertyDescriptor>();

            // Удаление св-в, которые есть не у всех выделенных объектов.
            foreach (KeyValuePair<string, Dictionary<object, PropertyDescriptor>> kvp in new Dictionary<string, Dictionary<object, PropertyDescriptor>>(subPropertyDescriptors))
            {
                // The loop runs over a copy, which lets entries be removed from
                // subPropertyDescriptors inside it. A name whose table holds a different number of
                // objects than SelectedItems, for example 2 recorded for 3 selected, is dropped
                // from all three tables; the returned list is not changed by this.
                if (kvp.Value.Count == SelectedItems.Count)
                    continue;

                subPropertyDescriptors.Remove(kvp.Key);
                ChangeNotifiers.Remove(kvp.Key);
                FlagStates.Remove(kvp.Key);
            }

            return new System.ComponentModel.PropertyDescriptorCollection(tpComm.ToArray());
        }

        /// <summary>
        ///     Выбирает общие свойства по типу и сравненииваем между собой свойства.
        ///     Регистриует новые свойства и удаляет старые.
        /// </summary>
        /// <param name="tpComm">Все ранее посчитанные общие свойства.</param>
        /// <param name="Item">Очередной выделенный элемент.</param>
        private List<PropertyDescriptor> BuildCommonProperties(List<PropertyDescriptor> tpComm, object Item)
        {
            #region Store preferences

            // On later steps tcomm starts as a copy of tpComm and shrinks only on a type mismatch.
            List<PropertyDescriptor> tcomm = new List<PropertyDescriptor>();
            #endregion

            // Seed pass. These two tables are reset and ExtraValues is refreshed per name, but
            // FlagStates keeps entries from earlier builds, so a flag that is already false stays false.
            if (tpComm == null)
            {
                subPropertyDescriptors.Clear();
                ChangeNotifiers.Clear();

                // Only browsable properties of the item's runtime type are seeded; a property
                // whose value is null, a PropReadOnly or a PropComm never enters the tables.
                foreach (PropertyDescriptor prp in System.ComponentModel.TypeDescriptor.GetProperties(Item.GetType(), new Attribute[]
                {
                    System.ComponentModel.BrowsableAttribute.Yes
                }))
                {
                    if (prp.GetValue(Item) == null)
                        continue;

                    if (prp.IsBrowsable == false) continue;

                    if (prp.Name == null) continue;

                    if (prp.GetValue(Item) as PropReadOnly != null) continue;

                    if (prp.GetValue(Item) as PropComm != null) continue;

                    tcomm.Add(prp);

                    subPropertyDescriptors.Add(prp.Name, new Dictionary<object, PropertyDescriptor>());
                    subPropertyDescriptors[prp.Name].Add(Item, prp);

                    // Dropping the cached reference makes the next comparison take it from this
                    // item.
                    ExtraValues.Remove(prp.Name);

                    ChangeNotifiers.Add(prp.Name, null);

                    if (!FlagStates.ContainsKey(prp.Name))
                        FlagStates.Add(prp.Name, null);

                    // An unknown flag is computed from the one-entry table; a true flag caches
                    // this item's value as the reference for later items and stays true.
                    if (FlagStates[prp.Name] == null)
                        FlagStates[prp.Name] = AllDescriptorValuesEqual(subPropertyDescriptors[prp.Name]);
                    else if (FlagStates[prp.Name] == true)
                    {
                        IComparable v = null;

                        // Получить первый объект свойства.
                        if(ExtraValues.ContainsKey(prp.Name))
                            v = ExtraValues[prp.Name] as IComparable;
                        else
                        {
                            PropertyDescriptor _firstValueProp = subPropertyDescriptors[prp.Name][Item];

                            if(_firstValueProp != null)
                            {
                                v = _firstValueProp.GetValue(Item) as IComparable;
                                ExtraValues.Add(prp.Name, v);
                            }
                        }
                        //
                        // Если св-в для сравнения > 1 то провести сравнение только последнего добавленного свойства
                        if (subPropertyDescriptors[prp.Name].Count > 1)
                        {
                            // Получить второй объект свойства.
                            KeyValuePair<object, PropertyDescriptor> _firstItemPropTagC = subPropertyDescriptors[prp.Name].ElementAt(subPropertyDescriptors[prp.Name].Count - 1);
                            IComparable vc = _firstItemPropTagC.Value.GetValue(_firstItemPropTagC.Key) as IComparable;

                            // Null on both sides counts as equal, null on one side as different,
                            // otherwise CompareTo decides.
                            if (v == null && vc == null)
                            {
                                FlagStates[prp.Name] = true;
                                continue;
                            }
                            else if ((v != null && vc == null) || (v == null && vc != null))
                            {
                                FlagStates[prp.Name] = false;
                                continue;
                            }
                            else
                            {
                                FlagStates[prp.Name] = v.CompareTo(vc) == 0;
                                continue;
                            }
                        }
                        else
                            FlagStates[prp.Name] = true;
                    }
                    
                }
                
                return tcomm;
            }
            
            
            // Later items: every descriptor of the earlier result is kept and read against this
            // item through the same descriptor, which came from the first item's type.
            foreach (PropertyDescriptor prp in tpComm)
            {
                if (prp == null)
                    continue;

                tcomm.Add(prp);


                if (!ChangeNotifiers.ContainsKey (prp.Name))
                        ChangeNotifiers.Add (prp.Name, null);


                // A missing name gets a fresh empty table, and its flag, if absent, is computed
                // from that table before this item is added.
                if (!subPropertyDescriptors.ContainsKey (prp.Name))
                {
                    subPropertyDescriptors.Add (prp.Name, new Dictionary<object, PropertyDescriptor>());

                    // Св-во создано только что и его следует проверить на равенство с другими объектами
                    if (!FlagStates.ContainsKey (prp.Name))
                    {
                        FlagStates.Add (prp.Name, null);
                        FlagStates[prp.Name] = AllDescriptorValuesEqual (subPropertyDescriptors[prp.Name]);
                    }
                }


                // An object already recorded under this name is not compared a second time.
                if (!subPropertyDescriptors[prp.Name].ContainsKey (Item))
                {
                    subPropertyDescriptors[prp.Name].Add (Item, prp);

                    if (!FlagStates.ContainsKey (prp.Name))
                        FlagStates.Add (prp.Name, null);

                    // A false flag is left as is, so once two objects differ the name stays marked
                    // different for the rest of the pass.
                    if (FlagStates[prp.Name] == null)
                        FlagStates[prp.Name] = AllDescriptorValuesEqual (subPropertyDescriptors[prp.Name]);
                    else if (FlagStates[prp.Name] == true)
                    {
                        IComparable v = null;
                        IComparable vc = null;

                        PropertyDescriptor _prp;

                        // Получить первый объект свойства.
                        if (ExtraValues.ContainsKey(prp.Name))
                            v = ExtraValues[prp.Name] as IComparable;
                        else
                        {
                            // With no cached reference, the first entry enumerated in the name's
                            // table supplies it, and it is cached for the items that follow.
                            KeyValuePair<object, PropertyDescriptor> _firstItemPropTag = subPropertyDescriptors[prp.Name].ElementAt(0);
                            v = _firstItemPropTag.Value.GetValue(_firstItemPropTag.Key) as IComparable;
                            ExtraValues.Add(prp.Name, v);
                        }
                        
                        
                        _prp = subPropertyDescriptors[prp.Name][Item];

                        // Получить второй объект свойства.
                        if (_prp != null)
                        {
                            vc = _prp.GetValue(Item) as IComparable;

                            // Если объкты сравнения имеют разный тип, исключить из общих.
                            if (v != null && vc != null && v.GetType().Equals(vc.GetType()) == false)
                            {
                                #region Store preferences

                                // Values of different runtime types, such as an Int32 5 and an
                                // Int64 5, are not compared; the name leaves all three tables and
                                // the result list.
                                if (subPropertyDescriptors.ContainsKey(prp.Name))
                                    subPropertyDescriptors.Remove(prp.Name);

                                if (FlagStates.ContainsKey(prp.Name))
                                    FlagStates.Remove(prp.Name);

                                if (ChangeNotifiers.ContainsKey(prp.Name))
                                    ChangeNotifiers.Remove(prp.Name);

                                #endregion 

                                tcomm.Remove (prp);
                                continue;
                            }

                        }

                        // Worked case for values 5, 5, 7 with 5 as the reference: the second item
                        // compares 5 with 5 and sets true, the third compares 5 with 7 and sets
                        // false, and any later items are skipped by the false flag.
                        if (v == null && vc == null)
                        {
                            FlagStates[prp.Name] = true;
                            continue;
                        }
                        else if ((v != null && vc == null) || (v == null && vc != null))
                        {
                            FlagStates[prp.Name] = false;
                            continue;
                        }
                        else
                        {
                            FlagStates[prp.Name] = v.CompareTo(vc) == 0;
                            continue;
                        }
                    }
                }
            }

            // GetSelectionCommonProperties passes this list back in as tpComm for the next item.
            return tcomm;
        }
        #endregion 
    }
}
