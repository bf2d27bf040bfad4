/*
 * Resolves nested sub-property values for a sample tag across the entries of nestedDescriptors,
 * caching the results per property name. For each name it keeps a change notifier, the owning
 * instance, each source object's PropertyInfo and a nullable flag saying whether all sources hold
 * equal values. GetSubPropertyValue clears isHistoryIdle while it works and sets it again in a
 * finally block. The two ProcessPropertyChanged handlers look up the MinValue and MaxValue editors
 * by name and turn the sender gray when its value sits at the type's extreme, black otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using Editors.PropertyObjects;
using Kernel.Helpers;
using System.Windows.Media;

namespace TagsEditor.PropertyObjects
{
   public partial class TPropertySampleTag:TProperty, ICommonObject
   {
      /// <summary>
      /// Returns null when nestedDescriptors is empty or no entry matches. Entries are skipped
      /// unless the object read through their first descriptor has exactly the same runtime type as
      /// instance. When several entries match, oResult from the last one is returned.
      /// </summary>
      public object GetSubPropertyValue(object instance, PropertyDescriptor oProperty)
      {
         object oResult = null;

         try
         {
            isHistoryIdle = false;

            if (nestedDescriptors.Count > 0)
            {
               foreach (var oDictionaryToObjectToPropertyDescriptorDict in nestedDescriptors)
               {
                  // Each entry's Value is a dictionary; only its first key and descriptor are used
                  // for the type check.
                  var sKey = (object)oDictionaryToObjectToPropertyDescriptorDict.Value.Keys.ElementAt(0);
                  var oProp= (oDictionaryToObjectToPropertyDescriptorDict.Value.Values.ElementAt(0));

                  if (!oProp.GetValue(sKey).GetType().Equals(instance.GetType()))
                     continue;

                  oProp.GetValue(sKey);

                  // A name already in subPropertyInfos has been gathered on an earlier call, so
                  // the stored notifier (or, when none was stored, the current value) is returned
                  // instead of registering the handlers a second time.
                  if (subPropertyInfos.ContainsKey(oProperty.Name))
                  {
                     oResult = (object)changeNotifiers[oProperty.Name] ?? oProperty.GetValue(instance);
                     continue;
                  }

                  object oValue = oProperty.GetValue(instance);
                  var oNotifyChanged = oValue as INotifyPropertyChanged;

                  // Only values that also implement ICommonTagProperty get
                  // HandleSourcePropertyChanged registered; any other value, including null, is
                  // returned as it is.
                  if (oNotifyChanged is ICommonTagProperty)
                  {
                     ((ICommonTagProperty)oNotifyChanged).RegisterOnPropertyChanged(HandleSourcePropertyChanged);
                     oResult = oNotifyChanged;
                  }
                  else
                  {
                     oResult = oValue;
                  }

                  var oNotifyChanging = oResult as INotifyPropertyChanging;
                  if (oNotifyChanging is ICommonTagProperty)
                  {
                     ((ICommonTagProperty)oNotifyChanging).RegisterOnPropertyChanging(OnCommonPropertyChanging);
                  }

                  if (!commonBoolStates.ContainsKey(oProperty.Name))
                  {
                     commonBoolStates.Add(oProperty.Name, null);
                  }

                  // A null state means equality is not known yet, so the whole dictionary is
                  // checked by AllNamedValuesEqual. A stored true is checked again by comparing
                  // the values read through the first and last entries in subPropertyInfos for
                  // this name. A stored false is kept.
                  bool? isEqual = commonBoolStates[oProperty.Name];
                  if (!isEqual.HasValue)
                  {
                     commonBoolStates[oProperty.Name] = AllNamedValuesEqual(oDictionaryToObjectToPropertyDescriptorDict.Value, oProperty.Name);
                  }
                  else if (isEqual.Value)
                  {
                     var ttt = subPropertyInfos[oProperty.Name];

                     var ooo = ttt.ElementAt(0);
                     IComparable m11 = ooo.Value.GetValue(ooo.Key, null) as IComparable;

                     ooo = ttt.ElementAt(ttt.Count - 1);
                     IComparable m22 = ooo.Value.GetValue(ooo.Key, null) as IComparable;

                     commonBoolStates[oProperty.Name] = m11.CompareTo(m22)==0;
                  }

                  if (oResult is ICommonTagProperty oCommonProperty)
                  {
                     // GetValueOrDefault treats a still-unknown state as not equal.
                     oCommonProperty.IsCommonPropertyEqual = commonBoolStates[oProperty.Name].GetValueOrDefault();
                     oCommonProperty.IsSampleProperty = true;
                  }

                  // Once a notifier is stored for this name, the bookkeeping below runs only on
                  // the first pass for it.
                  if (changeNotifiers.ContainsKey(oProperty.Name))
                     continue;

                  changeNotifiers.Add(oProperty.Name, oResult as INotifyPropertyChanged);

                  if (!commonProperties.ContainsKey(oProperty.Name)) 
                  {
                     commonProperties.Add(oProperty.Name, instance as INotifyPropertyChanged);
                  }

                  if (!subPropertyInfos.ContainsKey(oProperty.Name))
                  {
                     subPropertyInfos.Add(oProperty.Name, new Dictionary<object, PropertyInfo>());
                  }

                  if (!commonBoolStates.ContainsKey(oProperty.Name))
                  {
                     commonBoolStates.Add(oProperty.Name, null);
                  }

                  // Maps each source's sub-object to the PropertyInfo for this name on that
                  // sub-object's own runtime type. Dictionary.Add throws if two sources yield
                  // equal sub-objects.
                  foreach (var oEntry in oDictionaryToObjectToPropertyDescriptorDict.Value)
                  {
                     var oPropertyInfo = oEntry.Value.GetValue(oEntry.Key).GetType().GetProperty(oProperty.Name);
                     subPropertyInfos[oProperty.Name].Add(oEntry.Value.GetValue(oEntry.Key), oPropertyInfo);
                  }
               }

               // Stored once per name, taking oResult from the last entry processed. Null is
               // stored if that result is not an ICommonTagProperty.
               if (!commonTagProperties.ContainsKey(oProperty.Name))
               {
                  commonTagProperties.Add(oProperty.Name, oResult as ICommonTagProperty);
               }
            }
         }
         finally
         {
            // Runs even when a step above throws, so isHistoryIdle is never left false.
            isHistoryIdle = true;
         }

         return oResult;
      }

        /// <summary>
        /// Int32.MinValue in the MinValue editor or Int32.MaxValue in the MaxValue editor draws
        /// that editor gray. For example, a MinValue of -2147483648 is gray and -5 is black. A
        /// sender that is neither editor changes nothing.
        /// </summary>
        public void EditInt_ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           ValidatedPropEditInt oPropEditMinValue, oPropEditMaxValue;

           GetPropertyByName("InitialValue");
           oPropEditMaxValue = GetPropertyByName("MaxValue") as ValidatedPropEditInt;
           oPropEditMinValue = GetPropertyByName("MinValue") as ValidatedPropEditInt;

           if (sender == oPropEditMinValue)
           {
               if (((PropEditInt)oPropEditMinValue).Value == Int32.MinValue)
               {
                   oPropEditMinValue.Foreground = Brushes.Gray;
                   return;
               }

               oPropEditMinValue.Foreground = Brushes.Black;
           }
           else
           {
               if (sender == oPropEditMaxValue)
               {
                   if (((PropEditInt)oPropEditMaxValue).Value == Int32.MaxValue)
                   {
                       oPropEditMaxValue.Foreground = Brushes.Gray;
                       return;
                   }

                   oPropEditMaxValue.Foreground = Brushes.Black;
               }
           }
        }



      /// <summary>
      /// The limits are float.MinValue and float.MaxValue widened to double, not the double
      /// extremes. So a MaxValue equal to float.MaxValue (about 3.4E+38) turns gray, while
      /// double.MaxValue stays black. A null Value never equals the limit and is drawn black.
      /// </summary>
      public void EditDouble_ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         ValidatedPropEditDouble oPropEditMinValue, oPropEditMaxValue;

         double dLimit;
         double? nullable;

         GetPropertyByName("InitialValue");
         oPropEditMaxValue = GetPropertyByName("MaxValue") as ValidatedPropEditDouble;
         oPropEditMinValue = GetPropertyByName("MinValue") as ValidatedPropEditDouble;

         if (sender == oPropEditMinValue)
         {
            nullable = ((PropEditDouble)oPropEditMinValue).Value;
            dLimit = float.MinValue;
            if (nullable == dLimit)
            {
               oPropEditMinValue.Foreground = Brushes.Gray;
               return;
            }

            oPropEditMinValue.Foreground = Brushes.Black;
         }
         else
         {
            // Events from any editor other than MinValue or MaxValue leave both colors unchanged.
            if (sender != oPropEditMaxValue)
               return;
            nullable = ((PropEditDouble)oPropEditMaxValue).Value;
            dLimit = float.MaxValue;
            if (nullable == dLimit)
            {
               oPropEditMaxValue.Foreground = Brushes.Gray;
               return;
            }

            oPropEditMaxValue.Foreground = Brushes.Black;
         }
      }
    }
}
