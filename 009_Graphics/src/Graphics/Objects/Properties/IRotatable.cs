namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Marks the property that turns an object (GAngle: its angle, centre and offsets). No caller reads a
    /// member through it.
    /// </summary>
    public interface IRotatable
    {
    }
}
