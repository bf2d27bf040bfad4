/*
 * Holds one item of type T, either taken from an object given to the constructor or created by a
 * shared EventFactory from a type string, and exposes it through Selected.
 */
using ConfigTypeHandler;

namespace EventsEditor
{
  public class ItemAllocator<T> : IItemAllocator where T : class
  {
    private string _Enable;
    private string Enable { get { return _Enable; } set { _Enable = value; } }

    public ItemAllocator()
    {
    }

    public ItemAllocator(object data)
    {
      var itm = data as T;
      if (itm != null)
      {
        _Item = itm;
      }
    }

    private static EventFactory factory = new EventFactory();
    private T _Item;

    /// <summary>
    /// Set typ of Item
    /// read back full typ
    /// </summary>
    public string EventType
    {
      get { return ((ITypeString)_Item).StringType; }
      set
      {
        // The null test runs first because the EventType getter casts _Item. Setting the same type
        // string keeps the current item, and a different string replaces it.
        if (_Item == null || string.Compare(EventType, value) != 0)
        {
          _Item = (T)factory.Create(value);
        }
      }
    }

    public object Selected
    {
      get { return _Item; }
    }
  }
}
