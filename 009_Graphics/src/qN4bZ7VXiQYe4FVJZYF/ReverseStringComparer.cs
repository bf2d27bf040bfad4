/*
 * Sorts strings in descending order by swapping the operands of CompareTo.
 */
using System.Collections.Generic;

namespace qN4bZ7VXiQYe4FVJZYF
{
	internal class ReverseStringComparer<T> : IComparer<string>
	{
		public int Compare(string a, string b)
		{
			return b.CompareTo(a);
		}
	}
}
