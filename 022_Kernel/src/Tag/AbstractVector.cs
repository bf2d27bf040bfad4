/*
 * Abstract base for one-, two- and three-dimensional tag arrays: it stores the element type name
 * and the element list, names elements through SetName, and serves as its own enumerator over that
 * list. A lazily created sample element, built by TagFactory from the element type, gives a named
 * element of that type without touching the list. The IReferencedObject members map elements to
 * indexes and the vector to an editor reference, deserialization rewrites path separators in the
 * type name, and disposal releases the sample and every element.
 */
using ConfigSuite.Internationalization;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Kernel.Tag
{
    [ProtoInclude(1012, typeof(Vector1Dim))]
    [ProtoInclude(1013, typeof(Vector2Dim))]
    [ProtoInclude(1014, typeof(Vector3Dim))]
    [DataContract(Name = "AbstractVector", Namespace = "Kernel.Tag")]
    public abstract class AbstractVector : AbstractTypeString, IReferencedObject, IEnumerator<AbstractTypeString>
    {
        #region member

        /// <summary>
        /// Created on the first getSample call and disposed together with the vector.
        /// </summary>
        protected AbstractTypeString m_oSample;

        [DataMember(Name = "Type", Order = 23)]
        protected string _type;

        [DataMember(Name = "TagVector", Order = 24)]
        protected List<AbstractTypeString> m_oTagVector;

        private bool disposed = false;

        #endregion class private member

        #region Memberfunction(s)

        public abstract int GetLength(int dimension);

        public List<AbstractTypeString> GetTags()
        {
            return m_oTagVector;
        }

        public abstract int Rank { get; }

        public override void SetName(TagManager parent, string name)
        {
            base.SetName(parent, name);
            // Runs after base.SetName, so the rank-specific SetElementsName already sees the new
            // name and parent when naming elements.
            SetElementsName();
        }

        protected abstract void SetElementsName();

        public override string StringType => _type;

        /// <summary>
        /// The first call builds the sample and names it with one index, e.g. "Speed[0]" for any
        /// rank; later calls rename it by rank to "Speed[0, 0]" or "Speed[0, 0, 0]". If TagFactory
        /// yields no AbstractTypeString the call returns null and the field stays null, so the next
        /// call tries again.
        /// </summary>
        public virtual AbstractTypeString getSample()
        {
            if (m_oSample == null)
            {
                m_oSample = TagFactory.CreateTag(StringType) as AbstractTypeString;
                m_oSample?.SetName(_parent, $"{AtomicName}[{0}]");
                return m_oSample;
            }

            if (this is Vector3Dim)
            {
                m_oSample.SetName(_parent, $"{AtomicName}[0, 0, 0]");
            }
            else if (this is Vector2Dim)
            {
                m_oSample.SetName(_parent, $"{AtomicName}[0, 0]");
            }
            else
            {
                m_oSample.SetName(_parent, $"{AtomicName}[0]");
            }

            return m_oSample;
        }

        #endregion Memberfunction(s)

        /// <summary>
        /// A null list and an empty list both give 0.
        /// </summary>
        public int Count => m_oTagVector?.Count > 0 ? m_oTagVector.Count : 0;

        /// <summary>
        /// Only _type is copied; the clone's element list and sample stay unset.
        /// </summary>
        public override object Clone()
        {
            var clone = base.Clone() as AbstractVector;
            clone._type = _type;
            return clone;
        }

        /// <summary>
        /// The vector returns itself as enumerator, so every foreach over it shares one Index and
        /// nested loops over the same vector move the same cursor.
        /// </summary>
        public IEnumerator<AbstractTypeString> GetEnumerator()
        {
            this.Reset();
            return this;
        }

        public AbstractTypeString Current
        {
            get
            {
                AbstractTypeString current = default(AbstractTypeString);
                // Any index outside the list, including -1 after Reset, yields null instead of
                // throwing.
                try
                {
                    current = m_oTagVector[this.Index];
                }
                catch (Exception)
                {
                    current = null;
                }

                return current;
            }
        }

        /// <summary>
        /// Disposes the sample and each element, then empties and drops the list before the base
        /// clears name and parent.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (m_oSample != null)
                {
                    m_oSample.Dispose();
                }

                m_oSample = null;

                foreach (var item in m_oTagVector)
                {
                    item.Dispose();
                }

                m_oTagVector.Clear();
                m_oTagVector = null;
            }

            base.Dispose(disposing);
            disposed = true;
        }


        #region IEnumerable

        /// <summary>
        /// With 3 elements, Index goes from -1 to 0, 1 and 2; the fourth call returns false and
        /// leaves Index at 2.
        /// </summary>
        public bool MoveNext()
        {
            if (this.Index < this.m_oTagVector.Count - 1)
            {
                this.Index++;
                return true;
            }
            else
                return false;

        }

        object System.Collections.IEnumerator.Current => Current;

        public void SetIndex(int index) => this.Index = index;

        public void Reset() => this.Index = -1;

        int Index { get; set; }

        #endregion IEnumerable

        #region IReferencedObject

        /// <summary>
        /// Returns -1 for a null or absent tag; otherwise the position of the first match under the
        /// list's equality.
        /// </summary>
        public int GetIndex(AbstractTypeString tag)
        {
            if (tag != null && m_oTagVector.Contains(tag))
            {
                return this.m_oTagVector.IndexOf(tag);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// A vector without parent gets an empty parent name; the last argument is TagFactory.IsUDT
        /// for the element type.
        /// </summary>
        public Kernel.Messages.EditorReference GetEditorReference()
        {
            if (this.GetParent() != null)
            {
                return new Messages.TagEditorReference(this.GetParent().Name, this.AtomicName, TagFactory.IsUDT(this.StringType));
            }
            else
            {
                return new Messages.TagEditorReference("", this.AtomicName, TagFactory.IsUDT(this.StringType));
            }
        }

        #endregion IReferencedObject

        /// <summary>
        /// StringType returns _type, so this null check guards the replacement that turns forward
        /// slashes in the type name into backslashes, e.g. "Lib/Motor" becomes "Lib\Motor".
        /// </summary>
        protected override void Deserialized(StreamingContext context)
        {
            base.Deserialized(context);
            if (StringType != null)
            {
                if (StringType.Contains("/"))
                {
                    _type = _type.Replace("/", "\\");
                }
            }
        }

        /// <summary>
        /// Passes both lists to each element in list order, so elements that are vectors or tags
        /// add their own retentive properties.
        /// </summary>
        public override void feedRetentiveLists(List<ITagProperty> listValue, List<ITagProperty> listParam)
        {
            for ( int i = 0; i < m_oTagVector.Count; i++)
            {
                m_oTagVector[i].feedRetentiveLists(listValue, listParam);
            }
        }


        /// <summary>
        /// Builds a new parentless string tag on every read, named with the localized invalid-tag
        /// text and given a placeholder value and quality 0.
        /// </summary>
        protected AbstractTypeString DummyMember
        {
            get
            {
                TagFactory tmp_string = new TagFactory();
                AbstractTypeString createdTmp = tmp_string.Create(EnumTagType.String) as AbstractTypeString;
                createdTmp.SetName(null, StringTable.TagManager_InvalidTag);
                ((ITag)createdTmp).Value.Value = "?????";
                ((ITag)createdTmp).Quality.Value = 0;
                return createdTmp;
            }
        }
    }
}
