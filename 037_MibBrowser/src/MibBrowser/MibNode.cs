/*
 * A Windows Forms tree node that wraps one MIB object identifier value, which may be null for a
 * plain grouping node. It exposes that value's OID text, symbol, SNMP object type and description,
 * and each of these falls back to an empty string or null when the value or its symbol is missing.
 * WalkInfo is free text that callers store on the node.
 */
using System.Windows.Forms;

namespace MibBrowser
{
	public class MibNode : TreeNode
	{
		private readonly MibSharp.Value.ObjectIdentifierValue oidValue;

		private string walkInfo;

		public MibNode(string name, MibSharp.Value.ObjectIdentifierValue value) : base(name)
		{
			this.oidValue = value;
		}

		public MibSharp.Value.ObjectIdentifierValue Value
		{
			get
			{
				return this.oidValue;
			}
		}

		public string Oid
		{
			get
			{
				if (this.Value == null)
				{
					return string.Empty;
				}
				return this.Value.ToString();
			}
		}

		public MibSharp.MibValueSymbol Symbol
		{
			get
			{
				if (this.Value == null)
				{
					return null;
				}
				return this.Value.Symbol;
			}
		}

		public MibSharp.Snmp.SnmpObjectType SnmpObjType
		{
			get
			{
				MibSharp.MibValueSymbol symbol = this.Symbol;
				if (symbol == null)
				{
					return null;
				}
				// Yields null when the symbol's type is not an SNMP object type, because the
				// as-cast does not throw.
				return symbol.Type as MibSharp.Snmp.SnmpObjectType;
			}
		}

		public string Description
		{
			get
			{
				if (this.Value == null)
				{
					return string.Empty;
				}
				if (this.Value.Symbol != null)
				{
					return this.Value.Symbol.ToString();
				}
				return string.Empty;
			}
		}

		public string WalkInfo
		{
			get
			{
				return this.walkInfo;
			}
			set
			{
				this.walkInfo = value;
			}
		}
	}
}
