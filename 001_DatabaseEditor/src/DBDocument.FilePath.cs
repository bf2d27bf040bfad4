/*
 * Keeps the database file path, accepting a new path only if the connection string can be rebuilt
 * from it, with SetChanging and SetChanged around the change.
 */
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Memento;
using Microsoft.Data.ConnectionUI;
using Npgsql;
using System;
using System.Data.Common;
using System.IO.Compression;
using System.IO.Packaging;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace DatabaseEditor
{
	[KnownType(typeof(DBQuery))]
	[KnownType(typeof(LogicalExpr))]
	public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
	{
		#region Serializable members

		public string DBFilePath
		{
			get { return dbFilePath ?? ""; }
			set
			{
				var _oldValue = dbFilePath;
				if (dbFilePath != value)
				{
					dbFilePath = value;
					// The new path is set first so UpdateConnectionString can use it; if that
					// fails, the old path is restored with no notification.
					if (!UpdateConnectionString())
					{
						dbFilePath = _oldValue;
						return;
					}
					// The old path is put back briefly so SetChanging sees the state before the
					// change; this step is skipped during undo/redo.
					dbFilePath = _oldValue;

					if (!_isUndoRedo)
						SetChanging(nameof(DBFilePath));

					dbFilePath = value;
					SetChanged(nameof(DBFilePath));
				}
			}
		}
		#endregion

		#region data members
		public bool FirstUpdate { get { return isBusy; } }
		#endregion
	}
}
