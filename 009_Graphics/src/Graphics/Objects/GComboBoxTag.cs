/*
 * Describes a combo-box tag by name, member name, property list and index, and checks whether a
 * GComboBoxTagItem refers to the same tag.
 */
using System;

namespace Graphics.Objects;

public class GComboBoxTag : IComparable<GComboBoxTagItem>, IDisposable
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
				Properties = null;
			}
		}
	}
	#endregion

	public string TagName;
	public string MemberName;
	public string[] Properties;
	public int Index;

	public GComboBoxTag()
	{
	}

	/// <summary>
	/// Returns 0 only when both names match ignoring case and Index is equal, otherwise 1;
	/// Properties is not compared.
	/// </summary>
	public int CompareTo(GComboBoxTagItem other)
	{
		if (TagName.Equals(other.TagName, StringComparison.CurrentCultureIgnoreCase))
			if (MemberName.Equals(other.MemberName, StringComparison.CurrentCultureIgnoreCase))
				if (other.Index == Index)
					return 0;

		return 1;
	}	
}
