/*
 * Exposes Top and Left as properties whose reads and writes are forwarded to event subscribers, so
 * whoever handles the events holds the actual location.
 */
namespace Graphics.Objects.ScriptObjects;

public class ScriptGLocation
{
    public event RequestSizeLocationValueHandler RequestLocationEvent;

    public event SetSizeLocationValueHandler SetLocationEvent;

    public double Top
    {
        // With no subscriber, reading returns 0.0 instead of throwing.
        get => this.RequestLocationEvent == null ? 0.0 : this.RequestLocationEvent(ESizeLocation.Top);
        set
        {
            // With no subscriber, the assigned value is silently discarded.
            if (this.SetLocationEvent == null)
                return;
            this.SetLocationEvent(ESizeLocation.Top, value);
        }
    }

    public double Left
    {
        get => this.RequestLocationEvent == null ? 0.0 : this.RequestLocationEvent(ESizeLocation.Left);
        set
        {
            if (this.SetLocationEvent == null)
                return;
            this.SetLocationEvent(ESizeLocation.Left, value);
        }
    }
}
