using System.Reflection;

// The version the view's resource URI names (/OPCHDAClientEditor;V4.1.5.0;component/opchdaview.xaml).
[assembly: AssemblyVersion("4.1.5.0")]
