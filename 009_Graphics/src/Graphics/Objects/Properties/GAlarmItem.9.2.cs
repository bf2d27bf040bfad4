using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        #region Private fields

#if false // repeat of GAlarmItem.10.cs
        private Dictionary<string, string> memberLookup;

        private bool disposed = false;
#endif

        /// <summary>
        /// Shared current item that GetInstance returns; it may be null, so callers check with
        /// IsInstanceNull first.
        /// </summary>
        internal static GAlarmItem? Instance;

        #endregion

        #region Protected methods

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the lookup is cleared and released at most once.
            if (disposed)
            {
                return;
            }

            // Managed state is touched only on an explicit dispose; a finalizer-path call with
            // false only marks the object disposed.
            if (disposing)
            {
                // Освобождение управляемых ресурсов
                if (memberLookup != null)
                {
                    memberLookup.Clear();
                    // Nulling the field after clearing releases the dictionary, and the null check
                    // above makes a second pass through this branch do nothing.
                    memberLookup = null;
                }
            }

            disposed = true;
        }

        #endregion

        #region Internal methods

        internal static bool IsInstanceNull()
        {
            return Instance == null;
        }

        internal static GAlarmItem? GetInstance()
        {
            return Instance;
        }

        #endregion

        private sealed class PropertyNameFilter
        {
            public string TagName2;

            private static PropertyNameFilter cachedMatcher;

            public PropertyNameFilter()
            {
            }

            internal bool MatchesTagName(GAlarmTagProperty alarmTagProperty)
            {
                // Uses ordinal, case-sensitive string equality, so a name differing only in case
                // does not match.
                return alarmTagProperty.Name == TagName2;
            }

            internal static bool IsCacheEmpty()
            {
                return cachedMatcher == null;
            }

            internal static PropertyNameFilter GetCached()
            {
                return cachedMatcher;
            }
        }
    }
}
