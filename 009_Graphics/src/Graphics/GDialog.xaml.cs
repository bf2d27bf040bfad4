using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Editors;
using Editors.Controls.Validation;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Adorners;
using Kernel.Exceptions;
using Kernel.Messages;
using System.Windows.Shapes;
using System.Windows.Documents;
using Kernel;
using ConfigSuite.Security;
using System.Threading;
using static Graphics.Objects.CacheFunctions.CacheManager;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Compilers;

namespace Graphics
{
    [DataContract(Name = "GViewElement", Namespace = "Graphics")]
    public partial class GViewElement : AbstractPropertyContainer, IGraphicObject, ISelectable, ICloneable, IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IReferencedObject, IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp
    {
        #region Attributes

        [DataMember(Name = "Caption")]
        private GText caption;
        [DataMember(Name = "Size")]
        private GSize size;
        [DataMember(Name = "Location")]
        private GLocation location;
        private Label component;
        [DataMember(Name = "OnOpen")]
        private GLogic onOpen;
        [DataMember(Name = "OnWhile")]
        private GLogic onWhile;
        [DataMember(Name = "OnClose")]
        private GLogic onClose;
        [DataMember(Name = "Validated")]
        private bool validated;
        private DispatcherTimer whileTimer;
        private GValidatedPropEdit name;
#if false // repeat of GViewElement.cs
        protected IGraphicSecurity m_ParentSecurity;
#endif
        private IDocumentLogic compiledObject;
#if false // repeat of GViewElement.cs
        protected IEngine _engine;
#endif
        private List<string> expandedPropertiesCategories;
        private bool disposed;

        #endregion

#if false // repeat of GViewElement.cs
        public GViewElement()
        {
            caption = new GText();
            size = new GSize();
            location = new GLocation();
            name = new GValidatedPropEdit();
            expandedPropertiesCategories = new List<string>() { StringTable.Category_Info };
            caption.RegisterOnPropertyChanged(ProcessPropertyChanged);
        }

        [Browsable(false)]
        public bool Validated
        {
            get { return validated; }
            set { validated = value; }
        }

        public void LoadContainer()
        {
            // When this runs on the HTML export thread, the containers of the size and location
            // tags are not reattached.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            size._HeightTag.Container = this;
            size._WidthTag.Container = this;
            location._LeftTag.Container = this;
            location._TopTag.Container = this;
            caption.LoadContainer(this);
        }

        public void CleanContainer()
        {
            size._HeightTag.Container = null;
            size._WidthTag.Container = null;
            location._LeftTag.Container = null;
            location._TopTag.Container = null;
            caption.CleanContainer();
        }

        public void GRuntimeView_OnClose()
        {
            if (whileTimer != null)
            {
                whileTimer.Stop();
                whileTimer = null;
            }

            // The repeating timer is stopped before the close script runs, so no further tick
            // fires during or after closing.
            if (OnClose.LogicalUnit == null)
                return;

            // The unit is subscribed on first use, because the close script may never have run
            // before.
            if (!OnClose.LogicalUnit.IsSubscribed)
                OnClose.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(OnClose.LogicalUnit), true);
            OnClose.LogicalUnit.Execute(new object[] { OnClose.LogicalUnit });
        }

        public void UpdateLanguageExpression()
        {
            if (!LanguageHelper.IsLanguageEnabled)
                return;

            LanguageHelper.UpdateLanguageDictionary(ParentDocument.Title.Expr);
        }

        public void UpdateLanguageChanged()
        {
        }

        public void PreSerialization()
        {
        }
#endif

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Scripts with empty code are set to null so they are not written out. The OnOpen,
            // OnWhile and OnClose getters recreate them as empty scripts on demand.
            CheckSave(ref onOpen);
            CheckSave(ref onWhile);
            CheckSave(ref onClose);
        }

