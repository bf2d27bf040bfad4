using System;
using System.Linq;
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;

namespace DatabaseEditor
{
	/// <summary>
	/// This container is useful because different queries may interact
	/// by assigning their output to an Item.  The queries remain independent
	/// because only the Tag object is passed--not the Container itself.
	/// </summary>
	public class DBItem : IDisposable
	{
		/// <summary>
		/// The name of this item -- just be sure Queries have unique keys.
		/// </summary>
		public string Key = "";

		/// <summary>
		/// The result of evaluating Query<Tag>() -- this is 'cached' as an
		/// object so that it need not be recomputed each time it is referenced
		/// from another Query.
		/// </summary>
		public ITag Tag;

		/// <summary>
		/// Indicates whether or not this item has changed
		/// </summary>
		public bool HasChanged;

		/// <summary>
		/// This references the DBQuery of a DBDocument.Queries collection.  The Resolve() method can be
		/// used to re-evaluate this query by accessing Query.Parent.Tag[Query.Key].
		/// </summary>
		public DBQuery Query;

		/// <summary>
		/// Stores the given references as they are; no argument is checked, so a null key, tag or
		/// query is kept until something reads it.
		/// </summary>
		public DBItem(string key, ITag tag, DBQuery query)
		{
			this.Key = key;
			this.Tag = tag;
			this.Query = query;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool isDisposed = false;
		/// <summary>
		/// Safe to call more than once: only the first call clears the fields. After disposal Key,
		/// Tag and Query are null, so callers must not use the item afterwards.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				// With no finalizer declared, disposing is only ever true here, through Dispose().
				if (disposing)
				{
					Key = null;
					Tag = null;
					Query = null;
				}

				// Note what has been disposed
				isDisposed = true;
			}
		}
	}
}
