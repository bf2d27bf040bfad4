using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Memento;

namespace RotateActions
{
    /// <summary>
    /// The undo step of an object turned with its rotate thumb (GView.CreateThumbUndoRedo), written
    /// from its caller: the rotatable object at index in the view's list gets back the remembered
    /// angle (GAngle.DoubleAngle, applied to its rotate transform), and the step that puts the present
    /// angle back is returned.
    /// </summary>
    public class RotateMemento : GraphicsMemento
    {
        private readonly int index;
        private readonly double angle;

        public RotateMemento(int index, double angle)
        {
            this.index = index;
            this.angle = angle;
        }

        public override IMemento<List<object>> Restore(List<object> list)
        {
            if (index < 0 || index >= list.Count || list[index] is not AbstractGObjectWithActionRotatable target)
                return null;
            var inverse = new RotateMemento(index, target.GAngle.DoubleAngle);
            target.GAngle.Angle.InUndoRedo = true;
            target.GAngle.DisplayAngle.InUndoRedo = true;
            target.GAngle.DoubleAngle = angle;
            target.UpdateObjectTranslateTransform();
            target.GAngle.DisplayAngle.InUndoRedo = false;
            target.GAngle.Angle.InUndoRedo = false;
            return inverse;
        }
    }
}
