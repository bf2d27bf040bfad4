/*
 * Recomputes whether a tracked notifier object reports one shared value across the selection by
 * AND-ing the equality flags of its browsable nested properties, and exposes a plain name field.
 */
using System;
using System.Windows;
using Kernel.Helpers;
using Editors;
using ConfigSuite.AttributeHelper;
using System.ComponentModel;


namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        #region Properties

        #region ParentName

        /// <summary>
        /// Setting this only stores the value and raises no change notification.
        /// </summary>
        public string ParentName
        {
            get
            {
                return parentName;
            }
            set
            {
                parentName = value;
            }
        }

        #endregion


        #endregion



        #region Functions


        /// <summary>
        /// Keys absent from instanceNotifiers, and entries that are not ICommonProperty, return
        /// without changing anything.
        /// </summary>
        private void UpdateCommonPropertyState(string key)
        {
            ICommonProperty property = null;
            if (instanceNotifiers.ContainsKey(key))
            {
                property = instanceNotifiers[key] as ICommonProperty;
            }

            if (property is null)
            {
                return;
            }
            // Only browsable properties count, and values that are not ICommonProperty are
            // skipped, so an object with none of them ends up equal.
            var properties = TypeDescriptor.GetProperties(property.GetType(), new[] { BrowsableAttribute.Yes});
            bool bIsCommonPropertyEqual = true;
            foreach (PropertyDescriptor itemProperty in properties)
            {
                ICommonProperty comProp = itemProperty.GetValue(property) as ICommonProperty;
                if (comProp != null)
                {
                    bIsCommonPropertyEqual &= comProp.IsCommonPropertyEqual;
                }
                // One false flag settles the AND, so the loop stops there.
                if (!bIsCommonPropertyEqual)
                {
                    break;
                }
            }
            property.IsCommonPropertyEqual = bIsCommonPropertyEqual;
        }



        #endregion
    }
}
