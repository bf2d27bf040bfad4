#region using directives

using ConfigSuite.Internationalization;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

#endregion

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        #region General Methods

        public bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            // An empty or null reference passes with no message.
            if (!string.IsNullOrEmpty(tagFullName))
            {
                if (isGroup)
                {
                    var tagGroupNames = TagManager.GetTagsGroup("");
                    bool found = false;
                    foreach (var groupName in tagGroupNames)
                    {
                        // Both names are upper-cased, so "pump" matches "PUMP".
                        if (groupName.ToUpper() == tagFullName.ToUpper())
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        errors.Add(new MessageData(string.Format("There is no tags group with the name '{0}'", tagFullName), fileName));
                    }
                }
                else
                {
                    // Every "@" is stripped and one is put in front, so "Tank@1", "@Tank1" and
                    // "@@Tank1" all resolve as "@Tank1".
                    using (var tagEnum = new TagEnumerator("@" + tagFullName.Replace("@", ""), null))
                    {
                        // Only the first enumerated tag is checked. If the enumerator yields
                        // nothing, or a null, no message is added.
                        if (tagEnum.MoveNext() && tagEnum.Current != null)
                        {
                            KeyValuePair<EnumTagStringErrors, string> errorCode = tagEnum.Current.ErrorCode;
                            if (errorCode.Key != EnumTagStringErrors.OK)
                            {
                                errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", errorCode.Key, errorCode.Value), objectName, propertyName), fileName));
                                // Stops at the first bad tag, after exactly one message.
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <inheritdoc cref="IDisposable" />
        /// <remarks>Don't declare a destructor and a Dispose method in the same class!</remarks>
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SuppressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// </summary>
        /// <param name="disposing">If true, the method has been called directly or indirectly by a user's code.
        /// Managed and unmanaged resources can be disposed.</param>
        /// <remarks>If false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.</remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing.
            if (isDisposed)
                return;


            // From a finalizer (disposing false) the map is left untouched.
            if (disposing)
            {
                // Clean up the managed resources
                if (propertyMap != null)
                {
                    // Clearing first also empties the map for any other holder of the same
                    // instance.
                    propertyMap.Clear();
                    propertyMap = null;
                }
            }

            isDisposed = true;
        }
        #endregion General Methods
    }
}
