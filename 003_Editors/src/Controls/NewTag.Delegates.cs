namespace Editors.Controls
{
	/// <summary>
	/// The handlers of NewTag's static events, declared nowhere: both get the tag document
	/// (NewTag.TagDocument) the new tag goes into, CanSaveNewTagEvent before the tag is added
	/// (the tags editor offers to save that document), UpdateNewTagEvent after (it shows it).
	/// </summary>
	public partial class NewTag
	{
		public delegate void CanSaveNewTagHandler(string tagDocument);

		public delegate void UpdateNewTagHandler(string tagDocument);
	}
}
