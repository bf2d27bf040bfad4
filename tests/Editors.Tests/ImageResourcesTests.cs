/*
 * Checks image paths and versioned view URIs against the built assemblies rather than against the
 * sources alone. The first test reads every project under build, together with the .props files in
 * its parts folder. It strips #if false blocks from each listed source file and collects
 * (assembly, path, where) triples through the regexes. Each path is normalized and looked up among
 * the keys of that assembly's .g.resources, read from the newest bin copy of its DLL and cached
 * per assembly. The second test compares the version in each /X;V…;component/ URI with the built
 * X.dll's metadata version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// Every image path that the built code names (the Res helpers' calls, pack URIs, relative URIs, window icons
    /// and the XAML's image sources) is a WPF resource of the assembly it names, read from the built assemblies.
    /// </summary>
    public class ImageResourcesTests
    {
        /// <summary>
        /// Image extensions shared by the URI patterns. The dot is escaped, so only a real
        /// extension ends a path.
        /// </summary>
        private const string Ext = @"\.(?:png|ico|jpg|jpeg|gif|bmp|ani|cur)";
        /// <summary>
        /// Matches one item element of a listing; only Compile, Page and ApplicationDefinition
        /// items are read, and their Include attribute is extracted afterwards.
        /// </summary>
        private static readonly Regex Item = new(@"<(?:Compile|Page|ApplicationDefinition)\s[^>]*>");
        /// <summary>
        /// Group 1 is the verbatim @ marker and group 2 the path, a literal with no braces so
        /// interpolated paths are skipped. At most one of these follows: group 3 a quoted assembly
        /// name, group 4 a null argument, or group 5 a member whose getter is looked up in the same
        /// file.
        /// </summary>
        private static readonly Regex ResCall = new(@"(?:LoadBmpPackedImage|GetBmpPackedImageUri)\(\s*(@?)""([^""{]+)""\s*(?:,\s*(?:@?""(\w+)""|(?:\(string\)\s*)?(null)|(?:this\.)?(\w+)))?\s*\)");
        private static readonly Regex Pack = new(@"""(?:pack://application:,,,)?/([A-Za-z][\w.]*)(?:;[^;/""]*)?;component/([^""]+?" + Ext + @")""", RegexOptions.IgnoreCase);
        /// <summary>
        /// A pack URI with no assembly part; its path is credited to the running program.
        /// </summary>
        private static readonly Regex AppPack = new(@"""pack://application:,,,(/[^;""]+?" + Ext + @")""", RegexOptions.IgnoreCase);
        private static readonly Regex RelativeUri = new(@"new Uri\(\s*@?""([^"";]+?" + Ext + @")""\s*,\s*UriKind\.Relative", RegexOptions.IgnoreCase);
        /// <summary>
        /// The quoted word argument is taken as an assembly name, and any first argument before it
        /// is skipped.
        /// </summary>
        private static readonly Regex WindowImage = new(@"SetWindowImage\((?:[^,()]+,\s*)?@?""(\w+)""\)");
        /// <summary>
        /// Any XAML attribute value that ends in an image extension and holds no brace, so markup
        /// extensions such as bindings are not taken.
        /// </summary>
        private static readonly Regex XamlImage = new(@"=\s*""([^""{]+?" + Ext + @")""", RegexOptions.IgnoreCase);

        [Fact]
        public void EveryImageTheCodeNamesIsAResourceOfTheNamedAssembly()
        {
            string root = FindRepoRoot();
            var references = new List<(string Assembly, string Path, string Where)>();
            foreach (string project in Directory.EnumerateFiles(Path.Combine(root, "build"), "*.csproj", SearchOption.AllDirectories))
            {
                string text = File.ReadAllText(project);
                string name = Regex.Match(text, "<AssemblyName>([^<]+)</AssemblyName>") is { Success: true } m ? m.Groups[1].Value : Path.GetFileNameWithoutExtension(project);
                // A relative or assembly-less pack URI names the running program: a program's own files run in it,
                // the libraries' files in the studio that hosts the editors.
                string application = text.Contains("<OutputType>WinExe</OutputType>") ? name : "Suite";
                string parts = Path.Combine(Path.GetDirectoryName(project), "parts");
                // Besides the project itself, .props files in a sibling parts folder list items
                // too, so both are scanned.
                var listings = new[] { project }.Concat(Directory.Exists(parts) ? Directory.GetFiles(parts, "*.props") : Array.Empty<string>());
                foreach (Match item in listings.SelectMany(f => Item.Matches(File.ReadAllText(f))))
                {
                    // Only items included by a $(RepoRoot)-relative path with no wildcard are
                    // read. Any other include yields an empty string and is skipped, as is a path
                    // whose file does not exist.
                    string include = Regex.Match(item.Value, @"Include=""\$\(RepoRoot\)([^""*]+)""").Groups[1].Value;
                    if (include.Length == 0 || !File.Exists(Path.Combine(root, include)))
                        continue;
                    // Code under #if false is not compiled, so its references are removed before
                    // matching; the lazy match stops at the first #endif.
                    string source = Regex.Replace(File.ReadAllText(Path.Combine(root, include)), @"#if false[\s\S]*?#endif", "");
                    if (include.EndsWith(".xaml"))
                    {
                        string link = Regex.Match(item.Value, @"Link=""([^""]+)""") is { Success: true } l ? l.Groups[1].Value : Path.GetFileName(include);
                        // Example: a Link of Views\Main.xaml gives /Views, and icons/a.png becomes
                        // /Views/icons/a.png. A page at the root gives /, which TrimEnd empties,
                        // so the value becomes /icons/a.png.
                        string folder = "/" + Path.GetDirectoryName(link.Replace('\\', '/')).Replace('\\', '/');
                        foreach (Match x in XamlImage.Matches(source))
                        {
                            string value = x.Groups[1].Value;
                            // Requoted because Pack expects the quotes around a C# literal.
                            Match pack = Pack.Match("\"" + value + "\"");
                            if (pack.Success)
                                references.Add((pack.Groups[1].Value, pack.Groups[2].Value, include));
                            else if (value.StartsWith("pack://application:,,,"))
                                references.Add((application, value.Substring("pack://application:,,,".Length), include));
                            else
                                references.Add((name, value.StartsWith("/") ? value : folder.TrimEnd('/') + "/" + value, include));
                        }
                        // XAML files are searched only for image attributes, not for the C#
                        // patterns below.
                        continue;
                    }
                    foreach (Match c in ResCall.Matches(source))
                    {
                        // A regular literal writes each backslash as two, so the escape is undone;
                        // a verbatim (@) literal is kept as written.
                        string path = c.Groups[1].Value == "@" ? c.Groups[2].Value : c.Groups[2].Value.Replace(@"\\", @"\");
                        // A member argument (this.DocDirectory) is the literal its getter in that file returns.
                        string member = c.Groups[5].Success ? Regex.Match(source, @"\b" + c.Groups[5].Value + @"\s*\{\s*get\s*\{\s*return\s+@?""(\w+)""").Groups[1].Value : null;
                        // An explicit null credits the running program, a quoted name that
                        // assembly, and a member its getter's literal. With no second argument,
                        // the path is credited to Suite.
                        references.Add((c.Groups[4].Success ? application : c.Groups[3].Success ? c.Groups[3].Value : member ?? "Suite", path, include));
                    }
                    foreach (Match p in Pack.Matches(source))
                        references.Add((p.Groups[1].Value, p.Groups[2].Value, include));
                    foreach (Match p in AppPack.Matches(source))
                        references.Add((application, p.Groups[1].Value, include));
                    foreach (Match r in RelativeUri.Matches(source))
                        references.Add((application, r.Groups[1].Value, include));
                    // Each SetWindowImage call is checked for the same fixed logo path in the
                    // assembly it names.
                    foreach (Match w in WindowImage.Matches(source))
                        references.Add((w.Groups[1].Value, "images/adisralogo-only.png", include));
                }
            }

            // Keyed case-insensitively, so differently cased spellings of one assembly share a
            // single read.
            var resources = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            // Paths are normalized to the lowercase key form before lookup, and Distinct folds the
            // same missing image named twice from one file.
            var missing = references
                .Where(r => !ResourcesOf(root, r.Assembly, resources).Contains(Normalize(r.Path)))
                .Select(r => $"{r.Assembly}: {r.Path} ({r.Where})")
                .Distinct()
                .ToList();

            // Guards the next assertion, which would pass on its own if the patterns or paths
            // matched nothing.
            Assert.True(references.Count > 100, "the image references were not found");
            Assert.True(missing.Count == 0, "missing image resources:\n" + string.Join("\n", missing));
        }

        private static readonly Regex VersionedUri = new(@"""/([A-Za-z][\w.]*);V([\d.]+);component/");

        /// <summary>
        /// WPF loads a "/X;V&lt;version&gt;;component/..." view only from an assembly X of that version: every such URI in
        /// the compiled sources names the version of the built X.dll.
        /// </summary>
        [Fact]
        public void EveryVersionedUriNamesTheVersionOfTheBuiltAssembly()
        {
            string root = FindRepoRoot();
            var uris = new List<(string Assembly, string Version, string Where)>();
            foreach (string listing in Directory.EnumerateFiles(Path.Combine(root, "build"), "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".csproj") || f.EndsWith(".props")))
                foreach (Match item in Item.Matches(File.ReadAllText(listing)))
                {
                    string include = Regex.Match(item.Value, @"Include=""\$\(RepoRoot\)([^""*]+\.cs)""").Groups[1].Value;
                    if (include.Length > 0 && File.Exists(Path.Combine(root, include)))
                        foreach (Match u in VersionedUri.Matches(File.ReadAllText(Path.Combine(root, include))))
                            uris.Add((u.Groups[1].Value, u.Groups[2].Value, include));
                }
            // Compared as strings, so the URI must spell every part the metadata version prints.
            // An assembly with no built DLL gives null and is listed.
            var wrong = uris.Where(u => VersionOf(root, u.Assembly) != u.Version)
                .Select(u => $"{u.Assembly} {VersionOf(root, u.Assembly)}: V{u.Version} ({u.Where})").Distinct().ToList();

            Assert.True(uris.Count > 5, "the versioned URIs were not found");
            Assert.True(wrong.Count == 0, "built versions that differ from the URIs':\n" + string.Join("\n", wrong));
        }

        /// <summary>The version of the newest built X.dll (null where none is built).</summary>
        private static string VersionOf(string root, string assembly)
        {
            // Copies outside a bin folder are ignored, and among several builds the most recently
            // written wins.
            string file = Directory.EnumerateFiles(Path.Combine(root, "build"), assembly + ".dll", SearchOption.AllDirectories)
                .Where(f => f.Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar))
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
            if (file == null)
                return null;
            using var pe = new PEReader(File.OpenRead(file));
            // Reads the version from metadata without loading the assembly into the test process.
            return pe.GetMetadataReader().GetAssemblyDefinition().Version.ToString();
        }

        /// <summary>The path as a WPF resource key: "/Icons/../images\X.png" → "images/x.png".</summary>
        private static string Normalize(string path)
        {
            var segments = new List<string>();
            // Example: /Icons/../images\X.png splits into Icons, .., images and X.png; the .. pops
            // Icons, leaving images/x.png. A .. with nothing before it is dropped.
            foreach (string segment in path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (segment == "..") { if (segments.Count > 0) segments.RemoveAt(segments.Count - 1); }
                else if (segment != ".") segments.Add(segment);
            }
            // Lowercased to match the keys ResourcesOf stores.
            return string.Join("/", segments).ToLowerInvariant();
        }

        /// <summary>The keys of the assembly's "X.g.resources" (empty for an assembly that is not built: the
        /// reference then fails, as it would at run time).</summary>
        private static HashSet<string> ResourcesOf(string root, string assembly, Dictionary<string, HashSet<string>> cache)
        {
            // Each assembly is read once per test, and an assembly with no DLL caches its empty
            // set too.
            if (cache.TryGetValue(assembly, out var keys))
                return keys;
            keys = new HashSet<string>();
            string file = Directory.EnumerateFiles(Path.Combine(root, "build"), assembly + ".dll", SearchOption.AllDirectories)
                .Where(f => f.Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar))
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
            if (file != null)
            {
                using var stream = File.OpenRead(file);
                using var pe = new PEReader(stream);
                MetadataReader metadata = pe.GetMetadataReader();
                foreach (ManifestResourceHandle handle in metadata.ManifestResources)
                {
                    ManifestResource resource = metadata.GetManifestResource(handle);
                    // Only the *.g.resources container holds the compiled images and pages, so
                    // other manifest resources are skipped.
                    if (!metadata.GetString(resource.Name).EndsWith(".g.resources"))
                        continue;
                    // Managed resources sit at the CLI header's resources directory, and each
                    // resource's Offset counts from its start.
                    PEMemoryBlock section = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress);
                    BlobReader reader = section.GetReader((int)resource.Offset, section.Length - (int)resource.Offset);
                    // Each embedded resource is prefixed by its 32-bit length, which is read first
                    // to take exactly its bytes.
                    byte[] bytes = reader.ReadBytes(reader.ReadInt32());
                    using var entries = new ResourceReader(new MemoryStream(bytes));
                    var e = entries.GetEnumerator();
                    while (e.MoveNext())
                        keys.Add(((string)e.Key).ToLowerInvariant());
                }
            }
            cache[assembly] = keys;
            return keys;
        }

        private static string FindRepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries' folder to the one holding All.sln; with no such
            // folder, dir ends as null before FullName is read.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "All.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
