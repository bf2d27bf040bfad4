/*
 * Holds one named assertion parameter: a string name and value, a boolean result and a Guid, each
 * behind a plain property. Clone copies all four values.
 */
using System;

namespace RuleBasedSystemAdvancedEngine.Classes
{
	public class AssertionParam
	{
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		public bool Result
		{
			get
			{
				return this._result;
			}
			set
			{
				this._result = value;
			}
		}

		public Guid Guid
		{
			get
			{
				return this._guid;
			}
			set
			{
				this._guid = value;
			}
		}

		/// <summary>
		/// With this constructor Result stays false and Guid stays Guid.Empty.
		/// </summary>
		public AssertionParam(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}

		public AssertionParam(Guid guid, string name, string value, bool result) : this(name, value)
		{
			this.Result = result;
			this.Guid = guid;
		}

		public AssertionParam Clone()
		{
			// All four values are strings or value types, so the copy shares no mutable state with
			// the original.
			return new AssertionParam(this.Guid, this.Name, this.Value, this.Result);
		}

		private string _name;

		private string _value;

		private bool _result;

		private Guid _guid;
	}
}
