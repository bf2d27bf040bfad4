using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Logic;
using WPFHelpers.Compilers;

namespace Graphics
{
    /// <summary>
    /// GDocument's fields and helpers that its pieces use and none declares, written from those pieces.
    /// Saved members carry the names of their properties.
    /// </summary>
    public partial class GDocument
    {
        /// <summary>
        /// The name of the thread a screen's web page is generated on: no permissions or live bindings
        /// are set up there.
        /// </summary>
        public const string SAVE_HTML_THREAD_NAME = "SaveHTML";

        // The C# type a screen tag's variable gets in the web page's converted code.
        private const string ScreenTagDefaultName = "object";

        // The script members of each wrapper type, filled by GetTypeMembers and handed to the compiler.
        internal static Dictionary<Type, List<string>> m_dTypeMembers;

        private static LogicalFactory logicalFactory = new LogicalFactory();

        // GDocument.18.cs names the same factory so.
        private static ref LogicalFactory compilerScriptFactory => ref logicalFactory;

        // A literal index of a tag reference ("Tag[3]"), copied into the key as it stands.
        private static readonly Regex IndexLiteralRegex = new Regex("^\\s*\\d+\\s*$");

        [DataMember(Name = "IsUserObject")]
        private bool isUserObject;

        // The title of screens saved before it became an expression (moved into titleExpr on load).
        [DataMember(Name = "Title")]
        private string title;

        [DataMember(Name = "Guid")]
        private Guid guid;

        [DataMember(Name = "Locked")]
        private bool locked;

        [DataMember(Name = "SerialNumber")]
        private string serialNumber;

        [DataMember(Name = "Version")]
        private int version;

        [DataMember(Name = "TemplateSecurityItems")]
        private List<GTemplateSecurityItem> templateSecurityItems;

        [DataMember(Name = "Cache")]
        private GPropCache propCache;

        [DataMember(Name = "RuntimeViewObjectsOrder")]
        private List<string> runtimeViewOrder;

        // The objects of the screen (and of its groupings) by name.
        private Dictionary<string, IGraphicObject> objectsByName;

        private List<string> tagNames;
        private Dictionary<string, string> propertyValues;
        private List<string> nameList;
        private System.Windows.Media.ImageSource cachedBackground;

        // The names of the project's services, which a screen script calls as statements (read when
        // the compiler is built).
        private List<string> serviceNames;

        // The web page's converted code (GDocument.36.cs), and its two other names in SaveHTML.
        private CsToJsStructure csToJsObjects;
        private CsToJsStructure csToJsColumnObjects;
        private ref CsToJsStructure jsStructure => ref csToJsObjects;
        private ref CsToJsStructure columnScripts => ref csToJsColumnObjects;
        private static CsToJs csToJsCompiler;

        // What the web page generation builds up (SaveHTML; a tab reads its pages' parts).
        internal string bodyFormString;
        internal string headObjectsToLoad;
        internal string headObjectsConstructors;
        private Dictionary<string, string> htmlObjectNames;
        private bool usesTabs;
        private string processingObjectName;
        private Dictionary<string, string> scriptObjectNames = new Dictionary<string, string>();
        private List<string> serviceList;

        // Set while a paste hands objects whose names are to be made anew (InsertObjectToList).
        private bool validateNames;

        private bool isDisposing;
        private bool disposeInProgress;
        private bool isStopping;
        private bool compileActive;
        private bool actionsFlushed;
        private CancellationTokenSource cancellationSource;

        public Guid Guid { get { return guid; } set { guid = value; } }
        public bool Locked { get { return locked; } set { locked = value; } }
        public string SerialNumber { get { return serialNumber; } set { serialNumber = value; } }
        public List<GTemplateSecurityItem> TemplateSecurityItems { get { return templateSecurityItems; } set { templateSecurityItems = value; } }

        /// <summary>
        /// The user object this template document is shown in (set when the user object subscribes);
        /// its permissions apply to the template's scripts.
        /// </summary>
        public ConfigSuite.Security.IObjectSecurity TemplateSecurity { get; set; }

