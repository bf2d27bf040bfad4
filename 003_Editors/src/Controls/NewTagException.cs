using System;

namespace Editors.Controls
{
	/// <summary>
	/// Thrown by a CanSaveNewTagEvent handler (the tags editor, when the user answers No to saving
	/// the target document) to cancel NewTag's save; NewTag catches it and stays open.
	/// </summary>
	public class NewTagException : Exception
	{
	}
}
