/*
 * Wraps a TDocument as a document property for ITagsSettings and reports IsDataType as false.
 */
using AvalonDock;
using ConfigSuite.AttributeHelper;
using Editors;
using System.ComponentModel;

namespace TagsEditor.PropertyObjects
{
	[AttributeDisplayName("DisplayName_TDocument")]
	/// <inheritdoc />
	public class TDocProperty : GenericDocProperty, ITagsSettings
	{
		[Browsable(false)]
		public bool IsDataType => false;

		/// <summary>
		/// Only raises an "AlarmsSettings" change notification and stores no alarm state here.
		/// </summary>
		public void SelectAlarmsSettings()
		{
			SetChanged("AlarmsSettings");
		}

		public TDocProperty(TDocument doc)
			: base(doc)
		{
		}
	}
}
