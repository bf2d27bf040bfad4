/*
 * Holds the serializable settings of a data grid: where its data comes from (connection, table or
 * free query, filter, sort order), its colour brushes, CSV settings and columns. Each setter does
 * nothing when the value is unchanged. Otherwise it records an undo step with SetChanging, unless
 * InUndoRedo is set, then stores the field and raises SetChanged. A DatabaseManager is built from
 * ConnectionItem on first use and rebuilt whenever the connection changes. Changing Type or
 * IsFreeQuery also notifies every column.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
	[DataContract (Name = "PropDataGridConfig", Namespace = "Editors.PropertyObjects")]
	public partial class PropDataGridConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty
	{
		private static readonly Brush BlackBrush;
		private static readonly Brush WhiteBrush;
		[DataMember (Name = "IsAudit")]
		private bool? _isAudit;
		[DataMember (Name = "Type")]
		private int _type;
		[DataMember (Name = "ConnectionItem")]
		private string _connectionItem;
		[DataMember (Name = "TableName")]
		private string _table;
		[DataMember (Name = "Filter")]
		private string _filter;
		[DataMember (Name = "OrderBy")]
		private string _orderBy;
		[DataMember (Name = "Query")]
		private string _query;
		[DataMember (Name = "IsFreeQuery")]
		private bool _isFreeQuery;
		[DataMember (Name = "HeaderForeground")]
		private PropBrush _headerForeground;
		[DataMember (Name = "HeaderBackground")]
		private PropBrush _headerBackground;
		[DataMember (Name = "CellForeground")]
		private PropBrush _cellForeground;
		[DataMember (Name = "CellBackground")]
		private PropBrush _cellBackground;
		[DataMember (Name = "SelectedCellForeground")]
		private PropBrush _selectedCellForeground;
		[DataMember (Name = "SelectedCellBackground")]
		private PropBrush _selectedCellBackground;
		[DataMember (Name = "CsvConfig")]
		private CsvPropConfig _csvconfig;
		[DataMember (Name = "TagError")]
		private string _tag;
		[DataMember (Name = "Columns")]
		private PHIObservableCollectionWpf<DataGridColumn> _columns;
		[DataMember (Name = "FilterDates")]
		private PropEditDateTime _filterDates;
		[DataMember (Name = "HistoryOffset")]
		private int _historyOffset;
		[DataMember (Name = "MultiSelection")]
		private bool _multiSelection;
		[DataMember (Name = "GridLinesVisibility")]
		private int _gridLinesVisibility;
		/// <summary>
		/// Not serialized; built on demand by GetDbManager and replaced by the ConnectionItem
		/// setter.
		/// </summary>
		private DatabaseManager _dbmanager;
		/// <summary>
		/// Not serialized; exposed read-only through InitialFilter and InitialOrderBy.
		/// </summary>
		private string _initialFilter;
		private string _initialOrderBy;

		/// <summary>
		/// Returns the cached manager, or builds one from ConnectionItem. Returns null when no
		/// connection name is set, so callers such as IsOdbcMySql and Tables must check for null.
		/// </summary>
		protected DatabaseManager GetDbManager ()
		{
			if (_dbmanager != null) return _dbmanager;
			if (String.IsNullOrEmpty (ConnectionItem)) return null;
			_dbmanager = new DatabaseManager (ConnectionItem);
			return _dbmanager;
		}
		/// <summary>
		/// Answers false instead of failing when no connection is configured.
		/// </summary>
		public bool IsOdbcMySql ()
		{
			DatabaseManager db = GetDbManager ();
			if (db == null) return false;
			return db.IsOdbcMySql ();
		}
		[System.ComponentModel.Browsable (false)]
		public virtual string Editor => "Report";

		public int Type
		{
			get { return _type; }
			set
			{
				// The equality check avoids an empty undo step and redundant notifications.
				if (_type == value) return;
				// While an undo or redo is being replayed, no new undo step is recorded, but
				// SetChanged still fires so bindings refresh.
				if (!InUndoRedo) SetChanging ("Type");
				_type = value;
				SetChanged ("Type");
				// Tables only returns database names when Type is 1, so its list must be re-read.
				if (_type == 1) SetChanged ("Tables");
				// _columns is enumerated directly and must not be null here.
				foreach (var col in _columns)
					col.SetChanged ("Type");
			}
		}
		/// <summary>
		/// Nom de la connection
		/// </summary>
		public string ConnectionItem
		{
			get { return _connectionItem; }
			set
			{
				if (_connectionItem == value) return;
				if (!InUndoRedo)
				{
					// The change and its Tables notification are wrapped between BeginCompoundDo
					// and EndCompoundDo so they are recorded as one compound action.
					SetChanging ("BeginCompoundDo");
					SetChanging ("ConnectionItem");
				}
				_connectionItem = value;
				// The old manager is closed before it is replaced. Unlike GetDbManager, a new
				// manager is created even for a null or empty name.
				if (_dbmanager != null) _dbmanager.Close ();
                _dbmanager = new DatabaseManager(_connectionItem);
                SetChanged ("ConnectionItem");
				SetChanged ("Tables");
				if (!InUndoRedo) SetChanging ("EndCompoundDo");
			}
		}

		/// <summary>
		/// Retoune la liste des connexions existantes.
		/// </summary>
		public List<string> ConnectionItems
		{
			get
			{
				List<string> rep = new List<string>();
				// Returns the keys of the configured connections, or an empty list when none
				// exist.
				foreach (KeyValuePair<string, List<string>> pair in ProjectSettingsHandler.DataBaseConnections)
				{
					rep.Add(pair.Key);
				}
				return rep;
			}
		}

		public string Table
		{
			get { return _table; }
			set
			{
				if (_table == value) return;
				if (!InUndoRedo) SetChanging ("Table");
				_table = value;
				SetChanged ("Table");
			}
		}
		public List<string> Tables
		{
			get
			{
				// Example: with Type 1, IsFreeQuery false and a valid connection, tables
				// {"Orders","Clients"} come back as {"Clients","Orders"}. Every other case gives
				// an empty list. Nothing is cached, so each read queries the database again.
				if (Type == 1 && !IsFreeQuery)
				{
					DatabaseManager db = GetDbManager ();
					if (db != null)
					{
						string[] ss = db.GetTables ();
						// Array.Sort uses the default culture-sensitive string comparison.
						Array.Sort (ss);
						return ss.ToList ();
					}
				}
				return new List<string> ();
			}
		}

		public bool IsFreeQuery
		{
			get { return _isFreeQuery; }
			set
			{
				if (_isFreeQuery == value)
					return;
				if (!InUndoRedo) SetChanging ("IsFreeQuery");
				_isFreeQuery = value;
				SetChanged ("IsFreeQuery");
				// The table list only applies again once free query mode is switched off.
				if (!_isFreeQuery) SetChanged ("Tables");
				foreach (var col in _columns) col.SetChanged ("Type");
			}
		}

		/// <summary>
		/// La requête pour les table autre que table / vue / procédure.
		/// </summary>
		public string Query
		{
			get { return _query; }
			set
			{
				if (_query == value) return;
				if (!InUndoRedo) SetChanging ("Query");
				_query = value;
				SetChanged ("Query");
			}
		}

		[System.ComponentModel.Browsable (false)]
		public string InitialFilter { get { return _initialFilter; } }
		/// <summary>
		/// Filtre de base pour la recherche.
		/// </summary>
		public string Filter
		{
			get { return _filter; }
			set
			{
				if (_filter == value) return;
				if (!InUndoRedo) SetChanging ("Filter");
				_filter = value;
				SetChanged ("Filter");
			}
		}
		[System.ComponentModel.Browsable (false)]
		public string InitialOrderBy { get { return _initialOrderBy; } }
		/// <summary>
		/// Ordre pour la recherche.
		/// </summary>
		public string OrderBy
		{
			get { return _orderBy; }
			set
			{
				if (_orderBy == value) return;
				if (!InUndoRedo) SetChanging ("OrderBy");
				_orderBy = value;
				SetChanged ("OrderBy");
			}
		}

		/// <summary>
		/// These brush setters follow the same pattern: skip an equal value, record undo unless
		/// replaying, assign, then notify.
		/// </summary>
		public PropBrush HeaderForeground { get { return _headerForeground; } set { if (_headerForeground == value) return; if (!InUndoRedo) SetChanging ("HeaderForeground"); _headerForeground = value; SetChanged ("HeaderForeground"); } }
		public PropBrush HeaderBackground { get { return _headerBackground; } set { if (_headerBackground == value) return; if (!InUndoRedo) SetChanging ("HeaderBackground"); _headerBackground = value; SetChanged ("HeaderBackground"); } }
		public PropBrush CellForeground { get { return _cellForeground; } set { if (_cellForeground == value) return; if (!InUndoRedo) SetChanging ("CellForeground"); _cellForeground = value; SetChanged ("CellForeground"); } }
	}
}
