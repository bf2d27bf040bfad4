/*
 * Wraps a rotatable graphics object for scripts: reading Angle returns its rotate-transform angle,
 * and writing adds the requested change to the angle's tag value and stores the result as its
 * expression.
 */
using System.Threading;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace RotatableObjects
{
	internal class RotatableScriptObject : ScriptAbstracGObject, IAbstractGObjectRotatable, IAbstractGObject
	{
		private AbstractGObjectWithActionRotatable _gObject;

		public RotatableScriptObject(AbstractGObjectWithActionRotatable a)
			: base(a)
		{
			_gObject = a;
		}

		public double Angle
		{
			get
			{
				return _gObject.GAngle.AngleRotateTransform.Angle;
			}
			set
			{
				double dValue;
				// Swaps the tag's decimal separator to the current culture's so TryParse can read
				// it; if parsing fails, dValue is 0.
				if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
				{
					string str = _gObject.GAngle.Angle.Tag.Replace("." , ",");
					double.TryParse(str , out dValue);
				}
				else
				{
					string str = _gObject.GAngle.Angle.Tag.Replace("," , ".");
					double.TryParse(str , out dValue);
				}
				// Example: tag "10", DoubleAngle 30, value 45 gives the expression "25".
				_gObject.GAngle.Angle.Expression = (dValue + (value - _gObject.GAngle.DoubleAngle)).ToString();
			}
		}

		public override void Dispose()
		{
			base.Dispose();

			if (_gObject != null)
			{
				_gObject.Dispose();
				_gObject = null;
			}
		}
	}
}
