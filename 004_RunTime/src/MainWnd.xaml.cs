namespace RunTime
{
    /// <summary>
    /// The runtime's hidden main window (MainWnd.xaml).
    /// </summary>
    public partial class MainWnd : System.Windows.Window
    {
        public MainWnd()
        {
            InitializeComponent();
        }
    }
}
