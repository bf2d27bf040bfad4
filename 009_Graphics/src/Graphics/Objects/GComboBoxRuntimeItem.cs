using System;

namespace Graphics.Objects;

public class GComboBoxRuntimeItem : IEquatable<GComboBoxRuntimeItem>, IDisposable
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
			}
		}
	}
	#endregion

	public string TagName;
	public int Index;

	public GComboBoxRuntimeItem()
	{
	}
	
	public override int GetHashCode()
	{
		// The hash is the tag name's case-insensitive hash plus Index. A null TagName, as left after Dispose,
		// throws here.
		return StringComparer.CurrentCultureIgnoreCase.GetHashCode(TagName) + Index;
	}

	public bool Equals(GComboBoxRuntimeItem other)
	{
		// Tag names match ignoring case under the current culture, and Index must match exactly.
		// Both TagName values must be non-null.
		if (TagName.Equals(other.TagName, StringComparison.CurrentCultureIgnoreCase))
			return Index.Equals(other.Index);
		else
			return false;
	}
}
