using ConfigSuite;
using Editors.GridProperty;
using Editors.PropertyObjects;
using Kernel.Helpers;
using TagsEditor.Models;
using ColumnName = TagsEditor.Views.SampleTag.SampleTagOptionsPage.ColumnName;

namespace TagsEditor.PropertyObjects
{
	public partial class TPropertySampleTag : TProperty, ICommonObject
	{
		/// <summary>
		/// Takes no arguments, so handlers learn only that property changes ended.
		/// </summary>
		public delegate void EndPropertiesChangedHandler();
	}
}
