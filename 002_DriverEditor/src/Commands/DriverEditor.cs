/*
 * Saves single property values of editor objects in an ArrayList and writes them back later, using
 * the memento pattern. Each memento records an index into that list and one or more saved values.
 * Restore casts the element at that index to BoolControl or DriverDocument and reads the element's
 * current values into a new memento of the same type. It then writes the saved values back and
 * returns the new memento, so applying the returned memento reverses the restore. An index outside
 * the list or an element of another type makes Restore throw.
 */
using Memento;

using System.Collections;

using Editors.Controls;

using Commands;
using DriverEditor;

#region Memento Operations to restore

namespace ExpressionMementos
{
	/// <summary>
	/// Holds one BCExpression value for the BoolControl found at m_index in the list.
	/// </summary>
	class ExpressionMemento : MementoBase
	{
		/// <summary>
		/// Kept as object and cast to string in Restore, so a non-string passed to the constructor
		/// throws InvalidCastException only when Restore runs.
		/// </summary>
		private object m_expression;
		private int m_index;

		public ExpressionMemento(int index, object expression)
		{ m_index = index; m_expression = expression; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			BoolControl c = (BoolControl)o[m_index];
			// The current value is captured before it is overwritten; reversing these steps would
			// make the returned memento hold the value just written. Example: the control holds
			// "A" and the memento holds "B"; after Restore the control holds "B" and the returned
			// memento holds "A".
			ExpressionMemento r = new ExpressionMemento(m_index, c.BCExpression);
			c.BCExpression = (string)m_expression;
			return r;
		}
	}
}

#region DriverDocument

namespace StatusMementos
{
	/// <summary>
	/// Same swap pattern as ExpressionMemento, applied to the Status of a DriverDocument.
	/// </summary>
	class StatusMemento : MementoBase
	{
		private object m_string;
		private int m_index;

		public StatusMemento(int _i, string _s)
		{ m_index = _i; m_string = _s; }
		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			// Throws InvalidCastException if the element at m_index is not a DriverDocument.
			DriverDocument s = (DriverDocument)o[m_index];
			StatusMemento e = new StatusMemento(m_index, s.Status);
			s.Status = (string)m_string;
			return e;
		}
	}
}

namespace IpMementos
{
	/// <summary>
	/// Swaps the IP string of the DriverDocument at m_index.
	/// </summary>
	class IpMemento : MementoBase
	{
		private object m_string;
		private int m_index;

		public IpMemento(int _i, string _s)
		{ m_index = _i; m_string = _s; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument s = (DriverDocument)o[m_index];
			IpMemento e = new IpMemento(m_index, s.IP);
			s.IP = (string)m_string;
			return e;
		}
	}
}

namespace PortMementos
{
	/// <summary>
	/// Swaps the integer Port of the DriverDocument at m_index; no cast of the stored value is
	/// needed.
	/// </summary>
	class PortMemento : MementoBase
	{
		private int m_port;
		private int m_index;

		public PortMemento(int index, int port)
		{ m_index = index; m_port = port; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument op = (DriverDocument)o[m_index];
			PortMemento r = new PortMemento(m_index, op.Port);
			op.Port = m_port;
			return r;
		}
	}
}

namespace TimeoutMementos
{
	/// <summary>
	/// Swaps the integer Timeout of the DriverDocument at m_index.
	/// </summary>
	class TimeoutMemento : MementoBase
	{
		private int m_time;
		private int m_index;

		public TimeoutMemento(int index, int time)
		{ m_index = index; m_time = time; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument op = (DriverDocument)o[m_index];
			TimeoutMemento r = new TimeoutMemento(m_index, op.Timeout);
			op.Timeout = m_time;
			return r;
		}
	}
}

namespace SubscribeItemsMementos
{
	/// <summary>
	/// Swaps the SubscribeItems string of the DriverDocument at m_index.
	/// </summary>
	class SubscribeItemsMemento : MementoBase
	{
		private object m_string;
		private int m_index;

		public SubscribeItemsMemento(int _i, string _s)
		{ m_index = _i; m_string = _s; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument p = (DriverDocument)o[m_index];
			SubscribeItemsMemento r = new SubscribeItemsMemento(m_index, p.SubscribeItems);
			p.SubscribeItems = (string)m_string;
			return r;
		}
	}
}

