using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
// members <file list>: per member of each type declaration: file \t type \t key \t startline \t endline \t chars \t access
// namespace-level delegates and enums, and non-partial classes/structs/interfaces are listed as members of "ns:<namespace>".
public static class Members
{
    public static void Run(string listFile)
    {
        foreach (var f in File.ReadAllLines(listFile).Where(l => l.Length > 0))
        {
            var text = File.ReadAllText(f);
            var tree = CSharpSyntaxTree.ParseText(text, path: f);
            var root = tree.GetRoot();
            foreach (var m in root.DescendantNodes().OfType<MemberDeclarationSyntax>())
            {
                if (m is BaseNamespaceDeclarationSyntax) continue;
                var parentType = m.Parent as TypeDeclarationSyntax;
                string full;
                if (parentType != null)
                {
                    var tname = string.Join(".", parentType.AncestorsAndSelf().OfType<BaseTypeDeclarationSyntax>().Reverse().Select(t => t.Identifier.Text + (t is TypeDeclarationSyntax tt && tt.TypeParameterList != null ? "`" + tt.TypeParameterList.Parameters.Count : "")));
                    full = Ns(parentType) + "." + tname;
                }
                else if (m.Parent is BaseNamespaceDeclarationSyntax || m.Parent is CompilationUnitSyntax)
                {
                    if (m is TypeDeclarationSyntax td && td.Modifiers.Any(x => x.Text == "partial")) continue;
                    full = "ns:" + Ns(m);
                }
                else continue;
                foreach (var key in Keys(m))
                {
                    var (a, b) = Lines(m, text, tree);
                    var acc = m.Modifiers.Any(x => x.Text == "public" || x.Text == "protected" || x.Text == "internal") || m.Parent is InterfaceDeclarationSyntax ? "pub" : (m is BaseTypeDeclarationSyntax || m is DelegateDeclarationSyntax) ? "type" : "priv";
                    if (m is MethodDeclarationSyntax md && md.ExplicitInterfaceSpecifier != null || m is PropertyDeclarationSyntax pd && pd.ExplicitInterfaceSpecifier != null) acc = "pub";
                    if (m.Modifiers.Any(x => x.Text == "override")) acc = "pub";
                    Console.WriteLine($"{f}\t{full}\t{key}\t{a}\t{b}\t{m.Span.Length}\t{acc}");
                }
            }
        }
    }
    static string Ns(SyntaxNode n) => n.Ancestors().OfType<BaseNamespaceDeclarationSyntax>().FirstOrDefault()?.Name.ToString() ?? "";
    static (int, int) Lines(MemberDeclarationSyntax m, string text, SyntaxTree tree)
    {
        // start: after the last directive or blank line of the leading trivia, so comments and attributes go with the member
        int start = m.SpanStart;
        var lead = m.GetLeadingTrivia();
        foreach (var t in lead.Reverse())
        {
            if (t.IsDirective || t.IsKind(SyntaxKind.DisabledTextTrivia)) break;
            if (t.IsKind(SyntaxKind.SingleLineCommentTrivia) || t.IsKind(SyntaxKind.MultiLineCommentTrivia) || t.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) || t.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia)) start = t.SpanStart;
            else if (t.IsKind(SyntaxKind.EndOfLineTrivia) || t.IsKind(SyntaxKind.WhitespaceTrivia)) continue;
            else break;
        }
        var a = tree.GetLineSpan(new Microsoft.CodeAnalysis.Text.TextSpan(start, 0)).StartLinePosition.Line + 1;
        var b = tree.GetLineSpan(m.Span).EndLinePosition.Line + 1;
        return (a, b);
    }
    static string N(string t) { var s = System.Text.RegularExpressions.Regex.Replace(t.Replace(" ", "").Replace("?", ""), @"\b\w+\.", ""); foreach (var (a, b) in new[] { ("String", "string"), ("Int32", "int"), ("Boolean", "bool"), ("Object", "object"), ("Double", "double"), ("Int64", "long"), ("Single", "float") }) s = System.Text.RegularExpressions.Regex.Replace(s, @"\b" + a + @"\b", b); return s; }
    static string P(BaseParameterListSyntax p) => "(" + string.Join(",", p.Parameters.Select(x => (x.Modifiers.Any(mm => mm.Text == "ref" || mm.Text == "out") ? "ref " : "") + N(x.Type?.ToString() ?? ""))) + ")";
    static IEnumerable<string> Keys(MemberDeclarationSyntax m)
    {
        switch (m)
        {
            case MethodDeclarationSyntax md: yield return (md.ExplicitInterfaceSpecifier != null ? md.ExplicitInterfaceSpecifier.Name.ToString().Split('.').Last() + "." : "") + md.Identifier.Text + (md.TypeParameterList?.Parameters.Count > 0 ? "`" + md.TypeParameterList.Parameters.Count : "") + P(md.ParameterList); break;
            case ConstructorDeclarationSyntax cd: yield return (cd.Modifiers.Any(x => x.Text == "static") ? ".cctor" : ".ctor") + P(cd.ParameterList); break;
            case DestructorDeclarationSyntax: yield return "~dtor"; break;
            case PropertyDeclarationSyntax pd: yield return (pd.ExplicitInterfaceSpecifier != null ? pd.ExplicitInterfaceSpecifier.Name.ToString().Split('.').Last() + "." : "") + pd.Identifier.Text; break;
            case IndexerDeclarationSyntax id: yield return "this" + P(id.ParameterList); break;
            case EventDeclarationSyntax ed: yield return (ed.ExplicitInterfaceSpecifier != null ? ed.ExplicitInterfaceSpecifier.Name.ToString().Split('.').Last() + "." : "") + ed.Identifier.Text; break;
            case BaseFieldDeclarationSyntax fd: yield return string.Join(",", fd.Declaration.Variables.Select(v => v.Identifier.Text)); break;
            case OperatorDeclarationSyntax od: yield return "op_" + od.OperatorToken.Text + P(od.ParameterList); break;
            case ConversionOperatorDeclarationSyntax co: yield return "conv_" + co.Type + P(co.ParameterList); break;
            case DelegateDeclarationSyntax dd: yield return "delegate " + dd.Identifier.Text + (dd.TypeParameterList != null ? "`" + dd.TypeParameterList.Parameters.Count : ""); break;
            case EnumDeclarationSyntax en: yield return "enum " + en.Identifier.Text; break;
            case BaseTypeDeclarationSyntax bt: yield return "type " + bt.Identifier.Text + (bt is TypeDeclarationSyntax tt && tt.TypeParameterList != null ? "`" + tt.TypeParameterList.Parameters.Count : ""); break;
            default: yield return "?" + m.Kind(); break;
        }
    }
}
