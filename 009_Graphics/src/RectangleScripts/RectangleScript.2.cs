/*
 * Wraps a GRectangle for scripting, passing it to the rotatable script base.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;

namespace RectangleScripts
{
    internal class RectangleScript : RotatableScriptObject, IRectangle
    {
        private object sourceComponent;

        public RectangleScript(GRectangle rectangle) : base(rectangle) {
            // Holds the same rectangle instance handed to the base constructor.
            this.sourceComponent = rectangle;
        }
    }
}
