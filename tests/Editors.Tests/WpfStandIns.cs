using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Editors.Tests
{
    /// <summary>
    /// Test helper: WPF's assemblies do not run on Linux, yet the runtime loads some of their types
    /// to lay out an editor's classes (a document's override of BrowseItem(Window, ...), a view's base
    /// ScrollViewer met while a method that calls the view is compiled, every method signature of a
    /// document's class that DataContractSerializer reads to save or open it), even where the path
    /// under test never uses them. When such an assembly is asked for, an empty class or interface of each
    /// name listed here is compiled into an assembly of that name (ListCollectionView with the members
    /// PHIObservableCollectionWpf's Add names, so that method compiles; none of them runs here). With
    /// MouseButtonEventHandler and the message box enums a document's XML save and open run here too:
    /// DataContractSerializer reads every method signature of the document's classes, and Open's error
    /// path calls CustomMessageBox.Show(..., MessageBoxButton, MessageBoxImage).
    /// </summary>
    internal static class WpfStandIns
    {
        private static readonly Dictionary<string, string> Sources = new Dictionary<string, string>
        {
            ["PresentationFramework"] =
                // 009's tag data source (GPropEditTag) keeps a Thickness field, laid out when a matrix grid's is made.
                "namespace System.Windows { public class Window { } public struct Thickness { }" +
                " public class Application { public static Application Current => null; public Window MainWindow => null; }" +
                " public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 } }" +
                "namespace System.Windows.Controls { public class ScrollViewer { }" +
                " public class ValidationResult { public ValidationResult(bool isValid, object errorContent) { } }" +
                " public abstract class ValidationRule { public abstract ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo); } }" +
                "namespace System.Windows.Documents { public class Block { } }" +
                "namespace System.Windows.Data { public class CollectionView { public void Refresh() { } }" +
                " public class ListCollectionView : CollectionView { public bool IsAddingNew => false; public bool IsEditingItem => false; public void CommitEdit() { } }" +
                // 087's converters (086's writeTag converts a written number with ExponentialToDoubleConverter).
                " public interface IValueConverter { object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture);" +
                "  object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture); } }" +
                "namespace Microsoft.Win32 { public class SaveFileDialog { } }" +
                "namespace System.Windows { public enum MessageBoxButton { OK } public enum MessageBoxImage { None } }",
            ["PresentationCore"] =
                "namespace System.Windows { public enum Visibility { Visible, Hidden, Collapsed } }" +
                "namespace System.Windows.Input { public class MouseButtonEventHandler { } }" +
                "namespace System.Windows.Media.Imaging { public class BitmapImage { } }" +
                // 038's OPCDADocument paints its text black (the OPC DA client engine's tests create one); 003's
                // data grid configuration keeps white and dodger blue as its default selected-cell brushes.
                "namespace System.Windows.Media { public abstract class Brush { } public sealed class SolidColorBrush : Brush { }" +
                " public static class Brushes { public static SolidColorBrush Black => new SolidColorBrush();" +
                " public static SolidColorBrush White => new SolidColorBrush(); public static SolidColorBrush DodgerBlue => new SolidColorBrush(); } }",
            // 045's rule documents keep their blocks' positions and sizes (Nullable<Point>, Nullable<Size> fields). The
            // runtime ships a WindowsBase 4.0.0.0 of its own, so the default context takes no other: this one has its own.
            ["WindowsBase"] =
                "[assembly: System.Reflection.AssemblyVersion(\"10.0.0.0\")]" +
                "namespace System.Windows { public struct Point { public double X { get; set; } public double Y { get; set; } }" +
                " public struct Size { public double Width { get; set; } public double Height { get; set; } } }",
            ["System.Xaml"] =
                "namespace System.Windows.Markup { public interface IComponentConnector { void Connect(int connectionId, object target); void InitializeComponent(); } }",
            // 037's MibTreeBuilder fills a WinForms tree: a tree view and nodes that hold their children.
            ["System.Windows.Forms"] =
                "namespace System.Windows.Forms {" +
                " public class TreeNodeCollection { private readonly System.Collections.Generic.List<TreeNode> items = new System.Collections.Generic.List<TreeNode>();" +
                "  public int Count => items.Count; public virtual TreeNode this[int index] { get => items[index]; set => items[index] = value; }" +
                "  public virtual int Add(TreeNode node) { items.Add(node); return items.Count - 1; } public virtual void Clear() => items.Clear();" +
                "  public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator(); }" +
                " public class TreeNode { public TreeNode(string text) { Text = text; } public string Text { get; set; } public TreeNodeCollection Nodes { get; } = new TreeNodeCollection(); }" +
                " public class TreeView { public TreeNodeCollection Nodes { get; } = new TreeNodeCollection(); public void BeginUpdate() { } public void EndUpdate() { } }" +
                // 083's OPC DA wrapper binds its data to a form (none: it passes null).
                " public class Form { } }",
        };

        [ModuleInitializer]
        internal static void Register()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) =>
                Sources.TryGetValue(name.Name, out string source) ? Compile(name.Name, source) : null;
        }

        private static readonly object compiling = new object();

        private static Assembly Compile(string assemblyName, string source)
        {
            // Tests of several classes run at once and may ask for the same assembly together: one compiles it.
            lock (compiling)
                return CompileOnce(assemblyName, source);
        }

        private static Assembly CompileOnce(string assemblyName, string source)
        {
            // Asked again from another load context (a library loaded by file): the one already made.
            Assembly made = AssemblyLoadContext.Default.Assemblies.FirstOrDefault(a => a.GetName().Name == assemblyName);
            if (made != null)
                return made;
            string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
            var references = new[] { "System.Private.CoreLib.dll", "System.Runtime.dll" }
                .Select(file => MetadataReference.CreateFromFile(Path.Combine(runtime, file)));
            CSharpCompilation compilation = CSharpCompilation.Create(assemblyName,
                new[] { CSharpSyntaxTree.ParseText(source) }, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var image = new MemoryStream();
            var result = compilation.Emit(image);
            if (!result.Success)
                throw new InvalidOperationException(string.Join(Environment.NewLine, result.Diagnostics));
            image.Position = 0;
            return (assemblyName == "WindowsBase" ? new AssemblyLoadContext(assemblyName) : AssemblyLoadContext.Default).LoadFromStream(image);
        }
    }
}
