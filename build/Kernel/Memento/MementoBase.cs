using System.Collections;
using Memento;

namespace Commands
{
	/// <summary>
	/// Each entry holds one earlier value plus the position of its target in the list passed to
	/// Restore; Restore writes that value back and returns an entry holding the value it replaced,
	/// so undo and redo share one type.
	/// Moved here from 002 (Commands/DriverEditor.cs), where it was internal, so that the driver
	/// editor's steps and the report editor's (065)
	/// derive from the one class.
	/// </summary>
	public abstract class MementoBase : IMemento<ArrayList>
	{
		public abstract IMemento<ArrayList> Restore(ArrayList o);

		protected MementoBase() { }

		/// <summary>
		/// Called by the report editor's compound step (065 ReportCompoundMemento) on its last step
		/// before the steps are restored. A step that keeps a list of its own clears it here; none
		/// of the present steps keeps one.
		/// </summary>
		public virtual void ClearList(bool clear) { }

		/// <summary>
		/// Called by the report editor's compound step on each step before it is restored: true
		/// while more steps follow, false for the last. A step that binds a list of its own to its
		/// view does it here; none of the present steps binds one.
		/// </summary>
		public virtual void BindFirstList(bool bind) { }
	}
}
