/*
 * Identifies a single property of a tag member shown in a combo box, by tag name, member name,
 * property, Index and TagIndex. Equality and hashing both use all five fields, with strings
 * compared ignoring case under the current culture.
 */
using System;

namespace Graphics.Objects;

public class GComboBoxTagItem : IEquatable<GComboBoxTagItem>, IDisposable
{
	#region IDisposable Members
	bool disposed;

	// Reference: http://www.codeproject.com/KB/dotnet/idisposable.aspx

	public virtual void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	// Create the dispose method
	protected void Dispose(bool disposing)
	{
		if (!disposed)
		{
			// Dispose all managed resources
			if (disposing)
			{
				TagName = null;
				MemberName = null;
				Property = null;
			}
		}
	}
	#endregion

	public string TagName;
	public string MemberName;
	public string Property;
	public int Index;
	public int TagIndex;

	public GComboBoxTagItem()
	{
	}
	
	/// <summary>
	/// Case-insensitive string hashes give equal items, such as names differing only in case, the
	/// same hash; Dispose leaves the strings null, which makes this throw.
	/// </summary>
	public override int GetHashCode()
	{
		return StringComparer.CurrentCultureIgnoreCase.GetHashCode(TagName) + StringComparer.CurrentCultureIgnoreCase.GetHashCode(MemberName) + StringComparer.CurrentCultureIgnoreCase.GetHashCode(Property) + Index + TagIndex;
	}


	public bool Equals(GComboBoxTagItem other)
	{
		if (TagName.Equals(other.TagName, StringComparison.CurrentCultureIgnoreCase))
			if (MemberName.Equals(other.MemberName, StringComparison.CurrentCultureIgnoreCase))
				if (Property.Equals(other.Property, StringComparison.CurrentCultureIgnoreCase))
					if (Index.Equals(other.Index))
						return TagIndex.Equals(other.TagIndex);
					else
						return false;
				else
					return false;
			else
				return false;
		else
			return false;
	}
}
