/*
 * Modal Yes/No/Cancel dialog that exposes Text, Caption and ApplyToAll as notifying properties for
 * binding. Show sets the owner and text, hooks Loaded to clear two bits of the native window style
 * through user32, then blocks in ShowDialog. Each button handler stores an outcome in Result and
 * closes the window.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Interop;
using System;

namespace Suite.Controls;

public partial class MessageBoxApplyToAll : Window, INotifyPropertyChanged
{
    /// <summary>
    /// Reads and writes a native window value; both are used only by the Loaded handler in Show.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(nint p0, int p1);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(nint p0, int p1, int p2);

    private string _Text;
    private string _Caption;
    private bool _ApplyToAll;
    private bool? _Result;

    public string Text
    {

        get
        {
            return _Text;
        }
        set
        {
            _Text = value;
            OnPropertyChanged("Text");
        }
    }
    public string Caption
    {

        get
        {
            return _Caption;
        }
        set
        {
            _Caption = value;
            OnPropertyChanged("Caption");
        }
    }
    public bool ApplyToAll
    {

        get
        {
            return _ApplyToAll;
        }
        set
        {
            _ApplyToAll = value;
            OnPropertyChanged("ApplyToAll");
        }
    }
    /// <summary>
    /// True for Yes and false for No. It is null for Cancel, or when the window closes without any
    /// button, because it starts out null.
    /// </summary>
    public bool? Result
    {

        get
        {
            return _Result;
        }
    }
    public MessageBoxApplyToAll()
    {
        InitializeComponent();
    }
    public void Show(Window owner, string text, string caption)
    {
        this.Owner = owner;
        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        this.PropertyChanged += delegate (object d, PropertyChangedEventArgs e)
        {

        }
;
        // Runs on Loaded because the native handle exists only once the window has been created;
        // earlier it reads as zero.
        Loaded += delegate (object d, RoutedEventArgs e)
        {

            var wnd = new WindowInteropHelper(this).Handle;
            // Reads the current value, clears bits 0x10000 and 0x20000, and writes the rest back.
            SetWindowLong(wnd, -16, GetWindowLong(wnd, -16) & ~0x10000 & ~0x20000);
        }
;
        Text = text;
        _Caption = caption;
        WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        // Returns only after the window closes, so Result and ApplyToAll are final when Show
        // returns.
        this.ShowDialog();
    }
    private void OnYesClick(object d, RoutedEventArgs e)
    {
        _Result = true;
        this.Close();
    }
    private void OnNoClick(object d, RoutedEventArgs e)
    {
        _Result = false;
        this.Close();
    }
    private void OnCancelClick(object d, RoutedEventArgs e)
    {
        _Result = default;
        this.Close();
    }
    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string PropertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
    }
}
