/*
 * Declares a parameterless void delegate type nested in the partial TPropertySampleTag class.
 */
using ConfigSuite;
using Editors.PropertyObjects;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
	public partial class TPropertySampleTag : TProperty, ICommonObject
	{
		public delegate void EndPropertiesChangedHandler();
	}
}
