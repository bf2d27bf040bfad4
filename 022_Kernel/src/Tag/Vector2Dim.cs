namespace Kernel.Tag
{
  /// <summary>
  /// A vector with two dimensions.
  /// </summary>
  [System.Runtime.Serialization.DataContract(Name = "Vector2Dim", Namespace = "Kernel.Tag")]
  public class Vector2Dim : AbstractVector
  {
    /// <summary>
    /// Serialized after the legacy int sizes (Order 26, 27), so both forms can appear in one
    /// stream.
    /// </summary>
    [System.Runtime.Serialization.DataMember(Name = "Size1novo", Order = 28)]
    private TagProperty _size1;

    [System.Runtime.Serialization.DataMember(Name = "Size2novo", Order = 29)]
    private TagProperty _size2;


    [System.Runtime.Serialization.DataMember(Name = "Size1", Order = 26)]
    private int _legacySize1;

    [System.Runtime.Serialization.DataMember(Name = "Size2", Order = 27)]
    private int _legacySize2;


    private bool _disposed;

    public override int GetLength(int dimension)
    {
      switch (dimension)
      {
        case 0: return Size1.ValueInt;
        case 1: return Size2.ValueInt;
        default: throw new System.IndexOutOfRangeException();
      }
    }

    /// <summary>
    /// Vector dimension.
    /// </summary>
    public override int Rank { get { return 2; } }

    /// <summary>
    /// Length of the first dimension.
    /// </summary>
    public TagProperty Size1
    {
      get { return _size1; }
      private set { _size1=value; }
    }

    /// <summary>
    /// Length of the second dimension.
    /// </summary>
    public TagProperty Size2
    {
      get { return _size2; }
      private set { _size2=value; }
    }

    /// <summary>
    /// Item that corresponds to the specified indexes.
    /// </summary>
    /// <param name="nIndex1">1st vector index.</param>
    /// <param name="nIndex2">2nd vector index.</param>
    public AbstractTypeString this[int nIndex1, int nIndex2]
    {
      get
      {
        if ((nIndex1 >= 0) && (nIndex1 < Size1.ValueInt))
        {
          if ((nIndex2 >= 0) && (nIndex2 < Size2.ValueInt))
          {
            // Row-major storage; see GetFlatIndex.
            return m_oTagVector[GetFlatIndex(nIndex1, nIndex2)];
          }
        }

        // Out-of-range reads return DummyMember instead of throwing; only the setter throws.
        return DummyMember;
      }
      set
      {
        if ((nIndex1 >= 0) && (nIndex1 < Size1.ValueInt))
        {
          if (nIndex2 >= 0)
          {
            if (nIndex2 < Size2.ValueInt)
            {
              m_oTagVector[GetFlatIndex(nIndex1, nIndex2)] = value;
              return;
            }
          }
        }

        throw new System.IndexOutOfRangeException();
      }
    }

    /// <summary>
    /// Row-major position: with Size2 = 4, item [2, 3] is at 2 * 4 + 3 = 11. Callers check the
    /// bounds first.
    /// </summary>
    private int GetFlatIndex(int index1, int index2)
    {
      return ((index1 * Size2.ValueInt) + index2);
    }

    /// <summary>
    /// This method is called at end of deserialization.
    /// </summary>
    protected override void Deserialized(System.Runtime.Serialization.StreamingContext context)
    {
      // Older serialized data carries plain int sizes under "Size1"/"Size2"; a positive value
      // overrides the restored property, then is set to -1 so it is applied only once.
      if (_legacySize1 > 0)
      {
        Size1.ValueInt = _legacySize1;
        _legacySize1 = -1;
      }

      if (_legacySize2 > 0)
      {
        Size2.ValueInt = _legacySize2;
        _legacySize2 = -1;
      }

      // Base completion runs after the sizes are restored, so it sees the final dimensions.
      base.Deserialized(context);
    }

    /// <summary>
    /// Initializes the new instance of the Kernel.Tag.Vector2Dim class.
    /// </summary>
    public Vector2Dim() : base()
    {
      Size1 = new TagProperty();
      Size1.Init(EnumTagType.Integer, 0);

      Size2 = new TagProperty();
      Size2.Init(EnumTagType.Integer, 1);
    }

    /// <summary>
    /// Initializes the new instance of the Kernel.Tag.Vector2Dim class
    /// with the specified value.
    /// </summary>
    /// <param name="sType">String type contains in the vector.</param>
    /// <param name="nSize1">First size of the vector.</param>
    /// <param name="nSize2">Second size of the vector.</param>
    public Vector2Dim(System.String sType, System.Int32 nSize1, System.Int32 nSize2)
      : base()
    {
      _type = sType;

      // Instances built through this constructor get new size properties here, since only the
      // parameterless constructor creates them.
      if (Size1 == null)
      {
        Size1 = new TagProperty();
      }
      Size1.Init(EnumTagType.Integer, 0);
      Size1.Value = nSize1;

      if (Size2 == null)
      {
        Size2 = new TagProperty();
      }
      Size2.Init(EnumTagType.Integer, 1);
      Size2.ValueInt = nSize2;

      // Needs both sizes set; a zero or negative size throws ArgumentOutOfRangeException.
      AllocateElements();
    }

    private void AllocateElements()
    {
      // Non-positive sizes would give an empty or negative capacity, so they are rejected before
      // allocating.
      if (Size1.ValueInt <= 0)
      {
        throw new System.ArgumentOutOfRangeException("Size1");
      }
      if (Size2.ValueInt <= 0)
      {
        throw new System.ArgumentOutOfRangeException("Size2");
      }

      int nComponents = Size1.ValueInt * Size2.ValueInt;

      m_oTagVector = new System.Collections.Generic.List<AbstractTypeString>(nComponents);

      // Every slot is filled with null so the indexer setter can assign by position; the list
      // count must equal Size1 * Size2.
      for (int i = 0; i < nComponents; i++)
      {
        m_oTagVector.Add(null);
      }
    }

    protected override void SetElementsName()
    {
      AbstractTypeString oData = null;
      for (int i = 0; i < Size1.ValueInt; i++)
      {
        for (int j = 0; j < Size2.ValueInt; j++)
        {
          // Slots that hold null get no name.
          oData = this[i, j];
          if (oData != null)
          {
            // The name has the form "name[i, j]"; for example, item [1, 2] of vector "V" is named
            // "V[1, 2]".
            oData.SetName(_parent, string.Format("{0}[{1}, {2}]", _name, i, j));
          }
        }
      }
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public override System.Object Clone()
    {
      Vector2Dim copy = base.Clone() as Vector2Dim;
      copy._type = StringType;
      // Size properties are cloned so the copy never shares them with this instance.
      copy._size1 = Size1.Clone() as TagProperty;
      copy._size2 = Size2.Clone() as TagProperty;

      // Allocates a new slot list for the copy before the items are copied in.
      copy.AllocateElements();

      for (int i = 0; i < copy.Size1.ValueInt; i++)
      {
        for (int j = 0; j < copy.Size2.ValueInt; j++)
        {
          // Every item is cast to ICloneable and cloned; slots that hold null stay null.
          if (this[i, j] != null)
          {
            copy[i, j] = (AbstractTypeString)((System.ICloneable)this[i, j]).Clone();
          }
        }
      }

      // Items are named again under the copy's parent and name.
      copy.SetName(_parent, AtomicName);

      return copy;
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting
    /// managed or unmanaged resources.
    /// </summary>
    public override void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          // The sizes are set to null after release, so GetLength and the indexer cannot be used
          // after disposal.
          if (_size1 != null)
          {
            _size1.Dispose();
            _size1 = null;
          }
          if (_size2 != null)
          {
            _size2.Dispose();
            _size2 = null;
          }
        }
        base.Dispose(disposing);

        _disposed = true;
      }
    }
  }
}
