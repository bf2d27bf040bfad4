/*
 * Lets scripts read and set the selected date of a GDateTimePicker through the Value of the Xceed
 * DateTimePicker held in its Component; both accessors do nothing useful if either is absent.
 */
using System;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
#nullable disable
namespace Graphics.Objects.ScriptObjects
{
  public class ScriptDateTimePicker : ScriptAbstracGObject, IDateTimePicker, IAbstractGObject
  {
    private GDateTimePicker gDateTimePicker;

    public ScriptDateTimePicker(GDateTimePicker gObject)
      : base((GObject) gObject)
    {
      this.gDateTimePicker = gObject;
    }

    public DateTime SelectedValue
    {
      get
      {
        if (this.gDateTimePicker == null)
          return new DateTime();
        if ((this.gDateTimePicker.Component as DateTimePicker) == null)
          return new DateTime();
        // A cleared picker has a null Value, so the getter returns default(DateTime), which looks
        // the same as an absent wrapper or control.
        return !((UpDownBase<DateTime?>) (this.gDateTimePicker.Component as DateTimePicker)).Value.HasValue ? new DateTime() : ((UpDownBase<DateTime?>) (this.gDateTimePicker.Component as DateTimePicker)).Value.Value;
      }
      set
      {
        if (this.gDateTimePicker == null)
          return;
        if ((this.gDateTimePicker.Component as DateTimePicker) == null)
          return;
        ((UpDownBase<DateTime?>) (this.gDateTimePicker.Component as DateTimePicker)).Value = new DateTime?(value);
      }
    }
  }
}
