/*
 * Wraps a rotatable graphic object for scripts. The Angle getter reads the current
 * rotate-transform angle. The setter writes a new angle expression: the stored tag plus the
 * difference between the requested and current angle. Disposing also disposes the wrapped object.
 */
using System;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Properties;
using System.Threading;

namespace ScriptRuntime
{
    internal class RotatableScriptObject : ScriptAbstracGObject, IAbstractGObjectRotatable
    {
        private object rotatableObject;

        public RotatableScriptObject(AbstractGObjectWithActionRotatable gObject)
            : base(gObject)
        {
            rotatableObject = gObject;
        }

        public double Angle
        {
            get { return ((AbstractGObjectWithActionRotatable)rotatableObject).GAngle.AngleRotateTransform.Angle; }
            set
            {
                double result;
                string tag;

                // The tag's separator is changed to the current culture's, because TryParse uses
                // that culture. A tag that still fails to parse counts as 0.
                if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                    tag = ((AbstractGObjectWithActionRotatable)rotatableObject).GAngle.Angle.Tag.Replace(".", ",");
                else
                    tag = ((AbstractGObjectWithActionRotatable)rotatableObject).GAngle.Angle.Tag.Replace(",", ".");

                if (!double.TryParse(tag, out result))
                    result = 0.0;

                ((AbstractGObjectWithActionRotatable)rotatableObject).GAngle.Angle.Expression = (result + (value - ((AbstractGObjectWithActionRotatable)rotatableObject).GAngle.DoubleAngle)).ToString();
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // The wrapped object is disposed after the base, and the reference is cleared so a
            // repeated Dispose skips this step.
            if (rotatableObject != null)
            {
                ((AbstractPropertyContainer)rotatableObject).Dispose();
                rotatableObject = null;
            }
        }
    }
}
