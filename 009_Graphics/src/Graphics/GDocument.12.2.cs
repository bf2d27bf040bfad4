/*
 * Defines how a graphics document is serialized and how it attaches to and detaches from a running
 * engine. The data-contract attributes and the known-type list let the polymorphic object list,
 * brushes, images and transforms round-trip through DataContractSerializer. Subscribe works in
 * both directions from its activate flag. It subscribes the base document, loads the first view
 * element's container, and loads the compiled logic. For user objects it wires screen-tag scripts
 * to the document logic. It then registers or removes window and title change handlers and
 * subscribes the view element. Language changes are marshalled onto the host window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Properties;
using Graphics.Dialogs.Controls;
using Kernel.Tag;
using Kernel.Engine;
using ConfigSuite;
using Kernel;
using Newtonsoft.Json;
using ConfigSuite.Security;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Kernel.Logic;
namespace Graphics
{
    // DataContractSerializer only accepts concrete types listed here when they sit behind
    // interface, object or base-typed members such as the graphic object list, so a new graphic
    // object or brush type must be added or serializing a document holding it throws.
    [DataContract (Name = nameof(GDocument), Namespace = "Graphics")]
    [KnownType(typeof(GLabel))]
    [KnownType(typeof(GMatrixGrid))]
    [KnownType(typeof(GGroupbox))]
    [KnownType(typeof(GGrouping))]
    [KnownType(typeof(GNetControl))]
    [KnownType(typeof(EventsConfiguration))]
    [KnownType(typeof(PropertiesConfiguration))]
    [KnownType(typeof(MethodsConfiguration))]
    [KnownType(typeof(GTab))]
    [KnownType(typeof(GGroupScreen))]
    [KnownType(typeof(GMenu))]
    [KnownType(typeof(GTrend))]
    [KnownType(typeof(GUserObject))]
    [KnownType(typeof(GBarGraph))]
    [KnownType(typeof(GScatterGraph))]
    [KnownType(typeof(GPieGraph))]
    [KnownType(typeof(GButton))]
    [KnownType(typeof(GSlider))]
    [KnownType(typeof(GVideoPlayer))]
    [KnownType(typeof(GEllipse))]
    [KnownType(typeof(GCheckBox))]
    [KnownType(typeof(GTextBox))]
    [KnownType(typeof(GLocation))]
    [KnownType(typeof(GSize))]
    [KnownType(typeof(GBrowserCtrl))]
    [KnownType(typeof(object[]))]
    [KnownType(typeof(GLogicalUnit))]
    [KnownType(typeof(GLogicalUnitItem))]
    [KnownType(typeof(GLogicalExpr))]
    [KnownType(typeof(GLogicalExprItem))]
    [KnownType(typeof(GComboBox))]
    [KnownType(typeof(GSymbol))]
    [KnownType(typeof(GPolygon))]
    [KnownType(typeof(GSmartMessage))]
    [KnownType(typeof(GDataGrid))]
    [KnownType(typeof(GDashboard))]
    [KnownType(typeof(GListBox))]
    [KnownType(typeof(GDateTimePicker))]
    [KnownType(typeof(GTrendScottPlot))]
    [KnownType(typeof(BitmapImage))]
    [KnownType(typeof(MatrixTransform))]
    [KnownType(typeof(GLine))]
    [KnownType(typeof(LinearGradientBrush))]
    [KnownType(typeof(ImageBrush))]
    [KnownType(typeof(SolidColorBrush))]
    [KnownType(typeof(GAlarm))]
    [KnownType(typeof(GPolyLine))]
    [KnownType(typeof(GBitmap))]
    [KnownType(typeof(GRadioButton))]
    [KnownType(typeof(RadialGradientBrush))]
    [KnownType(typeof(MultiTagViewer))]
    [KnownType(typeof(GRectangle))]
    [KnownType(typeof(GViewElement))]
    public partial class GDocument  : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        ILogicalCompiler logicalCompiler;

        // Serialized under the fixed name "GraphicObjects", so the name keeps stored documents
        // readable even if the field is renamed. Subscribe searches this list for the view
        // element.
        [DataMember(Name = "GraphicObjects")]
        private List<IGraphicObject> graphicObjects;
        [DataMember(Name = "WindowSize")]
        private GSize windowSize;
        [DataMember(Name = "WindowLocation")]
        private GLocation windowLocation;
        [DataMember(Name = "TitleExpr")]
        private GExpr titleExpr;
        [DataMember(Name = "ScreenTags")]
        private DictionaryOfScreenTags screenTags;
        // Not a data member; Subscribe looks it up again from graphicObjects on every call.
        private GViewElement viewElement;
        // Read only by OnLanguageChanged to find a dispatcher; while it or its Container is null,
        // language changes are ignored.
        private IGWindow hostWindow;
        private IEngine engine;
        // When set, Subscribe returns at once in both directions and changes nothing.
        private bool isCleanupPending;
        public IDocumentLogic DocLogic { get; set; }
        // AsReadOnly wraps the list rather than copying it, so callers see later changes but
        // cannot add or remove items.
        public System.Collections.ObjectModel.ReadOnlyCollection<IGraphicObject> Items => graphicObjects.AsReadOnly();
        public virtual GSize WindowSize
        {
            get { return windowSize; }
            set { windowSize = value; }
        }
        public virtual GExpr Title
        {
            get { return titleExpr; }
            set { titleExpr = value; }
        }
        // Gates the screen-tag script wiring done in both branches of Subscribe.
        public virtual bool IsUserObject { get { return isUserObject; } set { isUserObject = value; } }
        public override void Subscribe(IEngine eng, bool activate)
        {
            if (isCleanupPending)
                return;

            // Stored before the base call because the deactivate branch below unsubscribes logical
            // units with this engine.
            engine = eng;
            base.Subscribe(eng, activate);

            // Only the first GViewElement is used; the as-cast yields null when the list holds
            // none, and then container loading and the window handlers further down are skipped.
            viewElement = graphicObjects.FirstOrDefault(item => item is GViewElement) as GViewElement;
            if (viewElement is object && !viewElement.Disposed)
            {
                LoadContainer();
            }

            if (activate)
            {
                InitializeLogicCompiler();

                logicalCompiler.EditorType = "Graphics";

                // Compiles only when the compiler file is missing on disk; an existing file is
                // loaded as is. The cast throws if the compiler is not a LogicalCompilerScript.
                if (!System.IO.File.Exists(((LogicalCompilerScript)logicalCompiler).CompilerFile))
                {
                    logicalCompiler.Compile(true);
                }

                // On load failure the base subscription from above is reversed and the method
                // returns before any handler, title or language hookup. A container already loaded
                // above is left loaded.
                if (!logicalCompiler.Load())
                {
                    base.Subscribe(eng, false);
                    return;
                }

                if (IsUserObject)
                {
                    // Points each screen tag's on-change logical unit at the document logic, so
                    // those scripts run against it. Tags without a script or unit are skipped.
                    if (DocLogic is object)
                    {
                        foreach (var screentag in screenTags.Items)
                        {
                            if (screentag.OnChangeScript != null)
                            {
                                if (screentag.OnChangeScript.LogicalUnit is object)
                                {
                                    screentag.OnChangeScript.LogicalUnit.CompiledObject = this.DocLogic;
                                }
                            }
                        }
                        // These two registrations are paired with the unregistrations in the
                        // deactivate branch.
                        DocLogic.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(CompiledObject_ScreenTagChangedDelegate));
                        DocLogic.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(CompiledObject_ScreenTagChangingDelegate));
                    }
                }

                // The event is static, so until deactivation it holds a reference to this
                // document.
                Kernel.Helpers.LanguageHelper.SetSelectedLanguageEvent += OnLanguageChanged;
            }
            else
            {
                if (IsUserObject)
                {
                    if (DocLogic is object)
                    {
                        foreach (var item in screenTags.Items)
                        {
                            if (item.OnChangeScript != null)
                            {
                                if (item.OnChangeScript.LogicalUnit is object)
                                {
                                    // Only units that are currently subscribed are unsubscribed,
                                    // each with its own ID from GetLogicID.
                                    if (item.OnChangeScript.LogicalUnit.IsSubscribed)
                                    {
                                        item.OnChangeScript.LogicalUnit.Subscribe(engine, this, item.GetLogicID(item.OnChangeScript.LogicalUnit), false);
                                    }
                                    item.OnChangeScript.LogicalUnit.CompiledObject = null;
                                    if (item.OnChangeScriptEvent is object)
                                    {
                                        if (item.OnChangeScriptEvent.Item2 is object)
                                        {
                                            // The tuple's second item is unsubscribed using its
                                            // first item; tags with no tuple or no second item are
                                            // skipped.
                                            item.OnChangeScriptEvent.Item2.Subscribe(item.OnChangeScriptEvent.Item1, false, false);
                                        }
                                    }
                                }
                            }
                        }
                        DocLogic.UnregisterOnScreenTagChanged(new ScreenTagChangedHandler(CompiledObject_ScreenTagChangedDelegate));
                        DocLogic.UnregisterOnScreenTagChanging(new ScreenTagChangingHandler(CompiledObject_ScreenTagChangingDelegate));
                        // Runs after the document logic handlers are removed, so no tag change
                        // reaches this document during the cleanup.
                        RemoveScreenTagsItemsEvents();
                    }
                }

                Kernel.Helpers.LanguageHelper.SetSelectedLanguageEvent -= OnLanguageChanged;
            }

            if (viewElement is object && !viewElement.Disposed)
            {
                // Called in both directions, before the handlers are registered or removed.
                windowSize.SetNotificationChange();
                windowLocation.SetNotificationChange();

                if (activate)
                {
                    windowSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    windowLocation.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(Title_AcceptExpressionValueEvent));
                }
                else
                {
                    windowSize.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    windowLocation.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(Title_AcceptExpressionValueEvent));
                }

                // The view element is switched after the document's own window and title handlers.
                viewElement.Subscribe(eng, activate);

                if (activate)
                {
                    // Seeds the height from the tag's expression text. Text equal to the default
                    // script value's string is skipped. If the text is "600", it parses and
                    // _Height becomes 600.0; non-numeric text leaves the height unchanged.
                    if (WindowSize.DisplayHeightTag.LogicalExpr is object && WindowSize.DisplayHeightTag.LogicalExpr.HasTagExpression)
                    {
                        ScriptVar scriptVar = ScriptTagWrapper.Default.Value;
                        if (!scriptVar.ToString().Equals(WindowSize.DisplayHeightTag.Expression))
                        {
                            if (double.TryParse(WindowSize.DisplayHeightTag.Expression, out double resY))
                            {
                                WindowSize._Height = resY;
                            }
                        }
                    }

                    // Same rule as the height above, applied to _Width.
                    if (WindowSize.DisplayWidthTag.LogicalExpr is object && WindowSize.DisplayWidthTag.LogicalExpr.HasTagExpression)
                    {
                        ScriptVar scriptVar = ScriptTagWrapper.Default.Value;
                        if (!scriptVar.ToString().Equals(WindowSize.DisplayWidthTag.Expression))
                        {
                            if (double.TryParse(WindowSize.DisplayWidthTag.Expression, out double resX))
                            {
                                WindowSize._Width = resX;
                            }
                        }
                    }
                }
            }

            // Set on every call, whatever the direction or whether the view element exists.
            Title.AcceptReservedWords = true;
            titleExpr.SubscribeQualities(eng, activate);

            // After a deactivation or a failed logic load the base is not subscribed, so the
            // pending open value is kept for a later activation.
            if (!base.IsSubscribed)
                return;

            // Applies the open value once and clears it, so later activations keep the current
            // title expression.
            if (Title.OnOpenValue != null)
            {
                Title.Expression = Title.OnOpenValue;
                Title.OnOpenValue = null;
            }
        }

        // The language argument is not used; ApplyLanguage reads the current state itself. Nothing
        // happens while the language feature is disabled.
        private void OnLanguageChanged(string language)
        {
            if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                return;

            Dispatcher dispatcher = null;
            if (hostWindow != null && hostWindow.Container is object)
            {
                dispatcher = hostWindow.Container.Dispatcher;
            }

            if (dispatcher != null)
            {
                // Invoke blocks the raising thread until ApplyLanguage has finished on the
                // container's dispatcher thread.
                dispatcher.Invoke(new Action(ApplyLanguage));
            }
        }

    }
}
