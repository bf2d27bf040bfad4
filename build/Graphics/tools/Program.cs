using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
if (args[0] == "members") { Members.Run(args[1]); return; }
// usage: diag <rsp file> <basedir>  : prints every error diagnostic (declaration and method bodies)
var lines = File.ReadAllLines(args[0]).Where(l => l.Length > 0).ToArray();
var parsed = CSharpCommandLineParser.Default.Parse(lines, args[1], null, null);
var trees = parsed.SourceFiles.AsParallel().Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f.Path), parsed.ParseOptions, f.Path)).ToList();
var refs = parsed.MetadataReferences.Select(r => (MetadataReference)MetadataReference.CreateFromFile(r.Reference)).ToList();
var comp = CSharpCompilation.Create("Graphics", trees, refs, parsed.CompilationOptions);
foreach (var d in comp.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error))
{
    var p = d.Location.GetLineSpan();
    Console.WriteLine($"{p.Path}({p.StartLinePosition.Line + 1},{p.StartLinePosition.Character + 1}): error {d.Id}: {d.GetMessage()}");
}
