/*
 * A WPF-bindable item for one video thumbnail. The path constructor decodes the image file into
 * SourceVideo. Size, title and byte-count fields feed the display strings Text and Details, and
 * their setters raise PropertyChanged so bindings refresh. Handlers subscribed to GetItemIndex
 * supply ItemIndex, which builds the automation ids and ToString. Equality looks only at height,
 * width, length and title, and Dispose drops the string and image references.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;

namespace WPFHelpers.Controls.Videos;

public partial class VideosItem : INotifyPropertyChanged, IDisposable, IEquatable<VideosItem>
{
    private string path;
    private ImageSource sourceVideo;
    private string length;
    private string title;
    private int height;
    private int width;
    private PropertyChangedEventHandler propertyChanged;
    private bool disposed;

    public VideosItem()
    {
        path = "";
        length = "";
        title = "";
    }

    public VideosItem(string path)
    {
        this.path = "";
        length = "";
        title = "";
        // The image is loaded before the path is stored, so a missing or unreadable file makes the
        // FileStream throw out of the constructor.
        LoadImage(path);
        this.path = path;
    }

    public string Path => path;

    public ImageSource SourceVideo
    {
        get => sourceVideo;
        set
        {
            sourceVideo = value;
            SetChanged("SourceVideo");
        }
    }

    /// <summary>
    /// The result reads as height, then width, then the formatted length, e.g. Height 480, Width
    /// 640, length "12345" gives "480 x 640\n12KB".
    /// </summary>
    public string Text => Height.ToString() + " x " + Width.ToString() + "\n" + Length;

    public string Length
    {
        get
        {
            // The stored string is treated as a decimal byte count. With more than three digits,
            // the last three are cut off, so "12345" shows as "12KB" (truncated, per 1000).
            // Otherwise "512" shows as "512B".
            if (length.Length > 3)
            {
                return length.Substring(0, length.Length - 3) + "KB";
            }
            return length + "B";
        }
        set
        {
            length = value;
            // This raises "Text" rather than "Length", so bindings on Text pick up the new size.
            SetChanged("Text");
        }
    }

    public string Title
    {
        get => title;
        set
        {
            title = value;
            SetChanged("Text");
        }
    }

    public string Details => title + "\n" + Text;

    public int Height
    {
        get => height;
        set
        {
            height = value;
            SetChanged("Height");
        }
    }

    public int Width
    {
        get => width;
        set
        {
            width = value;
            SetChanged("Width");
        }
    }

    private void LoadImage(string path)
    {
        SourceVideo = updateImage(path);
    }

    /// <summary>
    /// OnLoad makes EndInit read the whole file into memory, which lets the stream be closed right
    /// after. IgnoreImageCache makes WPF re-read the file even if the same Uri was decoded earlier.
    /// new Uri needs an absolute path, or it throws UriFormatException.
    /// </summary>
    public ImageSource updateImage(string path)
    {
        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = new FileStream(path, FileMode.Open, FileAccess.Read);
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
        bitmapImage.UriSource = new Uri(path);
        bitmapImage.EndInit();
        // Safe to release here only because OnLoad already finished decoding in EndInit.
        bitmapImage.StreamSource.Dispose();
        return bitmapImage;
    }

    /// <summary>
    /// Each accessor builds the new delegate list and swaps it in with CompareExchange. It retries
    /// when another thread changed the field in between, so concurrent subscribe or unsubscribe
    /// calls are not lost.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }

    protected void SetChanged(string p)
    {
        if (propertyChanged != null)
        {
            propertyChanged(this, new PropertyChangedEventArgs(p));
        }
    }

    private VideosItem.GetItemIndexHandler getItemIndex;

    public event VideosItem.GetItemIndexHandler GetItemIndex
    {
        add
        {
            VideosItem.GetItemIndexHandler getItemIndexHandler = getItemIndex;
            VideosItem.GetItemIndexHandler getItemIndexHandler2;
            do
            {
                getItemIndexHandler2 = getItemIndexHandler;
                VideosItem.GetItemIndexHandler value2 = (VideosItem.GetItemIndexHandler)Delegate.Combine(getItemIndexHandler2, value);
                getItemIndexHandler = Interlocked.CompareExchange(ref getItemIndex, value2, getItemIndexHandler2);
            }
            while ((object)getItemIndexHandler != getItemIndexHandler2);
        }
        remove
        {
            VideosItem.GetItemIndexHandler getItemIndexHandler = getItemIndex;
            VideosItem.GetItemIndexHandler getItemIndexHandler2;
            do
            {
                getItemIndexHandler2 = getItemIndexHandler;
                VideosItem.GetItemIndexHandler value2 = (VideosItem.GetItemIndexHandler)Delegate.Remove(getItemIndexHandler2, value);
                getItemIndexHandler = Interlocked.CompareExchange(ref getItemIndex, value2, getItemIndexHandler2);
            }
            while ((object)getItemIndexHandler != getItemIndexHandler2);
        }
    }

    public int ItemIndex
    {
        get
        {
            // With no handler the index is 0. With several handlers, the multicast call returns
            // the value of the last one invoked.
            if (getItemIndex == null)
            {
                return 0;
            }
            return getItemIndex(this);
        }
    }

    public void RegisterGetItemIndex(VideosItem.GetItemIndexHandler handler)
    {
        // Removing first keeps at most one handler per target method, so calling Register twice
        // with the same handler does not invoke it twice.
        UnregisterGetItemIndex(handler);
        GetItemIndex += handler;
    }

    public void UnregisterGetItemIndex(VideosItem.GetItemIndexHandler handler)
    {
        if (getItemIndex == null)
        {
            return;
        }
        Delegate[] invocationList = getItemIndex.GetInvocationList();
        for (int i = 0; i < invocationList.Length; i++)
        {
            Delegate @delegate = invocationList[i];
            // The match is on Method alone, so a handler bound to the same method on another
            // object instance is removed too.
            if (@delegate.Method == handler.Method)
            {
                GetItemIndex -= (VideosItem.GetItemIndexHandler)@delegate;
            }
        }
    }

    /// <summary>
    /// The automation ids and ToString prefix the current index, e.g. index 3 gives
    /// "3contentControl", "3imgItem" and "3ImagesItem".
    /// </summary>
    public string ContentControlAutomationId => ItemIndex.ToString() + "contentControl";

    public string ItemImageAutomationId => ItemIndex.ToString() + "imgItem";

    public override string ToString()
    {
        return ItemIndex.ToString() + "ImagesItem";
    }

    public bool Equals(VideosItem other)
    {
        if (other == null)
        {
            return false;
        }
        // Path and image are not compared, so two items from different files with the same size,
        // length and title count as equal.
        if (height.Equals(other.height) && length.Equals(other.length) && title.Equals(other.title) && width.Equals(other.width))
        {
            return true;
        }
        return false;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposed flag makes repeated calls do nothing. Only references are dropped, since the
    /// file stream was already closed in updateImage.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                length = null;
                title = null;
                sourceVideo = null;
            }
            disposed = true;
        }
    }
}
