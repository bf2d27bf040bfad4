/*
 * Mutable value type holding a session's handler, name, active flag, runtime view and string
 * property map; Reset discards only the properties.
 */
using System.Collections.Generic;


#pragma warning disable 0618, CA2000, CA2213, CA2236, CS1591, NU5118, SYSLIB0021, WFO1000, WPF0002, WPF0010

#nullable enable

namespace Sessions
{
	/// <summary>
	/// As a struct, copies share one Properties dictionary instance but not the other fields.
	/// </summary>
	internal struct SessionState
	{
		private CacheTaskStep _handler;

		private string _name;

		private bool _isActive;

		private Dictionary<string, string> _properties;

		public Graphics.GRuntimeView View;

		public CacheTaskStep Handler
		{
			get
			{
				return _handler;
			}
			set
			{
				_handler = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public Dictionary<string, string> Properties
		{
			get
			{
				return _properties;
			}
			set
			{
				_properties = value;
			}
		}

		public void Reset()
		{
			if (_properties != null)
			{
				// Clearing before nulling also empties the map seen by any copy sharing this
				// dictionary.
				_properties.Clear();
				_properties = null;
			}
		}
	}
}
