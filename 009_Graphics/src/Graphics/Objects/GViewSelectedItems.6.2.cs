/*
 * Marks a subscribed composite property as equal or not across the selection by combining its
 * child properties' equality flags, and holds a parent name.
 */
using System;
using System.ComponentModel;
using Editors;
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems: IPropertyContainer
    {
        /// <summary>
        /// Properties missing from Subscriptions, or not stored as ICommonProperty, are left
        /// unchanged.
        /// </summary>
        void UpdateCommonPropertyState(string property)
        {
            if ((Subscriptions.ContainsKey(property)))
            {
                var propertyCommonData = Subscriptions[property] as ICommonProperty;
                if (propertyCommonData != null)
                {
                    // Starts true, so an entry with no child ICommonProperty counts as equal;
                    // children with flags true and false give false.
                    bool isEqual = true;
                    foreach (PropertyDescriptor fi in System.ComponentModel.TypeDescriptor.GetProperties(propertyCommonData.GetType(), new Attribute[] { System.ComponentModel.BrowsableAttribute.Yes }))
                    {
                        var childPropertyContainer = fi.GetValue(propertyCommonData) as ICommonProperty;
                        // Browsable values that are null or not ICommonProperty don't affect the
                        // result.
                        if (childPropertyContainer != null)
                        {
                            isEqual &= childPropertyContainer.IsCommonPropertyEqual;
                        }
                    }
                    propertyCommonData.IsCommonPropertyEqual = isEqual;
                }
            }
        }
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
    }
}
