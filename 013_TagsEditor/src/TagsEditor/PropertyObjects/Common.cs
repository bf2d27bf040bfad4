namespace TagsEditor.PropertyObjects
{
	using ConfigSuite.Core;
	using ServiceCommonTypes;
	using TagsEditor.Controls.TagsList;
	using TagsEditor.PropertyObjects.Options;
	using WPFToolkit.PropertyGrid.Attributes;
	using WPFToolkit.PropertyGrid.Commands;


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
	/// Extends ITagsSettings, so any object exposing members must also report IsDataType and
	/// support SelectAlarmsSettings.
	/// </summary>
	public interface ITPropertyWithMembers: ITagsSettings
	{
		TagViewModel Members { get; }
		TProperty SelectedMember { get; }
    }
}
