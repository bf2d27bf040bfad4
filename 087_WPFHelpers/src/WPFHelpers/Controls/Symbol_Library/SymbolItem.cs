/*
 * Loads a XAML symbol file, lays it out and renders it to a bitmap preview, exposing its path,
 * category, title and image as bindable properties. The constructor drives the load and records a
 * failure in Error instead of throwing. Property setters raise PropertyChanged through SetChanged
 * so bound views refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Xml;

namespace WPFHelpers.Controls.Symbol_Library;

public class SymbolItem : INotifyPropertyChanged, IDisposable
{
    private string path, fileName;
    private string category;
    private string length;
    private bool errorInCreation;

    private RenderTargetBitmap sourceImage;
    private int height;
    private int width;
    private string title;
    public event PropertyChangedEventHandler PropertyChanged;

    private bool disposedValue;

    public SymbolItem(string path, string category)
    {
        // Fields start empty so the getters, notably Length, never see null even when loading
        // fails.
        this.path = "";
        fileName = "";
        this.category = "";
        length = "";
        title = "";

        // A failed load only sets the flag; the path, file name and category are still stored
        // below, so the item stays identifiable.
        if (!LoadXamlImage(path)) errorInCreation = true;

        this.path = path;
        fileName = System.IO.Path.GetFileName(path);
        this.category = category;
    }

    /// <summary>
    /// Returns false on any exception, including a missing ToolTip, since calling ToString on null
    /// throws inside the try.
    /// </summary>
    private bool LoadXamlImage(string a)
    {
        try
        {
            Height = 90;
            Width = 90;

            using XmlReader reader = XmlReader.Create(a);
            var mainPanel = (FrameworkElement) XamlReader.Load(reader);
            Title = mainPanel.ToolTip.ToString();

            // Measuring with unbounded space lets the element report its natural size, which
            // Arrange then uses so the element is laid out before rendering.
            mainPanel.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            mainPanel.Arrange(new Rect(mainPanel.DesiredSize));
            mainPanel.UpdateLayout();

            var resizedImage = new RenderTargetBitmap(
                (int) mainPanel.Width, (int) mainPanel.Height,
                Height - 5, Width - 5,
                PixelFormats.Pbgra32);
            resizedImage.Render(mainPanel);
            sourceImage = resizedImage;

            reader.Dispose();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public string Path { get => path; }
    public string FileName { get => fileName; }
    public string Category { get => category; }
    public bool Error { get => errorInCreation; }

    public RenderTargetBitmap SourceImage 
    { 
        get => sourceImage; 
        set 
        { 
            sourceImage = value;
            SetChanged("SourceImage");
        } 
    }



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
    /// When the value has three or more characters, drops the last three and appends "KB", so
    /// "12345" gives "12KB"; a shorter value such as "12" gives "12B".
    /// </summary>
    public string Length
    {
        get
        {
            if (length.Length > 2) 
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

    /// <summary>
    /// Raises nothing when no handler is subscribed.
    /// </summary>
    protected void SetChanged(string p)
    {
        if (PropertyChanged == null) return;
        PropertyChanged(this, new PropertyChangedEventArgs(p));
    }




    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only drops the bitmap reference; repeated calls return early once disposedValue is set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposedValue) return;

        if (disposing && sourceImage != null)
            sourceImage = null;

        disposedValue = true;
    }


}