        /// <summary>
        /// The names of the screen's objects in the order the runtime view lays them out.
        /// </summary>
        public List<string> RuntimeViewObjectsOrder { get { return runtimeViewOrder; } set { runtimeViewOrder = value; } }

        /// <summary>
        /// True while the system images a system template brought with it are to be removed from the
        /// project (a template saved under another name, or closed).
        /// </summary>
        public bool NeedDeleteSystemImages { get; set; }

        /// <summary>
        /// The names of the project's services (see serviceNames).
        /// </summary>
        public List<string> ListOfObjectsImplants
        {
            get { return serviceNames; }
        }

        /// <summary>
        /// The names of the project's services the web page's scripts call, read once; CheckServices
        /// adds to it the calls ("theService.Name(") it writes for them, which ParseServiceScript
        /// turns into the page's service requests.
        /// </summary>
        public List<string> ServiceList
        {
            get { return serviceList ?? (serviceList = new List<string>(Paths.GetServiceNames() ?? new List<string>())); }
        }


        /// <summary>
        /// The file of the screen's background picture, in the project's images.
        /// </summary>
        private string PathBackgroundPicture
        {
            get { return System.IO.Path.Combine(Paths.ImagesPath, BackgroundPictureUri ?? ""); }
        }

        /// <summary>
        /// The web export's scanner states (FindTokenEnd).
        /// </summary>
        private enum ScanState
        {
            Normal,
            DoubleQuoted,
            SingleQuoted,
            Bracketed
        }

        /// <summary>
        /// The structures of the screen's C# code its web page rewrites (ParseDictionariesArraysOrLists).
        /// </summary>
        public enum EnumJSStructureTypes
        {
            Array,
            Dictionary,
            List
        }

        /// <summary>
        /// The predicates the pieces pass to FindIndex and Count.
        /// </summary>
        private static class PredicateCache
        {
            internal static class CharPredicates
            {
                // A user object among the screen's objects (its embedded net controls' sources).
                internal static readonly Predicate<IGraphicObject> MatchesGraphicObject = graphicObject => graphicObject is GUserObject;
                internal static readonly Func<char, bool> IsFirstCountedChar = c => c == ')';
                internal static readonly Func<char, bool> IsSecondCountedChar = c => c == '(';
            }
        }

        private static class DelegateCache
        {
            internal static class CharTests
            {
                internal static readonly Func<char, bool> IsClosingBracket = c => c == ')';
                internal static readonly Func<char, bool> IsOpeningBracket = c => c == '(';
                internal static readonly Func<char, bool> IsClosingParenthesis = c => c == ')';
                internal static readonly Func<char, bool> IsOpeningParenthesis = c => c == '(';
                internal static readonly Func<char, bool> IsListOpenDelimiter = c => c == '{';
                internal static readonly Func<char, bool> IsListCloseDelimiter = c => c == '}';
                internal static readonly Func<char, bool> IsOpenDelimiter = c => c == '[';
                internal static readonly Func<char, bool> IsCloseDelimiter = c => c == ']';
            }
        }

        #region IGDocumentWrapper

        /// <summary>
        /// The script object of the named object of the screen (or of one of its groupings), the one
        /// a screen's logic class holds in its fields; null for a name the screen does not hold.
        /// </summary>
        public IAbstractGObject getScriptGraphicObjectByName(string sName)
        {
            if (sName == null || objectsByName == null)
                return null;
            if (!objectsByName.TryGetValue(sName, out IGraphicObject graphicObject) || graphicObject == null)
                return null;
            return graphicObject.getScriptWrapperObject();
        }

        /// <summary>
        /// The window the screen is shown in.
        /// </summary>
        public IGWindow getWindow()
        {
            return hostWindow;
        }

        #endregion

        #region Object names

