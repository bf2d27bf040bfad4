/*
 * Exposes a width and height to scripts without storing either. Each read of Width or Height calls
 * the subscribed request handler with ESizeLocation.Width or ESizeLocation.Height and returns its
 * number, and each write passes the dimension and value to the subscribed set handler. The owner
 * of the real size has to subscribe to RequestSizeEvent and SetSizeEvent; until then reads give 0
 * and writes are dropped. Both events use lock-free accessors, so subscribers can be added and
 * removed from several threads.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Graphics.Objects.ScriptObjects
{
  [Instance("AB40F1A6-ACCE-4AF6-9393-052AA05E2EFD", "SizeLocationObject", "", "", ScriptConstants.SystemUserParameterType)]
  [XmlType("SizeLocationObject", Namespace = "http://scripting.example/SizeObject"), TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public class ScriptGSize
  {
    //------------------------------------------------------------------------------
    private RequestSizeLocationValueHandler requestSizeHandler;

    /// <summary>
    /// Both handler fields start null, and Width and Height check them on every access, so the
    /// object still works, returning 0, before any owner has subscribed.
    /// </summary>
    private SetSizeLocationValueHandler setSizeHandler;
    //------------------------------------------------------------------------------
    public event RequestSizeLocationValueHandler RequestSizeEvent
    {
      // Lock-free subscribe: build a combined delegate from the snapshot and publish it only if
      // the field still holds that snapshot. If another thread changed the field in between,
      // CompareExchange returns the newer delegate, which differs from Temp, so the loop retries
      // on top of it and no concurrent subscription is lost.
      add
      {
        RequestSizeLocationValueHandler RequestSizeEvent_Prev, RequestSizeEvent_VValue, RequestSizeEvent_Temp;
        RequestSizeEvent_Prev = this.requestSizeHandler;
        do
        {
          RequestSizeEvent_Temp = RequestSizeEvent_Prev;
          RequestSizeEvent_VValue = (RequestSizeLocationValueHandler)System.Delegate.Combine(RequestSizeEvent_Temp, value);
          RequestSizeEvent_Prev = System.Threading.Interlocked.CompareExchange(ref this.requestSizeHandler, RequestSizeEvent_VValue, RequestSizeEvent_Temp);
        } while (RequestSizeEvent_Prev != RequestSizeEvent_Temp);
      }
      // Same retry loop with Delegate.Remove. Removing a handler that was never subscribed leaves
      // the list unchanged, and removing the last one sets the field to null, so Width and Height
      // fall back to 0.
      remove
      {
        RequestSizeLocationValueHandler RequestSizeEvent_Prev, RequestSizeEvent_VValue, RequestSizeEvent_Temp;
        RequestSizeEvent_Prev = this.requestSizeHandler;
        do
        {
          RequestSizeEvent_Temp = RequestSizeEvent_Prev;
          RequestSizeEvent_VValue = (RequestSizeLocationValueHandler)System.Delegate.Remove(RequestSizeEvent_Temp, value);
          RequestSizeEvent_Prev = System.Threading.Interlocked.CompareExchange(ref this.requestSizeHandler, RequestSizeEvent_VValue, RequestSizeEvent_Temp);
        } while (RequestSizeEvent_Prev != RequestSizeEvent_Temp);
      }
    }

    //------------------------------------------------------------------------------
    public event SetSizeLocationValueHandler SetSizeEvent
    {
      add
      {
        SetSizeLocationValueHandler SetSizeEvent_Prev, SetSizeEvent_VValue, SetSizeEvent_Temp;
        SetSizeEvent_Prev = this.setSizeHandler;
        do
        {
          SetSizeEvent_Temp = SetSizeEvent_Prev;
          SetSizeEvent_VValue = (SetSizeLocationValueHandler)System.Delegate.Combine(SetSizeEvent_Temp, value);
          SetSizeEvent_Prev = System.Threading.Interlocked.CompareExchange(ref this.setSizeHandler, SetSizeEvent_VValue, SetSizeEvent_Temp);
        } while (SetSizeEvent_Prev != SetSizeEvent_Temp);
      }
      remove
      {
        SetSizeLocationValueHandler SetSizeEvent_Prev, SetSizeEvent_VValue, SetSizeEvent_Temp;
        SetSizeEvent_Prev = this.setSizeHandler;
        do
        {
          SetSizeEvent_Temp = SetSizeEvent_Prev;
          SetSizeEvent_VValue = (SetSizeLocationValueHandler)System.Delegate.Remove(SetSizeEvent_Temp, value);
          SetSizeEvent_Prev = System.Threading.Interlocked.CompareExchange(ref this.setSizeHandler, SetSizeEvent_VValue, SetSizeEvent_Temp);
        } while (SetSizeEvent_Prev != SetSizeEvent_Temp);
      }
    }

    //------------------------------------------------------------------------------
    public double Width
    {
      get
      {
        // With several subscribers, the multicast call runs them all and returns only the last
        // one's result.
        if (this.requestSizeHandler != null)
          return this.requestSizeHandler(ESizeLocation.Width);
        return 0;
      }
      set
      {
        // Nothing is kept locally, so reading Width after setting it gives only what the request
        // handler reports.
        if (this.setSizeHandler != null)
          this.setSizeHandler(ESizeLocation.Width, value);
      }
    }

    //------------------------------------------------------------------------------
    public double Height
    {
      get
      {
        if (this.requestSizeHandler != null)
          return this.requestSizeHandler(ESizeLocation.Height);
        return 0;
      }
      set
      {
        if (this.setSizeHandler != null)
          this.setSizeHandler(ESizeLocation.Height, value);
      }
    }

    /// <summary>
    /// XmlSerializer requires this public parameterless constructor.
    /// </summary>
    public ScriptGSize(){
    }
  }
}
