/*
 * Splash window that exposes its text as a CurrentMessage property and raises PropertyChanged only
 * when the value actually changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers;

namespace Viewer.Splash;

public partial class SplashWindow : Window, INotifyPropertyChanged
{
    private string currentMessage;

    public string CurrentMessage 
    {
        get
        {
            return currentMessage;
        }
        set
        {
            if ( currentMessage != value )
            {
                currentMessage = value;
                SetChanged("CurrentMessage");
            }
        }
    }
    
    public SplashWindow(string description) : base() 
    {
        // Starts empty so the getter returns a string while InitializeComponent runs; the
        // description assigned afterwards goes through the setter and notifies listeners.
        currentMessage = "";
        
        InitializeComponent();
        
        CurrentMessage = description;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    
    protected void SetChanged(string PropertyName) 
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
    }
}
