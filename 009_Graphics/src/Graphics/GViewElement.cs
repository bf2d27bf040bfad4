/*
 * Represents the screen itself as an editable object: its caption, size, location and three
 * scripts (OnOpen, OnWhile, OnClose), stored with DataContract serialization. In the editor,
 * property-change events from the caption and scripts are turned into SetChanged/SetChanging calls
 * named after the affected property. At run time, Subscribe stores the engine and builds a 300 ms
 * DispatcherTimer; StartTimer starts it, each tick runs the OnWhile unit, and GRuntimeView_OnClose
 * stops it and runs OnClose. For HTML export, CsToJsObjectsList parses each non-empty script under
 * a generated name, and HTMLLogics fetches the JavaScript by that same name to build page-level
 * handlers. Most positioning, marker, grouping and hot-key members of the graphic-object
 * interfaces are empty or fixed here.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;
using Graphics.Objects;
using Editors.Properties;
using ConfigSuite;
using Kernel.Logic;
using Kernel.Engine;
using Kernel.Messages;
using Kernel.Exceptions;

using Editors;
using Editors.Dialogs;

using System.Windows.Input;
using System.Text.Encodings.Web;
using System.Text.Json;
using WPFHelpers.Compilers;
using Kernel.Tag;

using Kernel.Helpers;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors.Controls;
using ConfigSuite.Security;
using Editors.Controls.Validation;
using Graphics.Objects.ScriptObjects;
using System.Diagnostics.CodeAnalysis;
using Graphics.Objects.Adorners;
using System.Runtime.Serialization.Json;


using System.Windows.Media.Animation;
using System.Linq.Expressions;

namespace Graphics
{
  /// <summary>
  /// Serialized under the contract name "GViewElement"; only fields marked DataMember are written,
  /// so the name, categories, timer, engine and compiled object are rebuilt after loading.
  /// </summary>
  [
     DataContract(Name = "GViewElement", Namespace = "Graphics")
  ]
    public class GViewElement : AbstractPropertyContainer, IGraphicObject
    {
        /// <summary>
        /// The caption is a nested graphic-text object; its change events are forwarded so edits to
        /// it mark this element as changed under "Caption".
        /// </summary>
        [DataMember(Name = "Caption")]
        private GText pCaption = new GText();

        /// <summary>
        /// Hooks the caption's change notifications at construction; a deserialized instance does
        /// not pass through here.
        /// </summary>
        public GViewElement()
            : base()
        {
            pCaption.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
        }

        [DataMember(Name = "Validated")]
        private bool pValidated = false;
        [
            Browsable(false)
        ]
        public bool Validated
        {
            get { return pValidated; }
            set
            {
                pValidated = value;
            }
        }

        /// <summary>
        /// Points the size and location tags and the caption back at this element as their
        /// container. Pair it with CleanContainer, which clears the same references.
        /// </summary>
        public void LoadContainer()
        {
            // Work done on the thread named "SaveHTMLThread" skips this wiring and leaves the
            // containers as they are.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            pSize._HeightTag.Container = this;
            pSize._WidthTag.Container = this;
            pLocation._LeftTag.Container = this;
            pLocation._TopTag.Container = this;

            pCaption.LoadContainer(this);
        }

        /// <summary>
        /// Reverses LoadContainer by setting the four tag containers to null and letting the
        /// caption clear its own.
        /// </summary>
        public void CleanContainer()
        {
            pSize._HeightTag.Container = null;
            pSize._WidthTag.Container = null;
            pLocation._LeftTag.Container = null;
            pLocation._TopTag.Container = null;

            pCaption.CleanContainer();
        }

        /// <summary>
        /// Runs when the runtime view closes. The OnWhile timer is stopped and dropped first, so no
        /// OnWhile tick can run after the OnClose script.
        /// </summary>
        public void GRuntimeView_OnClose()
        {
            if (_OnWhileTimer != null)
                _OnWhileTimer.Stop();

            _OnWhileTimer = null;

            // Reading OnClose creates an empty GLogic if none exists yet; the script runs only if
            // that logic has a logical unit.
            if (OnClose.LogicalUnit != null)
            {
                // The unit is subscribed to the engine on first use, with an ID from GetLogicID,
                // then executed.
                if (!OnClose.LogicalUnit.IsSubscribed)
                    OnClose.LogicalUnit.Subscribe(_engine, this, GetLogicID(OnClose.LogicalUnit), true);

                OnClose.LogicalUnit.Execute(OnClose.LogicalUnit);
            }
        }

        /// <summary>
        /// When languages are enabled, the document title's expression is added to the language
        /// dictionary; otherwise nothing happens.
        /// </summary>
        public void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                LanguageHelper.UpdateLanguageDictionary(ParentDocument.Title.Expr);
                return;
            }
        }

        public void UpdateLanguageChanged()
        {
        }

        public void PreSerialization()
        {
        }

        /// <summary>
        /// Runs before serialization so that scripts with no code are not written out: each empty
        /// one is set to null here and re-created empty by its property getter on the next read.
        /// </summary>
        [OnSerializing]
        void CheckSave(StreamingContext c)
        {
            CheckSave(ref _OnOpen);
            CheckSave(ref _OnWhile);
            CheckSave(ref _OnClose);
        }

        /// <summary>
        /// Nulls the referenced script field when its Code is empty; a null field is left alone.
        /// </summary>
        protected void CheckSave(ref GLogic l)
        {
            if (l == null) return;
            if (l.Code.Length == 0)
                l = null;
        }

        /// <summary>
        /// After loading, each stored script gets this element as its container, is enabled, and
        /// has its changed and changing handlers registered, since the DataContract serializer runs
        /// no constructor for this object.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            InitLogic(_OnOpen);
            if (_OnOpen != null)
            {
                _OnOpen.IsEnabled = true;
                _OnOpen.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                _OnOpen.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            InitLogic(_OnWhile);
            if (_OnWhile != null)
            {
                _OnWhile.IsEnabled = true;
                _OnWhile.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                _OnWhile.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            InitLogic(_OnClose);
            if (_OnClose != null)
            {
                _OnClose.IsEnabled = true;
                _OnClose.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                _OnClose.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            // Size and location are rebuilt if they were missing in the stored data, because field
            // initializers do not run during DataContract deserialization.
            if (pSize == null)
                pSize = new GSize();

            if (pLocation == null)
                pLocation = new GLocation();
        }

        /// <summary>
        /// Sets the script's container to this element; null is ignored.
        /// </summary>
        public void InitLogic(GLogic l)
        {
            if (l == null) return;
            l.Container = this;
        }

        /// <summary>
        /// Checks a new value typed for the Height or Width display tag. A value that passes the
        /// tag validation rule is accepted at once. A number is checked against the items' sizes,
        /// but only for Height or Width. Anything else must be a '#' expression or a script
        /// containing '#' or '@'. Returns true with an empty error on success; on failure the
        /// reason goes to m_sError.
        /// </summary>
        public bool DisplayTags_AcceptExpressionValueEvent(GExpr property, string propertyName, string newValue, ref string m_sError, bool showMessageBox = true)
        {
            double dAux = 0.0;
            double dMin = 0.0;

            bool bSuccess = false;
            string sNewValue = newValue;
            try
            {
                // When ValidateTag reports the value as valid, every check below is skipped and
                // the method returns true.
                if (!TagsValidationRules.ValidateTag(sNewValue, true))
                {
                    // A numeric value is a fixed size. For example, "250" for Height is checked by
                    // AcceptSize_ValidateHeight, and dMin receives the largest item height it
                    // found.
                    if (double.TryParse(sNewValue, out dAux))
                    {
                        // Matches either by the expression object itself or by the property name.
                        // A number for any other property falls through and is accepted.
                        if (property == Size._HeightTag || propertyName == "Height")
                        {
                            bSuccess = AcceptSize_ValidateHeight(Size.Height, ref dMin, dAux, ref m_sError);
                            return bSuccess;
                        }

                        if (property == Size._WidthTag || propertyName == "Width")
                        {
                            bSuccess = AcceptSize_ValidateWidth(Size.Width, ref dMin, dAux, ref m_sError);
                            return bSuccess;
                        }
                    }
                    else
                    {
                        // A value starting with '#' is checked as a screen-tag expression. Other
                        // values containing '#' or '@' go to the script validator, and any
                        // remaining text gets the "expression or double" error.
                        if (sNewValue.Contains('#') || sNewValue.Contains('@'))
                        {
                            if (sNewValue.StartsWith('#'))
                            {
                                m_sError = IsValidExpression(sNewValue);
                            }
                            else if (!Editors.Controls.Validation.TagsValidationRules.ValScript(sNewValue, true, showMessageBox, true))
                            {
                                m_sError = string.Format(StringTable.TagException_Exception, newValue);
                            }
                        }
                        else
                        {
                            m_sError = string.Format(StringTable.Expression_or_double_error, propertyName);
                        }

                        // Errors are logged against the parent document's name, or against this
                        // element's name when there is no document.
                        if (!string.IsNullOrEmpty(m_sError))
                            Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : Name.Text));

                        // This branch returns false for every non-numeric value that reaches it,
                        // even when no error text was set above.
                        bSuccess = false;
                        return bSuccess;
                    }
                }
            }
            catch (InvalidTagSyntaxException ex)
            {
                // A tag syntax exception is reported with its own message and logged with the
                // document's path and editor reference.
                m_sError = ex.Message;
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(m_sError, ParentDocument.FullNameDocument, null, ParentDocument.Path, ex, ParentDocument.GetEditorReference()));
                bSuccess = false;
                return bSuccess;
            }

            // Reached when the tag rule passed or a number was not for Height or Width; the error
            // text is cleared.
            m_sError = "";
            return true;
        }

        /// <summary>
        /// Timer that drives the OnWhile script at run time. It is created by InitOnWhile, started
        /// only by StartTimer, and stopped by GRuntimeView_OnClose and Dispose.
        /// </summary>
        DispatcherTimer _OnWhileTimer = null;
     

        /// <summary>
        /// Rejects a width below a third of the widest item wider than the new value. The error
        /// message gives that third, rounded up to a whole number.
        /// </summary>
        private bool AcceptSize_ValidateWidth(GValidatedPropEditDouble property, ref double maxWidth, double? newWidth, ref string error)
        {
            maxWidth = 0.0;
            GDocument document = ParentDocument;
            // Scanning starts at index 1, so the item at index 0 is never compared.
            for (int n = 1; n < document.Items.Count; n++)
            {
                if (document.Items[n].Size._Width > newWidth && document.Items[n].Size._Width > maxWidth)
                    maxWidth = document.Items[n].Size._Width;
            }

            // Example: items 200 and 601 wide with a new width of 150 give maxWidth 601. Since 150
            // < 200.33, i = 601 / 3 + 1 = 201, the smallest whole width the message offers. When
            // no item is wider than the new value, maxWidth stays 0 and only a negative width
            // fails.
            if (newWidth < maxWidth / 3)
            {
                // (int)maxWidth is cast before the division, so this is whole-number division;
                // adding 1 when there is a remainder rounds up.
                int i;
                if (maxWidth % 3 == 0)
                    i = (int)maxWidth / 3;
                else
                    i = (int)maxWidth / 3 + 1;

                error = string.Format(StringTable.InvalidGraphicWindowWidthException_Number, i);
                return false;
            }

            error = "";
            return true;
        }

        /// <summary>
        /// Same rule as the width check, applied to heights: the value must be at least a third of
        /// the tallest item taller than it, and the message offers that third rounded up.
        /// </summary>
        private bool AcceptSize_ValidateHeight(GValidatedPropEditDouble property, ref double maxHeight, double? newHeight, ref string error)
        {
            maxHeight = 0.0;
            GDocument document = ParentDocument;
            for (int n = 1; n < document.Items.Count; n++)
            {
                if (document.Items[n].Size._Height > newHeight && document.Items[n].Size._Height > maxHeight)
                    maxHeight = document.Items[n].Size._Height;
            }

            if (newHeight < maxHeight / 3)
            {
                int i;
                if (maxHeight % 3 == 0)
                    i = (int)maxHeight / 3;
                else
                    i = (int)maxHeight / 3 + 1;

                error = string.Format(StringTable.InvalidGraphicWindowHeightException_Number, i);
                return false;
            }

            error = "";
            return true;
        }

        /// <summary>
        /// Validates a '#' screen-tag expression. Returns null if the trimmed text does not start
        /// with '#', "" if it is valid, otherwise an error string built from the expression or the
        /// enumerator's error code.
        /// </summary>
        private string IsValidExpression(string expression)
        {
            if (!expression.TrimStart().StartsWith('#'))
                return null;

            string sExpressionList = "";
            string sTagName = expression;

            // The bare tag name is taken by dropping the '#', then cutting at the first '.' and
            // then at the first '['. For example, "#Arr[1].X" becomes "Arr[1]" and then "Arr".
            if (sTagName.StartsWith('#'))
                sTagName = sTagName.Remove(0, 1);

            if (sTagName.Contains('.'))
                sTagName = sTagName.Substring(0, sTagName.IndexOf('.'));

            if (sTagName.Contains('['))
                sTagName = sTagName.Substring(0, sTagName.IndexOf('['));

            // The document's screen-tag table supplies the declared expression list for that name;
            // an unknown name leaves the list empty.
            if (ParentDocument != null && ParentDocument.ScreenTags.Dic.ContainsKey(sTagName))
                sExpressionList = ParentDocument.ScreenTags.Dic[sTagName];

            string sExpression = expression;
            // Trailing semicolons are removed before parsing, so "#Speed;;" is parsed as "#Speed".
            while (sExpression.EndsWith(";"))
                sExpression = sExpression.Remove(sExpression.Length - 1, 1);

            ScreenTagEnumerator e = new ScreenTagEnumerator(sExpression, sExpressionList, false);
            // An expression the enumerator yields nothing for is reported as an invalid screen
            // tag.
            if (!e.MoveNext())
            {
                e.Dispose();
                e = null;
                return expression + StringTable.tpErrorTagScrenTag;
            }

            var current = e.Current;
            // Only the first token is checked; the enumerator is disposed right after its result
            // and error code are read.
            bool bValid = current.IsValid(ParentDocument.ScreenTags.Dic);
            KeyValuePair<EnumTagStringErrors, string> p = current.ErrorCode;
            e.Dispose();
            e = null;

            if (!bValid)
                return expression + StringTable.tpErrorTagScrenTag;

            // Error code 0 means success. Any other code is returned as "message - code".
            return p.Key == 0 ? "" : string.Format("{0} - {1}", p.Value, p.Key);
        }

        /// <summary>
        /// Scripts run when the screen opens, repeatedly while it is shown, and when it closes. A
        /// field may be null; the public properties never return null.
        /// </summary>
        [DataMember(Name = "OnOpen")]
        private GLogic _OnOpen;
        [DataMember(Name = "OnWhile")]
        private GLogic _OnWhile;
        [DataMember(Name = "OnClose")]
        private GLogic _OnClose;

        /// <summary>
        /// Reading any of these three properties creates and wires an empty script if the field is
        /// null, so even a read changes the object's state.
        /// </summary>
        public GLogic OnOpen
        {
            get
            {
                return RetrieveLogic(ref _OnOpen, "OnOpen");
            }
            set { _OnOpen = value; }
        }
        public GLogic OnWhile
        {
            get
            {
                return RetrieveLogic(ref _OnWhile, "OnWhile");
            }
            set { _OnWhile = value; }
        }
        public GLogic OnClose
        {
            get
            {
                return RetrieveLogic(ref _OnClose, "OnClose");
            }
            set { _OnClose = value; }
        }

        public GLogic RetrieveLogic(ref GLogic l)
        {
            if (l != null)
            {
                return l;
            }
            l = new GLogic();
            InitLogic(l);

            l.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            return l;
        }

        /// <summary>
        /// Lazy creation with a function name. The name, such as "OnWhile", is what
        /// ProcessPropertyChanged and ProcessPropertyChanging match on, and
        /// GenerateCsToJsFunctionName uses it in the exported script name.
        /// </summary>
        public GLogic RetrieveLogic(ref GLogic l, string sName)
        {
            if (l != null)
            {
                return l;
            }
            l = new GLogic();
            InitLogic(l);
            l.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            // The changing handler is registered only while the element is not subscribed to an
            // engine.
            if (!IsSubscribed)
                l.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            l.FunctionName = sName;
            return l;
        }

        #region IGraphicObject Members

        public virtual void UpdateReadOnlyComponents()
        {

        }

        #region IGraphicObject Grouping Functions

        /// <summary>
        /// This element never joins a group: IsGrouped always reads false, GroupId always reads
        /// Guid.Empty, and assigning either one throws.
        /// </summary>
        public bool IsGrouped
        {
            get
            {
                return false;
            }

            set
            {
                throw new Exception();
            }
        }

        public Guid GroupId
        {
            get
            {
                return Guid.Empty;
            }

            set
            {
                throw new Exception();
            }
        }

        #endregion // IGraphicObject Grouping Functions

        /// <summary>
        /// A single Label is created on first use and returned by both Component and
        /// ContentControlComponent.
        /// </summary>
        private Label pObject;
        public FrameworkElement Component
        {
            get
            {
                if (pObject == null)
                {
                    pObject = new Label();
                }
                return pObject;
            }
        }

        public FrameworkElement ContentControlComponent
        {
            get
            {
                if (pObject == null)
                {
                    pObject = new Label();
                }
                return pObject;
            }
        }

        public bool HasOwnMarker
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Size and location are serialized data members. LoadContainer, EnableSize and
        /// SetNotificationChange work on their display tags.
        /// </summary>
        [DataMember(Name = "Size")]
        GSize pSize = new GSize();
        public GSize Size { get { return pSize; } set { pSize = value; } }

        [DataMember(Name = "Location")]
        GLocation pLocation = new GLocation();

        public GLocation Location { get { return pLocation; } set { pLocation = value; } }

        public bool HasMarker(IInputElement element)
        {
            throw new NotSupportedException();
        }

        public int GetMarkerIndex(Rectangle rectangle)
        {
            throw new NotSupportedException();
        }

        public void MoveMarkers(double offsetX = 0, double offsetY = 0)
        {
        }

        public void EnableSize(bool enable)
        {
            Size.DisplayWidthTag.IsEnabled = enable;
            Size.DisplayHeightTag.IsEnabled = enable;
        }

        public System.Windows.Size getDefaultSize()
        {
            throw new NotSupportedException();
        }

        public System.Windows.Size getMinimumSize()
        {
            throw new NotSupportedException();
        }

        public virtual string GetAuditMessage()
        {
            return "";
        }

        public Brush GetStrokeMarker()
        {
            return Brushes.Black;
        }

        public void SetStrokeMarker(Brush brush)
        {
        }

        public DesignerItemDecorator GetDecorator()
        {
            return null;
        }


        public void DefineDecorator(DesignerItemDecorator decorator)
        {
        }

        /// <summary>
        /// The element has no z-order: the getter returns -1 and assignments are ignored.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        public void RefreshZIndex()
        {
        }

        /// <summary>
        /// Handlers added to Selected are discarded, so this event never reaches a subscriber.
        /// </summary>
        public event MouseButtonEventHandler Selected
        {
            add { }
            remove { }
        }

        public object Clone()
        {
            throw new NotSupportedException();
        }


        public virtual void InitializeCacheFunctions() { }

        public virtual void PauseCacheFunctions() { }

        protected IEngine _engine;

        /// <summary>
        /// The engine is stored before the base subscription so the logic calls it triggers can
        /// find it. When activating, a fresh OnWhile timer is created but not started; the caption
        /// is subscribed last.
        /// </summary>
        public override void Subscribe(Kernel.Engine.IEngine e, bool activate)
        {
            _engine = e;
            base.Subscribe(e, activate);

            if (activate)
            {
                InitOnWhile();
            }

            pCaption.Subscribe(e, activate);
        }



        public virtual void SetObjectInitValues() { }

        /// <summary>
        /// Builds the OnWhile timer unless the parent document is caching. Any earlier timer is
        /// stopped first so two timers never run the script at once.
        /// </summary>
        public void InitOnWhile()
        {
            if (ParentDocument != null && ParentDocument.IsCaching)
                return;

            if (_OnWhileTimer != null)
            {
                _OnWhileTimer.Stop();
            }

            // Render priority with a 300 ms interval; HTMLLogics uses the same 300 ms for its
            // setInterval.
            _OnWhileTimer = new DispatcherTimer(DispatcherPriority.Render);
            _OnWhileTimer.Tick += _dispatcherTimer_Tick;
            _OnWhileTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
        }


        /// <summary>
        /// Starts the timer only if InitOnWhile has created it; otherwise the call does nothing.
        /// </summary>
        public void StartTimer()
        {
            if (_OnWhileTimer != null)
            {
                _OnWhileTimer.Start();
                return;
            }
        }


        /// <summary>
        /// Each tick subscribes the OnWhile unit on first use, then runs it.
        /// </summary>
        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (OnWhile.LogicalUnit != null)
            {
                if (!OnWhile.LogicalUnit.IsSubscribed)
                    OnWhile.LogicalUnit.Subscribe(_engine, this, GetLogicID(OnWhile.LogicalUnit), true);

                // ParsedCode is read and thrown away, so whatever work its getter does happens
                // before Execute.
                _ = OnWhile.LogicalUnit.ParsedCode;
                OnWhile.LogicalUnit.Execute(OnWhile.LogicalUnit);
            }
        }

        /// <summary>
        /// Adds the caption's logical units to those the base container collects.
        /// </summary>
        public override void GetLogics(IList<Kernel.Logic.ILogicalUnit> units)
        {
            base.GetLogics(units);
            pCaption.GetLogics(units);
        }

        /// <summary>
        /// This field is not a data member, so after loading it is null until the Name getter
        /// re-creates it.
        /// </summary>
        GValidatedPropEdit pName = new GValidatedPropEdit();
        public GValidatedPropEdit Name
        {
            get
            {
                if (pName == null)
                    pName = new GValidatedPropEdit();
                // Every read resets the text to "GViewElement", so this element's name, and every
                // name built from it, is always that fixed string.
                pName.Text = "GViewElement";
                return pName;
            }
            set
            {
                pName = value;
            }
        }

        [
            Browsable(false)
        ]
        public string PGName
        {
            get
            {
                return Name.Text;
            }
        }

        [
            Browsable(false)
        ]
        public string ItemName
        {
            get
            {
                return Name.Text;
            }
        }

        [
            Browsable(false)
        ]
        public string ParentName
        {
            get
            {
                return ParentDocument.FullNameDocument;
            }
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
            return new GraphicEditorReference(Name.Text);
        }

        #endregion

        #region ISecureContainer Members

        /// <summary>
        /// The security parent doubles as the parent document: ParentDocument is this value cast to
        /// GDocument, or null when it is not a GDocument.
        /// </summary>
        protected IGraphicSecurity m_ParentSecurity = null;
        [
            Editors.HidePropertyAttribute(),
            Browsable(false)
        ]
        public IGraphicSecurity ParentSecurity
        {
            get
            {
                return this.m_ParentSecurity;
            }
            set
            {
                this.m_ParentSecurity = value;
            }
        }

        public LocalSecurityConfig CanEditDoAction
        {
            get { return null;  }
        }

        public LocalSecurityConfig CanEsign
        {
            get { return null; }
        }

        #endregion

        #region IDisposable Members


        /// <summary>
        /// Turns change events into SetChanged calls: caption changes become "Caption", and script
        /// changes map to OnOpen, OnWhile or OnClose by a substring match on FunctionName.
        /// </summary>
        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == pCaption)
            {
                SetChanged("Caption");
            }
            else if (obj is GLogic)
            {
                // A change of only the HasError flag is ignored, so a change in error state is not
                // reported as an edit.
                if (e.PropertyName == "HasError")
                    return;

                if (((GLogic)obj).FunctionName.Contains("OnOpen"))
                {
                    SetChanged("OnOpen");
                }
                else if (((GLogic)obj).FunctionName.Contains("OnWhile"))
                {
                    SetChanged("OnWhile");
                }
                else if (((GLogic)obj).FunctionName.Contains("OnClose"))
                {
                    SetChanged("OnClose");
                }
            }
        }

        /// <summary>
        /// Same mapping as ProcessPropertyChanged, but for SetChanging before the change. There is
        /// no HasError filter, and the caption is not handled here.
        /// </summary>
        protected virtual void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj is GLogic && ((GLogic)obj).FunctionName.Contains("OnOpen"))
            {
                SetChanging("OnOpen");
            }
            else if (obj is GLogic && ((GLogic)obj).FunctionName.Contains("OnWhile"))
            {
                SetChanging("OnWhile");
            }
            else if (obj is GLogic && ((GLogic)obj).FunctionName.Contains("OnClose"))
            {
                SetChanging("OnClose");
            }
        }

        public GDocument ParentDocument
        {
            get
            {
                return m_ParentSecurity as GDocument;
            }
        }


        #endregion

        /// <summary>
        /// Returns the document's logical unit, or null when there is no parent document.
        /// </summary>
        internal ILogicalUnit GetDocumentUnit()
        {
            if (this.ParentDocument == null)
                return null;

            return ParentDocument.getDocumentUnit();
        }

        #region IGraphicObject Members

        public void UpdateEditDoActionComponents()
        {
        }

        public void CreateMarkers(double offsetX = 0, double offsetY = 0) { }

        public void DeleteMarkers() { }

        public bool MarkersAdded { get { return false; } }

        public void ResetFunctionNames()
        {
        }

        /// <summary>
        /// Assigns each existing script's Code to itself so the Code setter's work runs again; null
        /// scripts are skipped.
        /// </summary>
        public virtual void InitializeFunctionCode()
        {
            if (_OnOpen != null) _OnOpen.Code = _OnOpen.Code;
            if (_OnWhile != null) _OnWhile.Code = _OnWhile.Code;
            if (_OnClose != null) _OnClose.Code = _OnClose.Code;
        }

        #endregion


        [
            Browsable(false)
        ]
        public GGrouping ParentGroup
        {
            get
            {
                return null;
            }
            set
            {
                // Do nothing
            }
        }


        [
            Browsable(false)
        ]

        public string NamePrefix
        {
            get { return ""; }
        }

        #region IHasRegisteredHotKey Members

        public void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {

        }

        public void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {

        }

        public void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {

        }

        #endregion

        #region ISelectable Members

        public string HTMLHeadCode
        {
            get
            {
                return "";
            }
        }

        public string HTMLHeadDyn
        {
            get
            {
                return "";
            }
        }

        public string HTMLHeadScript
        {
            get
            {
                return "";
            }
        }

        public string HTMLBodyCode
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the page-level JavaScript for HTML export: a mousemove handler, OnOpen inside
        /// document-ready, OnWhile on a 300 ms setInterval, and an OnScreenClose function. A script
        /// with errors is replaced by a console.log of the error text.
        /// </summary>
        [
            Browsable(false)
        ]
        public string HTMLLogics
        {
            get
            {
                // The mousemove handler calls UpdateMousePointer only when the project setting for
                // event fall-through is on; otherwise it is an empty function.
                string scrMouseMove = "\tdocument.onmousemove = function(e){\n";
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.EventFallThroughObjects)
                    scrMouseMove += "\t\tUpdateMousePointer();\n";
                scrMouseMove += "\t};\n\n";

                string scrFunctions = "";
                string scrOnClose = "";
                string scrFunctionsWithVars = "";

                // Each script's JavaScript is fetched by the same generated name that
                // CsToJsObjectsList registers, then passed through RemovePHIFunctionPolymorphism
                // and FixObjectCalls with the document's object patterns.
                if (!String.IsNullOrEmpty(OnOpen.Code))
                {
                    if (OnOpen.HasError)
                        scrFunctionsWithVars = string.Format("console.log(\"{0}\");\n", StringTable.HtmlScriptError);
                    else
                        scrFunctionsWithVars = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(OnOpen.FunctionName), false, null);

                    scrFunctionsWithVars = RemovePHIFunctionPolymorphism(scrFunctionsWithVars);
                    scrFunctionsWithVars = FixObjectCalls(scrFunctionsWithVars, ParentDocument.RegexObjects);

                    scrFunctions += "\t\t//<!--OnOpen-->\n";
                    // When OnWhile also exists, finishOnOpenScript is declared false and set true
                    // at the end of the ready handler. The interval body returns early until then,
                    // so OnWhile does not run before OnOpen finishes.
                    if (!String.IsNullOrEmpty(OnWhile.Code))
                        scrFunctions += "\t\tvar finishOnOpenScript = false;\n";
                    scrFunctions += "\t\t$(document).ready(function() {\n\t\t\t\n" + scrFunctionsWithVars + "\n" + (!String.IsNullOrEmpty(OnWhile.Code) ? "\t\t\tfinishOnOpenScript = true;\n" : "") + "\t\t});\n";
                }

                if (!String.IsNullOrEmpty(OnWhile.Code))
                {
                    if (OnWhile.HasError)
                        scrFunctionsWithVars = string.Format("console.log(\"{0}\");\n", StringTable.HtmlScriptError);
                    else
                        scrFunctionsWithVars = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(OnWhile.FunctionName), false, null);

                    scrFunctionsWithVars = RemovePHIFunctionPolymorphism(scrFunctionsWithVars);
                    scrFunctionsWithVars = FixObjectCalls(scrFunctionsWithVars, ParentDocument.RegexObjects);

                    scrFunctions += "\t\t//<!--OnWhile-->\n";
                    // The "if (!finishOnOpenScript) return;" guard is added only when OnOpen has
                    // code, because only then is the flag declared.
                    scrFunctions += "\t\tsetInterval(function () {\n\t\t\t" + (String.IsNullOrEmpty(OnOpen.Code) ? "" : "if (!finishOnOpenScript) return;\n\t\t\t") + scrFunctionsWithVars + "\t\t}, " + 300 + ");\n";
                }

                // OnScreenClose always calls OnCloseChildDialog. Dialog screens also call
                // OnDialogClose, and then any OnClose script runs.
                scrOnClose += "\tfunction OnScreenClose()\n";
                scrOnClose += "\t{\n\t";
                scrOnClose += "\tOnCloseChildDialog();\n";

                if (ParentDocument.Dialog)
                    scrOnClose += "\t\tOnDialogClose();\n";

                if (!String.IsNullOrEmpty(OnClose.Code))
                {
                    if (OnClose.HasError)
                        scrFunctionsWithVars = string.Format("console.log(\"{0}\");\n", StringTable.HtmlScriptError);
                    else
                        scrFunctionsWithVars = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(OnClose.FunctionName), false, null);

                    scrFunctionsWithVars = RemovePHIFunctionPolymorphism(scrFunctionsWithVars);
                    scrFunctionsWithVars = FixObjectCalls(scrFunctionsWithVars, ParentDocument.RegexObjects);

                    scrOnClose += scrFunctionsWithVars + "\n\n";
                }

                // After the close script runs, local storage is cleared and the beforeunload
                // handler is removed.
                scrOnClose += "\t\twindow.localStorage.clear();\n";
                scrOnClose += "\t\twindow.onbeforeunload = null;\n";
                scrOnClose += "\t}\n";

                return scrMouseMove + scrFunctions + scrOnClose;
            }
        }

        public string HTMLExpressions
        {
            get
            {
                return "";
            }
        }

        public string HTMLScreenTagChanged
        {
            get
            {
                return "";
            }
        }

        public string HTMLScreenTagExpressions
        {
            get
            {
                return "";
            }
        }

        public string HTMLReloadCode
        {
            get
            {
                return "";
            }
        }

        [
            Browsable(false)
        ]
        public string HTMLLanguageCode
        {
            get
            {
                return "";
            }
        }

        private IDocumentLogic m_CompiledObject = null;

        [
            Browsable(false)
        ]
        public IDocumentLogic CompiledObject
        {
            get
            {
                return m_CompiledObject;
            }
            set
            {
                m_CompiledObject = value;
            }
        }

        #endregion

        #region ISecureContainer Members

        /// <summary>
        /// True if any existing script or the caption reports an error; scripts that were never
        /// created count as error-free.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (_OnOpen != null && _OnOpen.HasError)
                {
                    return true;
                }

                if (_OnWhile != null && _OnWhile.HasError)
                {
                    return true;
                }

                if (_OnClose != null && _OnClose.HasError)
                {
                    return true;
                }

                return pCaption.HasError;
            }
        }

        /// <summary>
        /// Validates all three scripts and the caption. The "&amp;=" steps make every part run and
        /// add its messages to errors even after an earlier one fails.
        /// </summary>
        public bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            bool bResult = true;


            // A script that is null or has no logical unit counts as valid. Otherwise its unit's
            // source is checked under the labels "On Open", "On While" or "On Close".
            bool b = (_OnOpen == null || _OnOpen.LogicalUnit == null) ? true : _OnOpen.Validate(_OnOpen.LogicalUnit.SourceCode, ref errors, "On Open", Name.Text, fileName);
            bResult &= b;
            b = (_OnWhile == null || _OnWhile.LogicalUnit == null) ? true : _OnWhile.Validate(_OnWhile.LogicalUnit.SourceCode, ref errors, "On While", Name.Text, fileName);
            bResult &= b;
            b = (_OnClose == null || _OnClose.LogicalUnit == null) ? true : _OnClose.Validate(_OnClose.LogicalUnit.SourceCode, ref errors, "On Close", Name.Text, fileName);
            bResult &= b;
            // The caption is validated with an empty source string under the label "Caption".
            b = pCaption.Validate("", ref errors, "Caption", Name.Text, fileName);

            bResult &= b;


            return bResult;
        }

        /// <summary>
        /// Re-enables change notification on size and location and registers this element's
        /// handlers on each existing script. The changing handler is skipped while subscribed.
        /// Always returns true.
        /// </summary>
        public bool SetNotificationChange()
        {
            Location.SetNotificationChange();
            Size.SetNotificationChange();

            if (_OnOpen != null)
            {
                _OnOpen.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                if (!IsSubscribed)
                    _OnOpen.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            if (_OnWhile != null)
            {
                _OnWhile.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                if (!IsSubscribed)
                    _OnWhile.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            if (_OnClose != null)
            {
                _OnClose.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                if (!IsSubscribed)
                    _OnClose.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            return true;
        }




        #endregion

        #region IRule Members


        [
            Browsable(false)
        ]
        public IEngine Engine
        {
            get { return _engine; }
        }


        #endregion

        #region IGeneratesJsObjects Members

        public void RegisterEvents()
        {

        }

        /// <summary>
        /// Each read builds a new list with one entry per non-empty script. The entry holds
        /// JavaScript parsed by the document, under the name from GenerateCsToJsFunctionName.
        /// </summary>
        public IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> CsToJsObjectsList = new List<CsToJsObject>();

                string s = "";
                string sResult = "";

                if (!String.IsNullOrEmpty(OnOpen.Code))
                {
                    // A script with errors is logged and marks the whole document as having an
                    // error, but it is still parsed and added to the list.
                    if (OnOpen.HasError)
                    {
                        GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name.Text, OnOpen.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }

                    s = ParentDocument.Parse(OnOpen.Code, out sResult);
                    CsToJsObjectsList.Add(new CsToJsObject(GenerateCsToJsFunctionName(OnOpen.FunctionName), s, true, "void"));
                }

                if (!String.IsNullOrEmpty(OnWhile.Code))
                {
                    if (OnWhile.HasError)
                    {
                        GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name.Text, OnWhile.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }


                    s = ParentDocument.Parse(OnWhile.Code, out sResult);
                    CsToJsObjectsList.Add(new CsToJsObject(GenerateCsToJsFunctionName(OnWhile.FunctionName), s, true, "void"));
                }

                if (!String.IsNullOrEmpty(OnClose.Code))
                {
                    if (OnClose.HasError)
                    {
                        GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name.Text, OnClose.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }

                    s = ParentDocument.Parse(OnClose.Code, out sResult);
                    CsToJsObjectsList.Add(new CsToJsObject(GenerateCsToJsFunctionName(OnClose.FunctionName), s, true, "void"));
                }

                s = null;
                return CsToJsObjectsList;
            }
        }

        /// <summary>
        /// Builds "document_element_function". For example, document "Main" and function "OnOpen"
        /// give "Main_GViewElement_OnOpen", since Name.Text is fixed.
        /// </summary>
        public string GenerateCsToJsFunctionName(string sFunctionName)
        {

            return string.Format("{0}_{1}_{2}", ParentDocument.Name, Name.Text, sFunctionName);
        }

        #endregion

        /// <summary>
        /// Categories shown expanded in the property grid, initially the Info category; the getter
        /// re-creates the list if it is null, as it is after loading.
        /// </summary>
        private List<string> _Categories = new List<string>() { StringTable.Category_Info };

        [
                Browsable(false)
        ]
        public List<string> ExpandedPropertiesCategories
        {
            get
            {
                if (_Categories == null)
                    _Categories = new List<string>() { StringTable.Category_Info };
                return _Categories;
            }
        }

        public void StartSecurity()
        {
        }

        #region IStyle Members

        public Style GetObjectStyle(string styleName)
        {
            return null;
        }

        public void RegisterGetObjectStyle(GetObjectStyleHandler handler)
        {
        }

        public void UnregisterGetObjectStyle(GetObjectStyleHandler handler)
        {
            //Do Nothing
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Set once disposal has finished, so later Dispose calls return at once.
        /// </summary>
        bool existing = false;

        /// <summary>
        /// With disposing true, each owned part is released: caption, size, location, the three
        /// scripts and the name are unhooked where needed, disposed and nulled. The timer is
        /// stopped and the references are cleared before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (existing)
                return;

            if (disposing)
            {
                if (pCaption != null)
                {
                    // The new delegate wraps the same method and target as the one registered, so
                    // it names the same handler.
                    pCaption.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    pCaption.Dispose();
                    pCaption = null;
                }

                if (pSize != null)
                {
                    pSize.Dispose();
                    pSize = null;
                }

                if (pLocation != null)
                {
                    pLocation.Dispose();
                    pLocation = null;
                }

                if (_OnOpen != null)
                {
                    _OnOpen.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _OnOpen.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                    _OnOpen.Dispose();
                    _OnOpen = null;
                }

                if (_OnWhile != null)
                {
                    _OnWhile.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _OnWhile.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                    _OnWhile.Dispose();
                    _OnWhile = null;
                }

                if (_OnClose != null)
                {
                    _OnClose.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _OnClose.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                    _OnClose.Dispose();
                    _OnClose = null;
                }

                if (pName != null)
                {
                    pName.Dispose();
                    pName = null;
                }

                if (_Categories != null)
                {
                    _Categories.Clear();
                    _Categories = null;
                }

                // Stopping the timer keeps ticks from running OnWhile on a disposed element.
                if (_OnWhileTimer != null)
                    _OnWhileTimer.Stop();

                _OnWhileTimer = null;

                m_ParentSecurity = null;
                pObject = null;
                m_CompiledObject = null;
                _engine = null;
            }

            // The base class is disposed before the flag is set, so a second call skips both this
            // body and the base.
            base.Dispose(disposing);
            existing = true;
        }
        #endregion
    }

}
