/*
 * Defines the value types a list box uses to identify tag entries. There are three: an item keyed
 * by tag, member, property and two indexes; a runtime item keyed by tag name and index; and a tag
 * entry that also holds a property array. Name comparisons ignore case under the current culture.
 * Each Dispose clears the string references, so comparisons must happen before disposal.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Graphics.Objects;

internal partial class GListBox : AbstractGObjectWithActionRotatable, System.ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
{
    public partial class GListBoxTagItem : System.IEquatable<GListBoxTagItem>, System.IDisposable
    {
        public System.Boolean Equals(GListBoxTagItem other)
        {
            // Two items are equal only if all three names match ignoring case and both Index and
            // TagIndex match exactly. For example, "Motor1"/"speed" and "MOTOR1"/"Speed" with the
            // same indexes are equal.
            return (TagName.Equals(other.TagName, System.StringComparison.CurrentCultureIgnoreCase) && MemberName.Equals(other.MemberName, System.StringComparison.CurrentCultureIgnoreCase) && Property.Equals(other.Property, System.StringComparison.CurrentCultureIgnoreCase) && this.Index.Equals(other.Index) && this.TagIndex.Equals(other.TagIndex));
        }

        public virtual void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// References are released only when called from Dispose(). The names become null, so the
        /// item must not be compared afterwards.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.TagName = null;
                    this.MemberName = null;
                    this.Property = null;
                }
            }
        }
    }

    public class GListBoxRuntimeItem : System.IEquatable<GListBoxRuntimeItem>, System.IDisposable
    {
        public override System.Int32 GetHashCode()
        {
            // Combines a case-insensitive hash of TagName with Index, so entries that Equals
            // treats as equal also hash alike. For example, "tagA" and "TAGA" at index 2 give the
            // same hash.
            return (System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(TagName) + this.Index);
        }

        public System.Boolean Equals(GListBoxRuntimeItem other)
        {
            return (TagName.Equals(other.TagName, System.StringComparison.CurrentCultureIgnoreCase) && this.Index.Equals(other.Index));
        }

        public System.String TagName;
        public System.Int32 Index;

        private System.Boolean disposed;

        public virtual void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.TagName = null;
                }
            }
        }
    }

    public class GListBoxTag : System.IComparable<GListBoxTagItem>, System.IDisposable
    {
        /// <summary>
        /// Compares against a GListBoxTagItem, not another GListBoxTag. It returns 0 when TagName
        /// and MemberName match ignoring case and Index is equal, and 1 otherwise, so it tests for
        /// a match rather than giving an order. Properties and the item's TagIndex play no part.
        /// </summary>
        public System.Int32 CompareTo(GListBoxTagItem other)
        {
            if (TagName.Equals(other.TagName, System.StringComparison.CurrentCultureIgnoreCase))
            {
                if (MemberName.Equals(other.MemberName, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    if (other.Index == this.Index)
                    {
                        return 0;
                    }
                }
            }
            return 1;
        }

        public System.String TagName;
        public System.String MemberName;
        public System.String[] Properties;
        public System.Int32 Index;

        private System.Boolean disposed;

        public virtual void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Clears the names and the property array so the entry keeps no references
                    // after disposal.
                    this.TagName = null;
                    this.MemberName = null;
                    this.Properties = null;
                }
            }
        }
    }
}
