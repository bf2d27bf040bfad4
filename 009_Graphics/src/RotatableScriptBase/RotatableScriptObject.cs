/*
 * Exposes a rotatable graphic object's angle to scripts. Reading gives the angle of its rotate
 * transform, and writing turns the requested absolute angle into a new expression for the object's
 * angle property. Dispose runs the base disposal first, then disposes the wrapped object.
 */
using System;
using System.Threading;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

namespace RotatableScriptBase
{
    internal class RotatableScriptObject : ScriptAbstracGObject, IAbstractGObjectRotatable
    {
        private object gObject;

        public RotatableScriptObject(AbstractGObjectWithActionRotatable a) : base(a)
        {
            gObject = a;
        }

        public double Angle
        {
            get
            {
                return (gObject as AbstractGObjectWithActionRotatable).GAngle.AngleRotateTransform.Angle;
            }
            set
            {
                double v;
                string str;

                // The tag text is switched to the current culture's decimal separator so that
                // TryParse, which uses that culture, can read it; a tag that won't parse counts as
                // 0.
                if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    str = (gObject as AbstractGObjectWithActionRotatable).GAngle.Angle.Tag.Replace(".", ",");
                }
                else
                {
                    str = (gObject as AbstractGObjectWithActionRotatable).GAngle.Angle.Tag.Replace(",", ".");
                }
                if (!Double.TryParse(str, out v))
                {
                    v = 0;
                }
                GPropEditTag t = (gObject as AbstractGObjectWithActionRotatable).GAngle.Angle;
                // The tag value is shifted by the difference between the requested and current
                // angle. Example: tag 10, DoubleAngle 30, requested 45 gives 10 + 15 = 25.
                Double ti = v + (value - (gObject as AbstractGObjectWithActionRotatable).GAngle.DoubleAngle);
                t.Expression = ti.ToString();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Because the field is cleared, a second Dispose call skips disposing the wrapped
            // object.
            if (gObject != null)
            {
                ((AbstractPropertyContainer)gObject).Dispose();
                gObject = null;
            }
        }
    }

}
