/*
 * Nested GListBox classes hold tag binding data. GListBoxTagItem and GListBoxTag carry tag name,
 * member name and property references, while GListBoxRuntimeItem pairs a tag name with an index.
 * Where compared, names are cast to string and matched ignoring case under the current culture.
 * Dispose in each class clears these references through the Dispose(bool) pattern.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Tag classes

        public partial class GListBoxTagItem : IEquatable<GListBoxTagItem>, IDisposable
        {
            /// <summary>
            /// Runs the managed cleanup path, then suppresses finalization for this instance.
            /// </summary>
            public virtual void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected void Dispose(bool disposing)
            {
                if (disposed) return;

                // References are cleared only when called with true, as the public Dispose does.
                if (disposing)
                {
                    TagName = null;
                    MemberName = null;
                    Property = null;
                }
            }
        }

        public class GListBoxRuntimeItem : IEquatable<GListBoxRuntimeItem>, IDisposable
        {
            private bool disposed = default;

            public object TagName = default;

            public int Index = default;

            /// <summary>
            /// Sums a case-insensitive hash of the name with Index, so "Pump"/2 and "PUMP"/2 hash
            /// alike, matching Equals.
            /// </summary>
            public override int GetHashCode() => StringComparer.CurrentCultureIgnoreCase.GetHashCode((string)TagName) + Index;

            public bool Equals(GListBoxRuntimeItem other)
            {
                // Equal only when the names match ignoring case and the indexes are equal:
                // "Pump"/2 equals "PUMP"/2 but not "Pump"/3.
                if (((string)TagName).Equals((string)other.TagName, StringComparison.CurrentCultureIgnoreCase))
                    return Index.Equals(other.Index);
                return false;
            }

            public virtual void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected void Dispose(bool disposing)
            {
                if (disposed) return;

                if (disposing)
                {
                    TagName = null;
                }
            }
        }

        public class GListBoxTag : IComparable<GListBoxTagItem>, IDisposable
        {
            private bool disposed = default;

            public object TagName = default;

            public object MemberName = default;

            public object Properties = default;

            public int Index = default;

            /// <summary>
            /// Returns 0 only when both names match ignoring case and Index is equal, and 1 in
            /// every other case, so the result reports a match and gives no ordering.
            /// </summary>
            public int CompareTo(GListBoxTagItem other)
            {
                if (((string)TagName).Equals((string)other.TagName, StringComparison.CurrentCultureIgnoreCase))
                    if (((string)MemberName).Equals((string)other.MemberName, StringComparison.CurrentCultureIgnoreCase))
                        if (other.Index == Index)
                            return 0;
                return 1;
            }

            public virtual void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected void Dispose(bool disposing)
            {
                if (disposed) return;

                if (disposing)
                {
                    // Only the reference fields are cleared; Index keeps its value.
                    TagName = null;
                    MemberName = null;
                    Properties = null;
                }
            }
        }

        #endregion
    }
}
