/*
 * Pairs a position index with an EventsWrapper. Equality compares only the wrappers with ==, so
 * the index does not matter.
 */
using System;
using EventsEditor.Controls;

namespace EventsEditor
{
	public class IndexEventsWrapper
	{
		#region Index
		/// <summary>
		/// Stays -1 when the instance is built from a wrapper alone.
		/// </summary>
		private int m_nIndex = -1;

		public int Index
		{
			get { return m_nIndex; }
			set { m_nIndex = value; }
		}
		#endregion Index
		
		#region Wrapper
		private EventsWrapper m_oWrapper = null;

		public EventsWrapper Wrapper
		{
			get { return m_oWrapper; }
			set { m_oWrapper = value; }
		}
		#endregion Wrapper

		#region Constructors
		public IndexEventsWrapper(int nIndex)
		{
			Index = nIndex;
			Wrapper = null;
		}

		public IndexEventsWrapper(EventsWrapper oWrapper)
		{
			Index = -1;
			Wrapper = oWrapper;
		}

		public IndexEventsWrapper(int nIndex, EventsWrapper oWrapper)
		{
			Index = nIndex;
			Wrapper = oWrapper;
		}
		#endregion Constructors

		#region Object members

		/// <summary>
		/// Two instances with indexes 1 and 5 and the same wrapper are equal. Two instances whose
		/// wrappers are both null are also equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			IndexEventsWrapper oIndexEventsWrapper = obj as IndexEventsWrapper;

			if (oIndexEventsWrapper != null)
			{
				return (oIndexEventsWrapper.Wrapper == Wrapper);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion Object members
	}
}