#if false // repeat of GViewElement.cs
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // After deserialization, each stored script is enabled, given this element as its
            // container and hooked to change notifications. Scripts that were dropped as empty
            // stay null.
            InitLogic(onOpen);
            if (onOpen != null)
            {
                onOpen.IsEnabled = true;
                onOpen.RegisterOnPropertyChanged(ProcessPropertyChanged);
                onOpen.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            InitLogic(onWhile);
            if (onWhile != null)
            {
                onWhile.IsEnabled = true;
                onWhile.RegisterOnPropertyChanged(ProcessPropertyChanged);
                onWhile.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            InitLogic(onClose);
            if (onClose != null)
            {
                onClose.IsEnabled = true;
                onClose.RegisterOnPropertyChanged(ProcessPropertyChanged);
                onClose.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // Size and location are recreated if the stored data had none, so later code can rely
            // on them being non-null.
            if (size == null)
                size = new GSize();
            if (location == null)
                location = new GLocation();
        }

        protected void CheckSave(ref GLogic l)
        {
            if (l == null)
                return;

            if (l.Code.Length == 0)
                l = null;
        }

        public void InitLogic(GLogic l)
        {
            if (l == null)
                return;

            l.Container = this;
        }

        public bool DisplayTags_AcceptExpressionValueEvent(GExpr property, string propertyName, string newValue, ref string m_sError, bool showMessageBox = true)
        {
            double value = 0d;
            string text = newValue;
            try
            {
                // A valid tag reference skips all checks below and falls through to success. Only
                // text that is not a tag is checked as a plain number or as an expression.
                if (!TagsValidationRules.ValidateTag(text, true))
                {
                    // A numeric value is checked only for Height or Width, matched by reference or
                    // by name. Any other numeric property is accepted.
                    if (double.TryParse(text, out value))
                    {
                        double maxSize = 0d;
                        if (ReferenceEquals(property, Size._HeightTag) || propertyName == "Height")
                            return ValidateHeight(Size.Height, ref maxSize, value, ref m_sError);
                        if (ReferenceEquals(property, Size._WidthTag) || propertyName == "Width")
                            return ValidateWidth(Size.Width, ref maxSize, value, ref m_sError);
                    }
                    else
                    {
                        // Text with neither "#" nor "@" is neither a number nor an expression, so
                        // it is rejected with the generic message.
                        if (text.Contains("#") || text.Contains("@"))
                        {
                            // Text starting with "#" is checked as a screen tag against the parent
                            // document's screen tag table. Any other text with "@" or "#" is
                            // checked as a script.
                            m_sError = "";
                            if (text.StartsWith("#"))
                                m_sError = GetScreenTagError(text);
                            else if (!TagsValidationRules.ValScript(text, true, showMessageBox, true))
                                m_sError = string.Format(StringTable.TagException_Exception, newValue);
                        }
                        else
                        {
                            m_sError = string.Format(StringTable.Expression_or_double_error, propertyName);
                        }

                        if (!string.IsNullOrEmpty(m_sError))
                        {
                            Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : Name.Text));
                            return false;
                        }
                    }
                }
            }
            catch (InvalidTagSyntaxException ex)
            {
                m_sError = ex.Message;
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(m_sError, ParentDocument.FullNameDocument, null, ParentDocument.Path, ex, ParentDocument.GetEditorReference()));
                return false;
            }

            // The error text is cleared on every accepted path, so a message from an earlier call
            // is not left behind.
            m_sError = "";
            return true;
        }
