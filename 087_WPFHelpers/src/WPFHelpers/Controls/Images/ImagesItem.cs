using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPFHelpers.Controls.Images;

/// <summary>
/// One picture of the images editor's list: the file (Path, Title = its file name, Length = its
/// size), the picture (SourceImage) and its pixel size; the list tells each item its position
/// (GetItemIndex). The twin of Videos.VideosItem for pictures.
/// </summary>
public class ImagesItem : INotifyPropertyChanged, IDisposable, IEquatable<ImagesItem>
{
    public delegate int GetItemIndexHandler(ImagesItem item);

    private string path;
    private ImageSource sourceImage;
    private string length;
    private string title;
    private int height;
    private int width;
    private GetItemIndexHandler getItemIndex;
    private bool disposed;

    public ImagesItem()
    {
        path = "";
        length = "";
        title = "";
    }

    /// <summary>
    /// Loads the picture at path (the file must exist and be readable).
    /// </summary>
    public ImagesItem(string path)
    {
        this.path = "";
        length = "";
        title = System.IO.Path.GetFileName(path);
        SourceImage = updateImage(path);
        length = new FileInfo(path).Length.ToString();
        if (SourceImage is BitmapSource bitmap)
        {
            height = bitmap.PixelHeight;
            width = bitmap.PixelWidth;
        }
        this.path = path;
    }

    public string Path => path;

    /// <summary>True for an animated GIF file, which the editor shows through its animation player.</summary>
    public bool IsGif => string.Equals(System.IO.Path.GetExtension(path), ".gif", StringComparison.OrdinalIgnoreCase);

    public ImageSource SourceImage
    {
        get => sourceImage;
        set
        {
            sourceImage = value;
            SetChanged("SourceImage");
        }
    }

    public string Text => Height.ToString() + " x " + Width.ToString() + "\n" + Length;

    public string Length
    {
        get
        {
            if (length.Length > 3)
                return length.Substring(0, length.Length - 3) + "KB";
            return length + "B";
        }
        set
        {
            length = value;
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

    /// <summary>
    /// The picture of the file at path, read at once (the file is not kept open) and not taken
    /// from the image cache, so a replaced file shows its new content.
    /// </summary>
    public ImageSource updateImage(string path)
    {
        BitmapImage bitmapImage = new BitmapImage();
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmapImage.EndInit();
        }
        bitmapImage.Freeze();
        return bitmapImage;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void SetChanged(string p)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
    }

    public int ItemIndex => getItemIndex == null ? 0 : getItemIndex(this);

    /// <summary>
    /// Sets the one handler that tells the item its index (a handler of the same method replaces
    /// the one there).
    /// </summary>
    public void RegisterGetItemIndex(GetItemIndexHandler handler)
    {
        UnregisterGetItemIndex(handler);
        getItemIndex += handler;
    }

    /// <summary>
    /// Removes the handlers of the same method (the caller may pass a new delegate of it).
    /// </summary>
    public void UnregisterGetItemIndex(GetItemIndexHandler handler)
    {
        if (getItemIndex == null)
            return;
        foreach (Delegate registered in getItemIndex.GetInvocationList())
        {
            if (registered.Method == handler.Method)
                getItemIndex -= (GetItemIndexHandler)registered;
        }
    }

    public string ContentControlAutomationId => ItemIndex.ToString() + "contentControl";

    public string ItemImageAutomationId => ItemIndex.ToString() + "imgItem";

    public override string ToString()
    {
        return ItemIndex.ToString() + "ImagesItem";
    }

    /// <summary>
    /// Items are equal when title, size and pixel size agree.
    /// </summary>
    public bool Equals(ImagesItem other)
    {
        if (other == null)
            return false;
        return height == other.height && width == other.width && length == other.length && title == other.title;
    }

    public override bool Equals(object obj) => Equals(obj as ImagesItem);

    public override int GetHashCode() => HashCode.Combine(height, width, length, title);

    public void Dispose()
    {
        if (disposed)
            return;
        length = null;
        title = null;
        sourceImage = null;
        getItemIndex = null;
        disposed = true;
        GC.SuppressFinalize(this);
    }
}
