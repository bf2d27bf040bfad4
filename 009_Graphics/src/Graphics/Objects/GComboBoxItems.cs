using System;

namespace Graphics.Objects
{
    public class GComboBoxRuntimeItem              // Для хранения тегов ComboBox  в runtime
        : IEquatable<GComboBoxRuntimeItem>
        , IDisposable
    {
        /// <summary>
        /// Set by Dispose so that a second call does nothing.
        /// </summary>
        bool _disposed = false;

        public string TagName;
        public int Index;

        /// <summary>
        /// Returns the hash calculated on TagName and Index.
        /// </summary>
        public override int GetHashCode() { return StringComparer.CurrentCultureIgnoreCase.GetHashCode(TagName) + Index; }

        public bool Equals(GComboBoxRuntimeItem other)
        {
            // other must not be null and TagName must be set. The name match ignores case under
            // the current culture, while Index must match exactly.
            if (!TagName.Equals(other.TagName, StringComparison.CurrentCultureIgnoreCase))
                return false;

            return Index.Equals(other.Index);
        }

        #region IDisposable

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implement IDisposable here
        /// </summary>
        /// <param name="disposing">
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the destructor and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </param>
        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    TagName = null;

                }

                // Note disposing has been done.
                _disposed = true;
            }
        }

        #endregion
    }

    public class GComboBoxTagItem : IEquatable<GComboBoxTagItem>, IDisposable
    {
        /// <summary>
        /// Set by Dispose so that a second call does nothing.
        /// </summary>
        bool _disposed = false;

        public string TagName;
        public string MemberName;
        public string Property;

        public int Index;
        public int TagIndex;
        
        /// <summary>
        /// Returns the hash calculated on TagName, MemberName, Index, TagIndex and Property.
        /// </summary>
        public override int GetHashCode()
        {
            // The sum runs in the default unchecked context, so large string hashes wrap around
            // instead of throwing. A null string, as left by Dispose, makes this throw
            // ArgumentNullException.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(TagName) +
                   StringComparer.CurrentCultureIgnoreCase.GetHashCode(MemberName) +
                   StringComparer.CurrentCultureIgnoreCase.GetHashCode(Property) +
                   Index +
                   TagIndex;
        }

        public bool Equals(GComboBoxTagItem other)
        {
            // Fields are checked in this order and the first mismatch returns false. Name
            // comparisons ignore case under the current culture, so the result can vary with the
            // thread's culture. other must not be null, and neither may this item's strings.
            if (!TagName.Equals(other.TagName, StringComparison.CurrentCultureIgnoreCase))
                return false;

            if (!MemberName.Equals(other.MemberName, StringComparison.CurrentCultureIgnoreCase))
                return false;

            if (!Property.Equals(other.Property, StringComparison.CurrentCultureIgnoreCase))
                return false;

            if (!Index.Equals(other.Index))
                return false;

            return TagIndex.Equals(other.TagIndex);
        }

        #region IDisposable

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implement IDisposable here
        /// </summary>
        /// <param name="disposing">
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the destructor and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </param>
        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    TagName = null;
                    MemberName = null;
                    Property = null;

                }

                // Note disposing has been done.
                _disposed = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds a tag with its member and property list, and is matched against a GComboBoxTagItem
    /// through CompareTo.
    /// </summary>
    public class GComboBoxTag : IComparable<GComboBoxTagItem>, IDisposable
    {
        /// <summary>
        /// Set by Dispose so that a second call does nothing.
        /// </summary>
        bool _disposed = false;

        public string TagName;
        public string MemberName;
        public string[] Properties;
        public int Index;

        #region IComparable
      
        /// <summary>
        /// Returns only 0 or 1, never a negative value, so this is a match test rather than an
        /// ordering. 0 means Index, MemberName and TagName all match, with names compared ignoring
        /// case under the current culture. Properties is not consulted. other and this tag's names
        /// must not be null.
        /// </summary>
        public int CompareTo(GComboBoxTagItem other)
        {
            if (other.Index != Index) 
                return 1;

            if (!MemberName.Equals(other.MemberName, StringComparison.CurrentCultureIgnoreCase))
                return 1;

            if (TagName.Equals(other.TagName, StringComparison.CurrentCultureIgnoreCase))
                return 0;

            return 1;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implement IDisposable here
        /// </summary>
        /// <param name="disposing">
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the destructor and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </param>
        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    TagName = null;
                    MemberName = null;
                    // Only the reference is dropped; the array's contents are left as they are.
                    Properties = null;
                }

                // Note disposing has been done.
                _disposed = true;
            }
        }

        #endregion
    }

}
