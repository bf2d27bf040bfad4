using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Suite
{
    /// <summary>
    /// The loading of the window's view Main.xaml (compiled to main.baml). The elements it names are the fields of
    /// Main.LayoutElements.cs, so the code the markup compiler would generate for it (those fields again) is left out of the
    /// build; here each field takes the element (or the window's resource) of its name, and the handlers are hooked
    /// in code: ConnectLayoutEvents (Main.LayoutElements.cs) the layout's, BindCommands (Main.Commands.cs) the commands'.
    /// </summary>
    public partial class Main : IComponentConnector
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Suite;V5.0.0.0;component/main.xaml", UriKind.Relative));

            foreach (FieldInfo field in typeof(Main).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.IsInitOnly || !field.IsAssembly)
                    continue;
                object element = FindName(field.Name) ?? TryFindResource(field.Name);
                if (element != null && field.FieldType.IsInstanceOfType(element))
                    field.SetValue(this, element);
            }

            ConnectLayoutEvents();
            BindCommands();
            // The view's handlers that ConnectLayoutEvents does not hook: the application menu's About and Exit, the web
            // folder and splash image buttons (Web and Runtime groups), and the tag finder's search.
            ((MenuItem)FindName("AboutMenuItem")).Click += OnAboutClicked;
            ((MenuItem)FindName("ExitMenuItem")).Click += OnExitClicked;
            ((System.Windows.Controls.Primitives.ButtonBase)FindName("WebFolderButton")).Click += ConfigureWebFolder;
            ((System.Windows.Controls.Primitives.ButtonBase)FindName("SplashImageButton")).Click += ConfigureSplashImage;
            m_oTagFinder.EntryChanged += m_oTagFinder_EntryChanged;
        }

        void IComponentConnector.Connect(int connectionId, object target)
        {
            // The named elements are taken by name once the view is loaded (InitializeComponent).
        }
    }
}
