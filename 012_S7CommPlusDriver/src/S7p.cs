/*
 * Defines a stream serialization contract and an enum classifying node kinds.
 */
using System.IO;

namespace S7CommPlusDriver
{
	public interface IS7pSerialize
	{
		int Serialize(Stream buffer);
	}

	public enum eNodeType
	{
		Undefined,
		Root,
		Var,
		Array,
		StructArray
	}
}
