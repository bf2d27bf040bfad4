/*
 * Holds a one-dimensional tag vector whose length lives in a TagProperty and whose elements sit in
 * the inherited m_oTagVector list. Constructors set the size and call buildVector to create the
 * slots before anything is written through the indexer. Deserialization moves an older integer
 * size into the property. Clone makes its own copies of the size and the elements, and Dispose
 * releases the size property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Kernel.Tag
{
	[DataContract(Namespace = "Kernel.Tag", Name = "Vector1Dim")]
	[ProtoBuf.ProtoInclude(1015, typeof(DynamicVector))]
	public class Vector1Dim : AbstractVector
	{
		/// <summary>
		/// Older serialized size; once Deserialized copies it into Size1 it is set to -1 so the
		/// copy is not repeated.
		/// </summary>
		[DataMember(Order = 25, Name = "Size1")]
		private int m_nSize1;

		[DataMember(Order = 26, Name = "Size1novo")]
		private TagProperty m_oSize1;

		private bool m_bDisposed;

		public virtual TagProperty Size1
		{
			get
			{
				return m_oSize1;
			}
			protected set
			{
				m_oSize1 = value;
			}
		}

		public override int GetLength(int dimension)
		{
			if (dimension != 0)
			{
				throw new IndexOutOfRangeException();
			}
			if (Size1 != null)
			{
				return Size1.ValueInt;
			}
			return 0;
		}

		public override int Rank => 1;

		public virtual AbstractTypeString this[int nIndex1]
		{
			get
			{
				// Out-of-range reads do not throw: index 0 on an empty list returns getSample()
				// and any other index returns DummyMember.
				if (nIndex1 >= 0 && nIndex1 < m_oTagVector.Count)
				{
					return m_oTagVector[nIndex1];
				}
				if (nIndex1 == 0)
				{
					return getSample();
				}
				return DummyMember;
			}
			set
			{
				if (nIndex1 < 0 || nIndex1 >= m_oTagVector.Count)
				{
					throw new IndexOutOfRangeException();
				}
				m_oTagVector[nIndex1] = value;
			}
		}

		protected override void Deserialized(StreamingContext context)
		{
			// Only a positive older size overrides the deserialized property, which must already
			// exist at this point.
			if (m_nSize1 > 0)
			{
				m_oSize1.ValueInt = m_nSize1;
				m_nSize1 = -1;
			}
			base.Deserialized(context);
		}

		public Vector1Dim()
		{
			Size1 = new TagProperty();
			Size1.Init(EnumTagType.Integer, 0);
		}

		public Vector1Dim(string sType, int nSize1)
		{
			_type = sType;
			Size1 = new TagProperty();
			Size1.Init(EnumTagType.Integer, 0);
			Size1.ValueInt = nSize1;
			buildVector();
		}

		public Vector1Dim(DynamicVector oldTag)
		{
			if (oldTag == null)
			{
				throw new ArgumentException();
			}
			if (oldTag.Size1.ValueInt == 0)
			{
				oldTag.Add(oldTag.getSample());
			}
			_type = oldTag.StringType;
			// This copies the source's size property object, so changing one does not change the
			// other.
			Size1 = oldTag.Size1.Clone() as TagProperty;
			// buildVector throws on a non-positive size, so the copy keeps at least one slot.
			if (Size1.ValueInt <= 0)
			{
				Size1.ValueInt = 1;
			}
			buildVector();
			for (int i = 0; i < Size1.ValueInt; i++)
			{
				this[i] = oldTag[i];
			}
			SetName(oldTag.GetParent(), oldTag.AtomicName);
		}

		protected virtual void buildVector()
		{
			if (Size1.ValueInt <= 0)
			{
				throw new ArgumentOutOfRangeException("Size1");
			}
			// Fills the list with nulls so the indexer setter accepts every index below Size1; for
			// example, size 3 gives three null slots.
			m_oTagVector = new List<AbstractTypeString>(Size1.ValueInt);
			for (int i = 0; i < Size1.ValueInt; i++)
			{
				m_oTagVector.Add(null);
			}
		}

		protected override void SetElementsName()
		{
			for (int i = 0; i < Size1.ValueInt; i++)
			{
				AbstractTypeString abstractTypeString = this[i];
				if (abstractTypeString != null)
				{
					// Element names follow the vector's name, for example "v[2]" for the third
					// element of a vector named "v".
					abstractTypeString.SetName(_parent, string.Format("{0}[{1}]", _name, i));
				}
			}
		}

		public override object Clone()
		{
			Vector1Dim vector1Dim = base.Clone() as Vector1Dim;
			vector1Dim._type = StringType;
			vector1Dim.m_oSize1 = m_oSize1.Clone() as TagProperty;
			// Rebuilds the list so the copy gets its own element clones, and null slots stay null.
			vector1Dim.buildVector();
			for (int i = 0; i < vector1Dim.Size1.ValueInt; i++)
			{
				if (this[i] != null)
					vector1Dim[i] = (AbstractTypeString)((ICloneable)this[i]).Clone();
			}
			vector1Dim.SetName(_parent, AtomicName);
			return vector1Dim;
		}

		public override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls do nothing.
			if (!m_bDisposed)
			{
				if (disposing)
				{
					if (m_oSize1 != null)
					{
						m_oSize1.Dispose();
						m_oSize1 = null;
					}
				}
				base.Dispose(disposing);
				m_bDisposed = true;
			}
		}
	}
}