        /// <summary>
        /// Accepts an object's new name when no other object of the screen has it, it is not the
        /// screen's own name and it is no reserved word; the name map follows the rename.
        /// </summary>
        public bool isValidGraphicObjectName(GValidatedPropEdit property, IGraphicObject graphicObject)
        {
            string newName = property.NewValue ?? property.Text;
            if (string.IsNullOrEmpty(newName))
                return false;

            if (objectsByName != null && objectsByName.TryGetValue(newName, out IGraphicObject holder) && holder != graphicObject)
                return false;
            if (!Helpers.NamingHelper.CanUseTagName(Name, newName))
                return false;
            if (!new ReservedWords().IsValid(newName, false))
                return false;

            if (objectsByName != null && graphicObject != null)
            {
                string oldName = property.Text;
                if (oldName != null && oldName != newName && objectsByName.TryGetValue(oldName, out IGraphicObject old) && old == graphicObject)
                    objectsByName.Remove(oldName);
                objectsByName[newName] = graphicObject;
            }
            return true;
        }

        /// <summary>
        /// A name for a new object: its prefix and the first number no object of the screen (nor,
        /// for a grouping, one of its children) is named by.
        /// </summary>
        public string getNewNameForGraphicObject(string namePrefix, object owner)
        {
            var taken = new HashSet<string>(objectsByName?.Keys ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            if (graphicObjects != null)
                foreach (IGraphicObject graphicObject in graphicObjects)
                    if (graphicObject?.Name?.Text != null)
                        taken.Add(graphicObject.Name.Text);
            if (owner is GGrouping grouping && grouping.Children != null)
                foreach (IGraphicObject child in grouping.Children)
                    if (child?.Name?.Text != null)
                        taken.Add(child.Name.Text);

            string prefix = string.IsNullOrEmpty(namePrefix) ? "Object" : namePrefix;
            int number = 1;
            while (taken.Contains(prefix + number))
                number++;
            return prefix + number;
        }

        /// <summary>
        /// Adds an object's name to the runtime view's order, once.
        /// </summary>
        public void FillObjectList(string objectName)
        {
            if (runtimeViewOrder == null)
                runtimeViewOrder = new List<string>();
            if (!string.IsNullOrEmpty(objectName) && !runtimeViewOrder.Contains(objectName))
                runtimeViewOrder.Add(objectName);
        }

        /// <summary>
        /// Adds the hot keys of the screen's objects to a window's table (GRuntimeView).
        /// </summary>
        public void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            if (graphicObjects == null)
                return;
            foreach (IGraphicObject graphicObject in graphicObjects)
                graphicObject?.GetRegisteredHotKeys(registeredHotKeys);
        }

        /// <summary>
        /// Takes the hot keys of the screen's objects out of a window's table again.
        /// </summary>
        public void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            if (graphicObjects == null)
                return;
            foreach (IGraphicObject graphicObject in graphicObjects)
                graphicObject?.RemoveRegisteredHotKeys(registeredHotKeys);
        }

        #endregion

        #region Compile and dispose

        /// <summary>
        /// Starts the compile of the screen's logic when the screen is saved: the compiler is built
        /// anew and compiles on a worker thread (CompileAndLogErrors); the save waits only until the
        /// compiler has built its code.
        /// </summary>
        private void StartAsyncWork()
        {
            compileActive = true;
            BuildLogicCompiler();
            var worker = new Thread(CompileAndLogErrors) { IsBackground = true, Name = "Compile " + Name };
            worker.Start();
        }

        /// <summary>
        /// Finishes a dispose that left the compiler to the compile running then.
        /// </summary>
        private void CompleteDisposal()
        {
            CleanupCompilation();
        }

        /// <summary>
        /// Releases the screen's compiler.
        /// </summary>
        private void CleanupCompilation()
        {
            if (logicalCompiler == null)
                return;
            logicalCompiler.Dispose();
            logicalCompiler = null;
        }

