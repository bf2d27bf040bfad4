namespace Kernel.Tag
{
	/// <summary>
	/// Tipo vettore a 3 dimensioni.
	/// Gli oggetti di base di questo vettore possono essere di qualsiasi tipo presente nelle Kernl.Tag (tranne Vector1Dim, Vector2Dim o Vector3Dim)
	/// </summary>
	[System.Runtime.Serialization.DataContract(Name="Vector3Dim", Namespace = "Kernel.Tag")]
	public class Vector3Dim: AbstractVector
	{
		#region Lettori
		#region Gettori Tag
		/// <summary>
		/// Ritorna la lunghezza della dimensione specificata (base 0)
		/// </summary>
		/// <param name="dimension">Dimensione da interrogare</param> 
		public override int GetLength(int dimension)
		{
			switch(dimension)
			{
				// Prima dimensione --> Dimensione principale 
				case 0: return Size1.ValueInt;
				// Seconda dimensione --> Secondaria
				case 1: return Size2.ValueInt;
				// Terza dimensione --> Ternaria
				case 2: return Size3.ValueInt;
				// Errore
				default: throw new System.IndexOutOfRangeException();
			}
		}
		/// <summary>
		/// Rank di questo vettore multidimensionale.
		/// </summary>
		public override int Rank { get { return 3; } }
		/// <summary>
		/// Prima dimensione
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="Size1", Order=28)]
		int	size1;
		public TagProperty Size1 { get { return size1Novo; } private set { size1Novo = value; } }
		[System.Runtime.Serialization.DataMember(Name="Size1novo", Order=31)]
		TagProperty size1Novo;
		/// <summary>
		/// Seconda dimensione
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="Size2", Order=29)]
		int	size2;
		public TagProperty Size2 { get { return size2Novo; } private set { size2Novo = value; } }
		[System.Runtime.Serialization.DataMember(Name="Size2novo", Order=32)]
		TagProperty size2Novo ;
		/// <summary>
		/// Terza dimensione
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="Size3", Order=30)]
		int	size3;
		public TagProperty Size3 { get { return size3Novo; } private set { size3Novo = value; } }
		[System.Runtime.Serialization.DataMember(Name="Size3novo", Order=33)]
		TagProperty size3Novo;

		#endregion
		#region Gettori e settori
		/// <summary>
		/// Ritorna il tag alla posizione indicata.
		/// </summary>
		/// <param name="nIndex1">Input dimensione principale</param>
		/// <param name="nIndex2">Input dimensione secondaria</param>
		/// <param name="nIndex3">Input dimensione ternaria</param>
		public AbstractTypeString this[int nIndex1, int nIndex2, int nIndex3] 
		{ 
			get
			{
				if(nIndex1>=0 && nIndex1 < Size1.ValueInt && nIndex2>=0 && nIndex2 < Size2.ValueInt && nIndex3 >= 0 && nIndex3 < Size3.ValueInt)
				{
					int n = AccediMatriceTridimensionale(nIndex1, nIndex2, nIndex3);
					return m_oTagVector[n];
				}
				// Out-of-range reads do not throw; they return DummyMember, while the setter below
				// throws for the same indexes.
				return DummyMember;
			}
			set
			{
				if(!(nIndex1>=0 && nIndex1 < Size1.ValueInt && nIndex2>=0 && nIndex2 < Size2.ValueInt && nIndex3 >= 0 && nIndex3 < Size3.ValueInt))
					throw new System.IndexOutOfRangeException();
				// ok ora!
				int n = AccediMatriceTridimensionale(nIndex1, nIndex2, nIndex3);
				m_oTagVector[n] = value;
			}
		}
		/// <summary>
		/// Callers must check the bounds first; this method does no range check of its own.
		/// </summary>
		private int AccediMatriceTridimensionale(int c, int d, int e)
		{
			// Row-major layout: the third index varies fastest. With sizes 2x3x4, element [1,2,3]
			// maps to 1*3*4 + 2*4 + 3 = 23, the last slot of 24.
			return c * Size2.ValueInt * Size3.ValueInt + d * Size3.ValueInt + e;
		}
		#endregion
		#endregion
		#region Deserializzazione
		protected override void Deserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// ---------------------------------------------------------------------
			// CONVERSIONE GESTIONE LEGACY 
			// ---------------------------------------------------------------------
			if(size1>0)
			{
				// Older data stored sizes as plain ints; a positive value is copied into the
				// TagProperty and then set to -1 so a later pass does not copy it again.
				size1Novo.ValueInt = size1;
				size1 = -1;
			}
			if(size2>0)
			{
				size2Novo.ValueInt = size2;
				size2 = -1;
			}
			if(size3>0)
			{
				size3Novo.ValueInt = size3;
				size3 = -1;
			}
			// ---------------------------------------------------------------------
			base.Deserialized(context);
		}

		#endregion
		#region Inizializzatori
		public Vector3Dim()
		{
			// -------------------------
			// Sezione inizializzatori.
			// -------------------------
			Size1 = new TagProperty();
			Size1.Init(EnumTagType.Integer, 0);
			Size2 = new TagProperty();
			Size2.Init(EnumTagType.Integer, 1);
			Size3 = new TagProperty();
			Size3.Init(EnumTagType.Integer, 2);
		}
		public Vector3Dim(string sType, int nSize1, int nSize2, int nSize3)
		{
			// -------------------------
			// Sezione inizializzatori.
			// -------------------------
			if(size1Novo == null)
			{
				size1Novo = new TagProperty();
			}
			size1Novo.Init(EnumTagType.Integer, 0);
			size1Novo.ValueInt = nSize1;
			if(Size2 == null)
			{
				Size2 = new TagProperty();
			}
			Size2.Init(EnumTagType.Integer, 1);
			Size2.ValueInt = nSize2;
			if(Size3 == null)
			{
				Size3 = new TagProperty();
			}
			Size3.Init(EnumTagType.Integer, 2);
			Size3.ValueInt = nSize3;

			_type = sType;
			// The sizes must be set before this call, since it throws ArgumentOutOfRangeException
			// for any size of zero or less.
			ReSizeVector3Dim();
		}
		#endregion

		#region Resize su cambio dimensioni
		void ReSizeVector3Dim()
		{
			// Verifica automatica
			if(Size1.ValueInt <= 0)
				throw new System.ArgumentOutOfRangeException("Size1");
			if(Size2.ValueInt <= 0)
				throw new System.ArgumentOutOfRangeException("Size2");
			if(Size3.ValueInt <= 0)
				throw new System.ArgumentOutOfRangeException("Size3");
			// Dimensiona
			int nFullSize = Size1.ValueInt * Size2.ValueInt * Size3.ValueInt;
			// NO Stretch declaration
			m_oTagVector = new System.Collections.Generic.List<AbstractTypeString>(nFullSize);
			// The list is filled with nulls so that indexing by position works right away;
			// elements stay null until they are assigned.
			for(int i=0; i < nFullSize; i++)
				m_oTagVector.Add(null);
		}
		#endregion
	
		protected override void SetElementsName()
		{
			AbstractTypeString oItem = null;
			int n = 0, l = 0, m = 0;
			for(n=0; n < Size1.ValueInt; n++)
				for(l = 0; l < Size2.ValueInt; l++)
					for(m=0; m < Size3.ValueInt; m++)
					{
						oItem = this[n, l, m];
						// Null slots are skipped; an element is named like "name[1, 2, 3]" after
						// its position.
						if(oItem!=null)
							oItem.SetName(_parent, string.Format("{0}[{1}, {2}, {3}]", _name, n, l, m));
					}
		}

		#region Overrides
		/// <summary>
		/// Clona il clone ...
		/// </summary>
		public override object Clone()
		{
			// Intanto chiama il clone di base, copiando campi discreti.
			Vector3Dim oClone = base.Clone() as Vector3Dim;
			oClone._type = StringType;
			oClone.Size1 = Size1.Clone() as TagProperty;
			oClone.Size2 = Size2.Clone() as TagProperty;
			// The sizes are cloned before ReSizeVector3Dim, because the new list is sized from the
			// clone's own Size1, Size2 and Size3.
			oClone.Size3 = Size3.Clone() as TagProperty;
			// creo la struttura (è vuota).
			oClone.ReSizeVector3Dim();
			// Poi lo riempio.
			for(int n=0; n < oClone.Size1.ValueInt; n++)
				for(int l=0; l < oClone.Size2.ValueInt; l++)
					for(int m=0; m < oClone.Size3.ValueInt; m++)
						if(this[n, l, m] != null)
							oClone[n, l, m] = (AbstractTypeString)((System.ICloneable)this[n, l, m]).Clone();
			// ORA POSSO AGGIORNARE IL PARENT.
			oClone.SetName(_parent, AtomicName);
			return oClone;
		}
		#endregion
		#region Dispose
		bool	disposed = false;
		public override void Dispose(bool disposing)
		{
			if(!disposed)
			{
				if(disposing)
				{
					if(size1Novo != null)
						size1Novo.Dispose();
					size1Novo = null;
					if(size2Novo != null)
						size2Novo.Dispose();
					size2Novo = null;
					if(size3Novo != null)
						size3Novo.Dispose();
					size3Novo = null;
				}
				// Siccome il Dispose si fa sotto dentro ad AbstractTag, devo richiamarlo per ultimo.
				base.Dispose(disposing);
				// Fondamentale !
				disposed = true;
			}
		}
		#endregion
	}
}