namespace ReadOnlyOnScreenMementos
{
	/// <summary>
	/// Swaps the ReadOnlyOnScreen flag of the DriverDocument at m_index.
	/// </summary>
	class ReadOnlyOnScreenMemento : MementoBase
	{
		private bool m_readOnlyOnScreen;
		private int m_index;

		public ReadOnlyOnScreenMemento(int index, bool readOnlyOnScreen)
		{ m_index = index; m_readOnlyOnScreen = readOnlyOnScreen; }

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument p = (DriverDocument)o[m_index];
			ReadOnlyOnScreenMemento r = new ReadOnlyOnScreenMemento(m_index, p.ReadOnlyOnScreen);
			p.ReadOnlyOnScreen = m_readOnlyOnScreen;
			return r;
		}
	}
}

namespace ReadSettingsMementos
{
	/// <summary>
	/// Groups seven read-related settings so that one Restore reverts them together rather than one
	/// memento per property.
	/// </summary>
	class ReadSettingsMemento : MementoBase
	{
		private int m_index;
		private bool m_isTriggerRead;
		private object m_triggerRead;
		private bool m_isRefreshTimeRead;
		private int m_refreshTimeRead;
		private bool m_isFirstReadDelayed;
		private int m_firstReadDelay;
		private object m_statusRead;

		public ReadSettingsMemento(
			int index, bool isTriggerRead, string triggerRead, bool isRefreshTimeRead, int refreshTimeRead, bool isFirstReadDelayed, int firstReadDelay, string statusRead)
		{
			m_index = index;
			m_isTriggerRead = isTriggerRead;
			m_triggerRead = triggerRead;
			m_isRefreshTimeRead = isRefreshTimeRead;
			m_refreshTimeRead = refreshTimeRead;
			m_isFirstReadDelayed = isFirstReadDelayed;
			m_firstReadDelay = firstReadDelay;
			m_statusRead = statusRead;
		}

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument p = (DriverDocument)o[m_index];
			// All seven current values are read before any is written, so the returned memento
			// mirrors the document's state before this restore.
			ReadSettingsMemento r = new ReadSettingsMemento(m_index, 
				p.IsTriggerRead, p.TriggerRead, p.IsRefreshTimeRead, p.RefreshTime, p.IsFirstReadDelayed, p.FirstReadDelay, p.StatusRead);
			p.IsTriggerRead = m_isTriggerRead;
			p.TriggerRead = (string)m_triggerRead;
			p.IsRefreshTimeRead = m_isRefreshTimeRead;
			p.RefreshTime = m_refreshTimeRead;
			p.IsFirstReadDelayed = m_isFirstReadDelayed;
			p.FirstReadDelay = m_firstReadDelay;
			p.StatusRead = (string)m_statusRead;
			return r;
		}
	}
}

namespace WriteSettingsMementos
{
	/// <summary>
	/// Groups the four write-related settings of a DriverDocument so that they are swapped as one
	/// unit.
	/// </summary>
	class WriteSettingsMemento : MementoBase
	{
		private bool m_isTriggerWrite;
		private object m_triggerWrite;
		private bool m_isTagChanged;
		private object m_statusWrite;
		private int m_index;

		public WriteSettingsMemento(
			int index, bool isTriggerWrite, string triggerWrite, bool isTagChanged,string statusWrite)
		{
			m_index = index;
			m_isTriggerWrite = isTriggerWrite;
			m_triggerWrite = triggerWrite;
			m_isTagChanged = isTagChanged;
			m_statusWrite = statusWrite;
		}

		public override IMemento<ArrayList> Restore(ArrayList o)
		{
			DriverDocument p = (DriverDocument)o[m_index];
			// The four current values are captured before the saved values are written back,
			// keeping the returned memento a true inverse.
			WriteSettingsMemento r = new WriteSettingsMemento(m_index,
				p.IsTriggerWrite, p.TriggerWrite, p.IsTagChanged, p.StatusWrite);
			p.IsTriggerWrite = m_isTriggerWrite;
			p.TriggerWrite = (string)m_triggerWrite;
			p.IsTagChanged = m_isTagChanged;
			p.StatusWrite = (string)m_statusWrite;
			return r;
		}
	}
}
#endregion

#endregion
