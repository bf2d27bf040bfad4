/*
 * Declares a parameterless change callback, a three-value view-model kind, and tag settings
 * interfaces.
 */
namespace TagsEditor.PropertyObjects
{
	using ServiceCommonTypes;
	using TagsEditor.Controls.TagsList;


	public delegate void BeginPropertiesChangedHandler();

    // Define the EnumTagViewModelType type.
	public enum EnumTagViewModelType
	{
		Tag,
		DataType,
		Vector
	}

	public interface ITagsSettings 
	{
	    bool IsDataType { get; }
		void SelectAlarmsSettings();
	}

	/// <summary>
	/// Derives from ITagsSettings, so implementers also provide IsDataType and
	/// SelectAlarmsSettings.
	/// </summary>
	public interface ITPropertyWithMembers: ITagsSettings
	{
		TagViewModel Members { get; }
		TProperty SelectedMember { get; }
    }
}
