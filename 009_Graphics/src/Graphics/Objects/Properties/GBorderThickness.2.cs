using Editors;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Описывает толщину границы объекта изображения
	/// </summary>
	public class GBorderThickness : GThickness
	{
		/// <summary>
		/// Значение по умолчанию
		/// </summary>
		private static GBorderThickness defaultValue = default;

		/// <summary>
		/// Hides the base Clone; a call made through a GThickness or ICloneable reference runs the
		/// base version and yields a plain GThickness.
		/// </summary>
		public new object Clone()
		{
			return new GBorderThickness() { Thickness = Thickness };
		}
	}
}
