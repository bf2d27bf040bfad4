using System.Reflection;

// The version the views' resource URIs name (/Editors;V4.1.5.0;component/controls/tagsgrid.xaml).
[assembly: AssemblyVersion("4.1.5.0")]