#endif

        private bool ValidateWidth(GValidatedPropEditDouble property, ref double maxWidth, double? value, ref string error)
        {
            maxWidth = 0d;
            GDocument document = ParentDocument;
            // The loop starts at index 1, so Items[0] is never compared. Only items wider than the
            // proposed value count, and the widest of them sets maxWidth.
            for (int i = 1; i < document.Items.Count; i++)
            {
                double itemWidth = document.Items[i].Size._Width;
                if (itemWidth > value && itemWidth > maxWidth)
                    maxWidth = itemWidth;
            }

            // The window may not be narrower than a third of the widest such item, rounded up. For
            // example, maxWidth 100 gives 100 % 3 = 1, so minimum = 33 + 1 = 34. maxWidth 99 gives
            // exactly 33.
            if (value < maxWidth / 3d)
            {
                int minimum;
                if (maxWidth % 3d == 0d)
                    minimum = (int)maxWidth / 3;
                else
                    minimum = (int)maxWidth / 3 + 1;
                error = string.Format(StringTable.InvalidGraphicWindowWidthException_Number, minimum);
                return false;
            }

            error = "";
            return true;
        }

        private bool ValidateHeight(GValidatedPropEditDouble property, ref double maxHeight, double? value, ref string error)
        {
            maxHeight = 0d;
            GDocument document = ParentDocument;
            for (int i = 1; i < document.Items.Count; i++)
            {
                double itemHeight = document.Items[i].Size._Height;
                if (itemHeight > value && itemHeight > maxHeight)
                    maxHeight = itemHeight;
            }

            // This follows the same rule as ValidateWidth, applied to height. For example,
            // maxHeight 250 gives minimum 84.
            if (value < maxHeight / 3d)
            {
                int minimum;
                if (maxHeight % 3d == 0d)
                    minimum = (int)maxHeight / 3;
                else
                    minimum = (int)maxHeight / 3 + 1;
                error = string.Format(StringTable.InvalidGraphicWindowHeightException_Number, minimum);
                return false;
            }

            error = "";
            return true;
        }

        private string GetScreenTagError(string expression)
        {
            if (!expression.TrimStart().StartsWith("#"))
                return null;

            // If the tag is not in the document's table, the enumerator gets an empty value.
            string screenTagValue = "";
            string tagName = expression;
            // The base tag name is the text after "#" and before the first "." or "[". For
            // example, "#Tag.Field[2]" looks up "Tag".
            if (tagName.StartsWith("#"))
                tagName = tagName.Remove(0, 1);
            if (tagName.Contains('.'))
                tagName = tagName.Substring(0, tagName.IndexOf('.'));
            if (tagName.Contains('['))
                tagName = tagName.Substring(0, tagName.IndexOf('['));

            if (ParentDocument != null && ParentDocument.ScreenTags.Dic.ContainsKey(tagName))
                screenTagValue = ParentDocument.ScreenTags.Dic[tagName];

            string text = expression;
            // All trailing semicolons are stripped before the expression is enumerated.
            while (text.EndsWith(";"))
                text = text.Remove(text.Length - 1, 1);

            ScreenTagEnumerator enumerator = new ScreenTagEnumerator(text, screenTagValue, false);
            try
            {
                // Only the first enumerated element is checked. An expression that yields no
                // element is reported as a screen tag error.
                if (enumerator.MoveNext())
                {
                    if (!enumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
                        return string.Concat(expression, StringTable.tpErrorTagScrenTag);

                    KeyValuePair<EnumTagStringErrors, string> errorCode = enumerator.Current.ErrorCode;
                    if (errorCode.Key != EnumTagStringErrors.None)
                        return string.Format("{0} - {1}", errorCode.Value, errorCode.Key);
                    return "";
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return string.Concat(expression, StringTable.tpErrorTagScrenTag);
        }

#if false // repeat of GViewElement.cs
        public GLogic OnOpen
        {
            // RetrieveLogic rewrites FunctionName on every access. ProcessPropertyChanged and
            // ProcessPropertyChanging rely on that name containing "OnOpen", "OnWhile" or
            // "OnClose".
            get { return RetrieveLogic(ref onOpen, "OnOpen"); }
            set { onOpen = value; }
        }

        public GLogic OnWhile
        {
            get { return RetrieveLogic(ref onWhile, "OnWhile"); }
            set { onWhile = value; }
        }

        public GLogic OnClose
        {
            get { return RetrieveLogic(ref onClose, "OnClose"); }
            set { onClose = value; }
        }

        public GLogic RetrieveLogic(ref GLogic l)
        {
            if (l == null)
            {
                l = new GLogic();
                InitLogic(l);
                l.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }
            return l;
        }

        /// <summary>
        /// Creates the script lazily on first access. The PropertyChanging handler is attached only
        /// while the base is not subscribed.
        /// </summary>
        public GLogic RetrieveLogic(ref GLogic l, string sName)
        {
            if (l == null)
            {
                l = new GLogic();
                InitLogic(l);
                l.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if (!base.IsSubscribed)
                    l.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
            l.FunctionName = sName;
            return l;
        }

        public virtual void UpdateReadOnlyComponents()
        {
        }

        /// <summary>
        /// Grouping is fixed for this element. Setting either of these properties always throws.
        /// </summary>
        public bool IsGrouped
        {
            get { return false; }
            set { throw new Exception(); }
        }

        public Guid GroupId
        {
            get { return Guid.Empty; }
            set { throw new Exception(); }
        }

        /// <summary>
        /// This returns the same lazily created Label as ContentControlComponent.
        /// </summary>
        public FrameworkElement Component
        {
            get
            {
                if (component == null)
                    component = new Label();
                return component;
            }
        }

        public FrameworkElement ContentControlComponent
        {
            get
            {
                if (component == null)
                    component = new Label();
                return component;
            }
        }

        public bool HasOwnMarker
        {
            get { return false; }
        }

        public GSize Size
        {
            get { return size; }
            set { size = value; }
        }

        public GLocation Location
        {
            get { return location; }
            set { location = value; }
        }

        public void MoveMarkers(double offsetX = 0d, double offsetY = 0d)
        {
        }

        public void EnableSize(bool enable)
        {
            Size.DisplayWidthTag.IsEnabled = enable;
            Size.DisplayHeightTag.IsEnabled = enable;
        }

        public virtual string GetAuditMessage()
        {
            return "";
        }

        public System.Windows.Media.Brush GetStrokeMarker()
        {
            return System.Windows.Media.Brushes.Black;
        }

        public void SetStrokeMarker(System.Windows.Media.Brush brush)
        {
        }

        public DesignerItemDecorator GetDecorator()
        {
            return null;
        }

        public void DefineDecorator(DesignerItemDecorator decorator)
        {
        }

        public int ZIndex
        {
            get { return -1; }
            set { }
        }

        public void RefreshZIndex()
        {
        }

        public event MouseButtonEventHandler Selected
        {
            add { }
            remove { }
        }

        public virtual void InitializeCacheFunctions()
        {
        }

        public virtual void SetObjectInitValues()
        {
        }

        /// <summary>
        /// _engine is stored before the base subscribes, because the scripts need it when they
        /// subscribe themselves on first run. The repeating timer is prepared only when activating.
        /// </summary>
        public override void Subscribe(IEngine e, bool activate)
        {
            _engine = e;
            base.Subscribe(e, activate);
            if (activate)
                InitOnWhile();
            caption.Subscribe(e, activate);
        }

        /// <summary>
        /// Nothing is prepared when the parent document is caching. A previous timer is stopped
        /// before it is replaced. The timer is only created here and does not run until StartTimer
        /// is called.
        /// </summary>
        public void InitOnWhile()
        {
            if (ParentDocument != null && ParentDocument.IsCaching)
                return;

            if (whileTimer != null)
                whileTimer.Stop();

            // This uses DispatcherPriority.Render and a 300 ms interval; the same period is
            // written into the exported JavaScript.
            whileTimer = new DispatcherTimer(DispatcherPriority.Render);
            whileTimer.Tick += WhileTimer_Tick;
            whileTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
        }

        public void StartTimer()
        {
            if (whileTimer != null)
                whileTimer.Start();
        }
#endif

        private void WhileTimer_Tick(object sender, EventArgs e)
        {
            if (OnWhile.LogicalUnit == null)
                return;

            if (!OnWhile.LogicalUnit.IsSubscribed)
                OnWhile.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(OnWhile.LogicalUnit), true);
            // The value is discarded; only the read of ParsedCode is needed before Execute runs
            // the unit on each tick.
            _ = OnWhile.LogicalUnit.ParsedCode;
            OnWhile.LogicalUnit.Execute(new object[] { OnWhile.LogicalUnit });
        }

#if false // repeat of GViewElement.cs
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            caption.GetLogics(units);
        }

        /// <summary>
        /// The getter always resets the text to "GViewElement", so any name that was assigned is
        /// overwritten on read. ItemName reads the field directly, without this reset.
        /// </summary>
        public GValidatedPropEdit Name
        {
            get
            {
                if (name == null)
                    name = new GValidatedPropEdit();
                name.Text = "GViewElement";
                return name;
            }
            set { name = value; }
        }

        [Browsable(false)]
        public string PGName
        {
            get { return Name.Text; }
        }

        [Browsable(false)]
        public string ItemName
        {
            get { return name.Text; }
        }

        [Browsable(false)]
        public string ParentName
        {
            get { return ParentDocument.FullNameDocument; }
        }

        public void RegisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectNameHandler handler)
        {
        }

        public virtual void UnregisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectNameHandler handler)
        {
        }

        public Type getScriptWrapper()
        {
            return typeof(IAbstractGObject);
        }

        public IAbstractGObject getScriptWrapperObject()
        {
            return null;
        }

        public EditorReference GetEditorReference()
        {
            return new GraphicEditorReference(Name.Text, null);
        }

        [Browsable(false)]
        [HideProperty]
        public IGraphicSecurity ParentSecurity
        {
            get { return m_ParentSecurity; }
            set { m_ParentSecurity = value; }
        }

        public LocalSecurityConfig CanEditDoAction
        {
            get { return null; }
        }

        public LocalSecurityConfig CanEsign
        {
            get { return null; }
        }

        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // A change to the caption marks "Caption" as changed. For scripts, a change to
            // HasError alone is not treated as an edit.
            if (obj == caption)
            {
                base.SetChanged("Caption");
                return;
            }

            if (!(obj is GLogic logic))
                return;

            if (e.PropertyName == "HasError")
                return;

            if (logic.FunctionName.Contains("OnOpen"))
                base.SetChanged("OnOpen");
            else if (logic.FunctionName.Contains("OnWhile"))
                base.SetChanged("OnWhile");
            else if (logic.FunctionName.Contains("OnClose"))
                base.SetChanged("OnClose");
        }

        protected virtual void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (!(obj is GLogic logic))
                return;

            if (logic.FunctionName.Contains("OnOpen"))
                base.SetChanging("OnOpen");
            else if (logic.FunctionName.Contains("OnWhile"))
                base.SetChanging("OnWhile");
            else if (logic.FunctionName.Contains("OnClose"))
                base.SetChanging("OnClose");
        }

        public GDocument ParentDocument
        {
            get { return m_ParentSecurity as GDocument; }
        }

        internal ILogicalUnit GetDocumentUnit()
        {
            if (ParentDocument == null)
                return null;

            return ParentDocument.getDocumentUnit();
        }

        public void UpdateEditDoActionComponents()
        {
        }

        public void CreateMarkers(double offsetX = 0d, double offsetY = 0d)
        {
        }

        public void DeleteMarkers()
        {
        }

        public bool MarkersAdded
        {
            get { return false; }
        }

        public void ResetFunctionNames()
        {
        }

        /// <summary>
        /// Each Code is assigned to itself so that it passes through the setter again. The fields
        /// are checked first so that reading a getter does not create an empty script.
        /// </summary>
        public virtual void InitializeFunctionCode()
        {
            if (onClose != null)
                OnClose.Code = OnClose.Code;
            if (onOpen != null)
                OnOpen.Code = OnOpen.Code;
            if (onWhile != null)
                OnWhile.Code = OnWhile.Code;
        }

        [Browsable(false)]
        public GGrouping ParentGroup
        {
            get { return null; }
            set { }
        }

        [Browsable(false)]
        public string NamePrefix
        {
            get { return ""; }
        }

        public void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
        }

        public void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
        }

        public void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {
        }

        public string HTMLHeadCode
        {
            get { return ""; }
        }

        public string HTMLHeadDyn
        {
            get { return ""; }
        }

        public string HTMLHeadScript
        {
            get { return ""; }
        }

        public string HTMLBodyCode
        {
            get { return ""; }
        }

        [Browsable(false)]
        public string HTMLLogics
        {
            get
            {
                string mouseCode = "\tdocument.onmousemove = function(e){\n";
                if (ProjectSettingsHandler.EventFallThroughObjects)
                    mouseCode += "\t\tUpdateMousePointer();\n";
                mouseCode += "\t};\n\n";

                string screenCode = "";
                string closeCode = "";
                string script = "";

                if (!string.IsNullOrEmpty(OnOpen.Code))
                {
                    // A script with errors is not converted. It is replaced by a console message,
                    // so the exported page still loads.
                    script = !OnOpen.HasError
                        ? ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(OnOpen.FunctionName), false, null)
                        : string.Concat("console.log(\"", StringTable.HtmlScriptError, "\");\n");
                    script = base.RemovePHIFunctionPolymorphism(script);
                    script = base.FixObjectCalls(script, ParentDocument.RegexObjects);

                    screenCode += "\t\t//<!--OnOpen-->\n";
                    // The flag is declared only when a repeating script exists, because only the
                    // setInterval block below reads it.
                    if (!string.IsNullOrEmpty(OnWhile.Code))
                        screenCode += "\t\tvar finishOnOpenScript = false;\n";
                    // Wrapping the open script in $(document).ready makes it run after the page
                    // has loaded, not while the script tag is being parsed.
                    screenCode = string.Concat(screenCode, "\t\t$(document).ready(function() {\n\t\t\t\n", script, "\n",
                        !string.IsNullOrEmpty(OnWhile.Code) ? "\t\t\tfinishOnOpenScript = true;\n" : "", "\t\t});\n");
                }

                if (!string.IsNullOrEmpty(OnWhile.Code))
                {
                    script = !OnWhile.HasError
                        ? ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(OnWhile.FunctionName), false, null)
                        : string.Concat("console.log(\"", StringTable.HtmlScriptError, "\");\n");
                    script = base.RemovePHIFunctionPolymorphism(script);
                    script = base.FixObjectCalls(script, ParentDocument.RegexObjects);

                    screenCode += "\t\t//<!--OnWhile-->\n";
                    // The repeating script runs every 300 ms, the same period as whileTimer at
                    // runtime. When there is also an open script, each tick returns early until
                    // finishOnOpenScript has been set, so the repeating script never runs before
                    // the open script has finished.
                    screenCode = string.Concat(screenCode, "\t\tsetInterval(function () {\n\t\t\t",
                        !string.IsNullOrEmpty(OnOpen.Code) ? "if (!finishOnOpenScript) return;\n\t\t\t" : "",
                        script, "\t\t}, ", 300.ToString(), ");\n");
                }

                // OnScreenClose is always emitted, even with no close script, because it also
                // closes child dialogs and clears localStorage. OnDialogClose is added only when
                // the parent document is a dialog.
                closeCode += "\tfunction OnScreenClose()\n";
                closeCode += "\t{\n\t";
                closeCode += "\tOnCloseChildDialog();\n";
                if (ParentDocument.Dialog)
                    closeCode += "\t\tOnDialogClose();\n";

                if (!string.IsNullOrEmpty(OnClose.Code))
                {
                    script = !OnClose.HasError
                        ? ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(OnClose.FunctionName), false, null)
                        : string.Concat("console.log(\"", StringTable.HtmlScriptError, "\");\n");
                    script = base.RemovePHIFunctionPolymorphism(script);
                    script = base.FixObjectCalls(script, ParentDocument.RegexObjects);
                    closeCode = string.Concat(closeCode, script, "\n\n");
                }

                closeCode += "\t\twindow.localStorage.clear();\n";
                closeCode += "\t\twindow.onbeforeunload = null;\n";
                closeCode += "\t}\n";

                return string.Concat(mouseCode, screenCode, closeCode);
            }
        }

        public string HTMLExpressions
        {
            get { return ""; }
        }

        public string HTMLScreenTagChanged
        {
            get { return ""; }
        }

        public string HTMLScreenTagExpressions
        {
            get { return ""; }
        }

        public string HTMLReloadCode
        {
            get { return ""; }
        }

        [Browsable(false)]
        public string HTMLLanguageCode
        {
            get { return ""; }
        }

        [Browsable(false)]
        public IDocumentLogic CompiledObject
        {
            get { return compiledObject; }
            set { compiledObject = value; }
        }

        public bool HasError
        {
            get
            {
                // HasError is true if any existing script has an error; otherwise the caption's
                // state decides.
                if (onOpen != null && onOpen.HasError)
                    return true;
                if (onWhile != null && onWhile.HasError)
                    return true;
                if (onClose != null && onClose.HasError)
                    return true;
                return caption.HasError;
            }
        }

        public bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // Scripts that are absent or have no logical unit count as valid. Each result is
            // combined with &= so that every part still adds its own errors to the list.
            bool valid = onOpen == null || onOpen.LogicalUnit == null
                || onOpen.Validate(onOpen.LogicalUnit.SourceCode, ref errors, "On Open", Name.Text, fileName, "");
            valid &= onWhile == null || onWhile.LogicalUnit == null
                || onWhile.Validate(onWhile.LogicalUnit.SourceCode, ref errors, "On While", Name.Text, fileName, "");
            valid &= onClose == null || onClose.LogicalUnit == null
                || onClose.Validate(onClose.LogicalUnit.SourceCode, ref errors, "On Close", Name.Text, fileName, "");
            valid &= caption.Validate("", ref errors, "Caption", Name.Text, fileName, "");
            return valid;
        }

        public bool SetNotificationChange()
        {
            location.SetNotificationChange();
            size.SetNotificationChange();

            // The PropertyChanged handler is always re-registered. The PropertyChanging handler is
            // registered only while the base is not subscribed, as in RetrieveLogic.
            if (onOpen != null)
            {
                onOpen.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if (!base.IsSubscribed)
                    onOpen.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            if (onWhile != null)
            {
                onWhile.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if (!base.IsSubscribed)
                    onWhile.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            if (onClose != null)
            {
                onClose.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if (!base.IsSubscribed)
                    onClose.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            return true;
        }

        [Browsable(false)]
        public IEngine Engine
        {
            get { return _engine; }
        }

        public void RegisterEvents()
        {
        }

        public IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> objects = new List<CsToJsObject>();
                // Empty scripts are skipped. A script with an error is logged and marks the
                // document as having an error, but it is still parsed and added.
                foreach (GLogic logic in new[] { OnOpen, OnWhile, OnClose })
                {
                    if (string.IsNullOrEmpty(logic.Code))
                        continue;

                    if (logic.HasError)
                    {
                        string message = string.Format(StringTable.HTMLSave_ExprException, Name.Text, logic.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage);
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(message), ParentDocument);
                        ParentDocument.HasError = true;
                    }

                    string parseError;
                    string jsCode = ParentDocument.Parse(logic.Code, out parseError, false, false);
                    objects.Add(new CsToJsObject(GenerateCsToJsFunctionName(logic.FunctionName), jsCode, true, "void"));
                }
                return objects;
            }
        }

        public string GenerateCsToJsFunctionName(string sFunctionName)
        {
            return string.Format("{0}_{1}_{2}", ParentDocument.Name, Name.Text, sFunctionName);
        }

        [Browsable(false)]
        public List<string> ExpandedPropertiesCategories
        {
            get
            {
                if (expandedPropertiesCategories == null)
                    expandedPropertiesCategories = new List<string>() { StringTable.Category_Info };
                return expandedPropertiesCategories;
            }
        }

        public void StartSecurity()
        {
        }

        public Style GetObjectStyle(string styleName)
        {
            return null;
        }

        public void RegisterGetObjectStyle(GetObjectStyleHandler handler)
        {
        }

        public void UnregisterGetObjectStyle(GetObjectStyleHandler handler)
        {
        }

        /// <summary>
        /// This runs once, guarded by disposed. Handlers are unregistered before each part is
        /// disposed, and all references are dropped before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (caption != null)
                {
                    caption.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    caption.Dispose();
                    caption = null;
                }

                if (size != null)
                {
                    size.Dispose();
                    size = null;
                }

                if (location != null)
                {
                    location.Dispose();
                    location = null;
                }

                if (onOpen != null)
                {
                    onOpen.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    onOpen.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    onOpen.Dispose();
                    onOpen = null;
                }

                if (onWhile != null)
                {
                    onWhile.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    onWhile.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    onWhile.Dispose();
                    onWhile = null;
                }

                if (onClose != null)
                {
                    onClose.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    onClose.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    onClose.Dispose();
                    onClose = null;
                }

                if (name != null)
                {
                    name.Dispose();
                    name = null;
                }

                if (expandedPropertiesCategories != null)
                {
                    expandedPropertiesCategories.Clear();
                    expandedPropertiesCategories = null;
                }

                if (whileTimer != null)
                {
                    whileTimer.Stop();
                    whileTimer = null;
                }

                m_ParentSecurity = null;
                component = null;
                compiledObject = null;
                _engine = null;
            }

            base.Dispose(disposing);
            disposed = true;
        }
#endif
    }
}