        /// <summary>
        /// The install folder of the system images a system template brings with it:
        /// "System Images\Templates\" and the template's name under "System Templates".
        /// </summary>
        public string GetSystemImagesTemplateInstallPath()
        {
            string fullName = FullNameDocument;
            if (string.IsNullOrEmpty(fullName))
                return null;
            string prefix = Paths.DOC_DIRECTORY_SYSTEMTEMPLATES + "\\";
            if (fullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                fullName = fullName.Substring(prefix.Length);
            return System.IO.Path.Combine(Paths.SystemImagesTemplateInstallPath, fullName);
        }

        // The screen's background is a brush of the document; nothing animates it once the document
        // is released.
        private void DisposeBackgroundAnimator()
        {
            if (background is System.Windows.Media.ImageBrush imageBrush && !imageBrush.IsFrozen)
                imageBrush.ImageSource = null;
        }

        #endregion

        #region Language

        /// <summary>
        /// Shows the screen's objects in the language now chosen.
        /// </summary>
        private void ApplyLanguage()
        {
            if (graphicObjects == null)
                return;
            foreach (IGraphicObject graphicObject in graphicObjects.ToList())
                graphicObject?.UpdateLanguageChanged();
        }

        #endregion

        #region Web page

        // The object being turned into the web page, named in the export's error log.
        private void SetProcessingObjectName(string objectName)
        {
            processingObjectName = objectName;
        }

        /// <summary>
        /// Brings the language expressions of the screen's objects up to date before their page code
        /// is read.
        /// </summary>
        private void PrepareHTMLGeneration()
        {
            HasError = false;
            if (graphicObjects == null)
                return;
            foreach (IGraphicObject graphicObject in graphicObjects)
                graphicObject?.UpdateLanguageExpression();
        }

        // The web runtime that reads the page's viewer tags is not in the sources: the page's
        // references to them are kept as the scripts wrote them.
        private string ReplaceViewerTagsReferences(string script)
        {
            return script;
        }

        /// <summary>
        /// A service run as a statement ("Pump;", as ReplaceRunServiceCalls finds it in the runtime's
        /// code) becomes a call of the page's service object ("theService.Pump();"); the call's
        /// opening is added to the list for ParseServiceScript.
        /// </summary>
        private string CheckServices(string code, List<string> services)
        {
            if (string.IsNullOrEmpty(code) || services == null)
                return code;
            foreach (string service in services.ToList())
            {
                if (string.IsNullOrEmpty(service) || service.StartsWith("theService."))
                    continue;
                string statement = "(^|[\\s;])" + Regex.Escape(service) + "\\s*;";
                if (!Regex.IsMatch(code, statement))
                    continue;
                code = Regex.Replace(code, statement, "$1theService." + service + "();");
                string call = "theService." + service + "(";
                if (!services.Contains(call))
                    services.Add(call);
            }
            return code;
        }

        // A group screen's screen switch with tags, SetScreen(screen, tag) or SetScreen(screen,
        // screenTag, tag) (057's SVGraphics), becomes the page's SetScreen(frame, page, tags): the
        // tags travel as "screen<sep>screenTag<sep>tag" (GGroupScreen's page script).
        private static readonly Regex SetScreenWithTagsCall = new Regex("\\b(\\w+)\\.SetScreen\\(([^,()]+),([^,()]+)(?:,([^,()]+))?\\)");

        private string parseSetScreenWithTags(string code)
        {
            if (string.IsNullOrEmpty(code))
                return code;
            return SetScreenWithTagsCall.Replace(code, match =>
            {
                string screen = match.Groups[2].Value.Trim();
                string screenTag = match.Groups[4].Success ? match.Groups[3].Value.Trim() : "\"_default_\"";
                string tag = match.Groups[4].Success ? match.Groups[4].Value.Trim() : match.Groups[3].Value.Trim();
                return string.Format("SetScreen('{0}', apiLocation + {1} + '.html', {1} + screenTagSeparator + {2} + screenTagSeparator + {3})",
                    match.Groups[1].Value, screen, screenTag, tag);
            });
        }

        // A group screen's plain screen switch, SetScreen(screen), becomes the page's
        // SetScreen(frame, page, '').
        private static readonly Regex SetScreenCall = new Regex("\\b(\\w+)\\.SetScreen\\(([^,()]+)\\)");

        private string parseSetScreenFunction(string code)
        {
            if (string.IsNullOrEmpty(code))
                return code;
            return SetScreenCall.Replace(code, match => string.Format("SetScreen('{0}', apiLocation + {1} + '.html', '')",
                match.Groups[1].Value, match.Groups[2].Value.Trim()));
        }

        // The list controls' markup is written complete by the controls themselves (HTMLBodyCode).
        private string FixListControlHtml(string html, string objectName)
        {
            return html;
        }

        #endregion
    }
}
