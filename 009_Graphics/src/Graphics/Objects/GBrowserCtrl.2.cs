/*
 * Shows a web page chosen by a URL expression, and renders it three ways: a WebView2 at runtime, a
 * static placeholder image in the designer, and an iframe with generated JavaScript for HTML
 * export. CreateComponent builds the visuals inside a UniformGrid. When the object is subscribed,
 * LoadComponentData starts InitializeWebView2Async. That method creates a WebView2 environment
 * with a local cache folder, normalizes the URL through GetCorrectedWebUrl and sets the source,
 * keeping a progress bar in view until NavigationCompleted. Later URL changes reach
 * ProcessPropertyChanged and are navigated by Send, and IsEnabled changes are pushed into the page
 * by injected script. SetNotificationChange must have run for those change events to arrive, and
 * Dispose unregisters them and releases the WebView2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Runtime.Serialization;
using WPFHelpers.Compilers;
using Kernel;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Resources;
using Kernel.Security;
using Kernel.Tag;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using System.Text;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using ConfigSuite.ProjectSettings;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.ScriptObjects;
using System.Net.NetworkInformation;
using System.Threading;
using Editors.EditorsNames;
using WPFToolkit.Extended.Navigation;
using Editors;

namespace Graphics.Objects
{
    /// <summary>
    /// Of the fields declared here, only the URL expression is persisted; the visual controls are
    /// rebuilt by CreateComponent after loading.
    /// </summary>
    [DataContract(Name = "GBrowser", Namespace = "Graphics.Objects")]
    [AttributeDisplayNameAttribute("DisplayName_GBrowser")]
    public class GBrowserCtrl : AbstractGObjectWithoutAction, IEventHandler
    {
        /// <summary>
        /// URL expression whose Expression text is what gets navigated; a non-null LogicalExpr
        /// marks it as computed, and HTML export then fills the iframe source from script instead
        /// of a fixed src.
        /// </summary>
        [DataMember(Name = "Url")]
        private GExpr m_sUrl;

        /// <summary>
        /// Runtime-only browser, null in the designer; it starts collapsed so the progress bar
        /// fills the area until the first navigation completes.
        /// </summary>
        private WebView2 m_webView;
        /// <summary>
        /// Runtime-only loading indicator, swapped with the WebView2 by ShowProgressBar and the
        /// NavigationCompleted handler.
        /// </summary>
        private ProgressBar m_progressBar;
        /// <summary>
        /// Designer-only placeholder shown instead of a live page.
        /// </summary>
        private Image m_imgDefaultWebPage;
        /// <summary>
        /// Container returned as the component; it is created once and reused by later
        /// CreateComponent calls.
        /// </summary>
        private UniformGrid m_oUniformGrid;
        /// <summary>
        /// Set after EnsureCoreWebView2Async so that a repeated initialization skips attaching the
        /// core again.
        /// </summary>
        private bool m_bIsInitialized;
        
        /// <summary>
        /// Initializes a new instance of the GBrowserCtrl class.
        /// </summary>
        public GBrowserCtrl()
            : base()
        {
            // Created before SetDefaults, which writes into this expression.
            m_sUrl = new GExpr();
            
            // SetDefaults is declared with new, so it runs here explicitly; a call made through a
            // base-typed reference reaches the base version instead.
            SetDefaults();
        }

        /// <summary>
        /// Sets a all properties and variables to the default values.
        /// </summary>
        public new void SetDefaults()
        {
            // Default for a freshly created object; deserialized objects keep their stored
            // expression because OnDeserialized does not reset it.
            m_sUrl.Expression = "https://quamelin.example/";
            // The property name is used in HTML save error messages about this expression.
            m_sUrl.PropertyName = "Url";
            m_sUrl.AcceptDoubleTagIdentifier = true;
        }

        /// <summary>
        /// Gets the name of the prefix.
        /// </summary>
        /// <remarks>
        /// This is a defaull value for the object name. The prefix will be used following by a consecutive number.
        /// </remarks>
        [Browsable(false)]
        public override string NamePrefix
        {
            // Localized prefix that is combined with a consecutive number to name new instances.
            get { return StringTable.GBrowser_NamePrefix; }
        }

        #region AbstractGObjectWithoutAction abstract methods implementation
        /// <summary>
        /// Creates the object representation.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            // Once disposed, nothing is built and null is returned.
            if (!disposed)
            {
                // Runtime gets the live browser and progress bar; the designer only gets the
                // static image.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // Existing controls are reused so that repeated calls do not create a second
                    // browser.
                    if (m_webView == null)
                    {
                        m_webView = new WebView2();
                        m_webView.Visibility = Visibility.Collapsed;
                    }

                    if (m_progressBar == null)
                    {
                        m_progressBar = new ProgressBar();
                        m_progressBar.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        m_progressBar.Height = 20;
                        // Indeterminate because no download progress is reported to the bar.
                        m_progressBar.IsIndeterminate = true;
                    }
                }
                else
                {
                    // The image path is relative, so it resolves against the application's base
                    // location.
                    m_imgDefaultWebPage = new Image();
                    m_imgDefaultWebPage.Source = new BitmapImage(new Uri(@"images/BrowserEngineering.png", UriKind.RelativeOrAbsolute));
                }

                // Children are added only when the grid is first created, so controls made by
                // later calls are not attached.
                if (m_oUniformGrid == null)
                {
                    m_oUniformGrid = new UniformGrid();
                    m_oUniformGrid.Background = System.Windows.Media.Brushes.Transparent;

                    // UniformGrid lays out only non-collapsed children, so whichever of the
                    // progress bar and WebView2 is visible fills the whole area.
                    if (m_progressBar != null)
                    {
                        m_oUniformGrid.Children.Add(m_progressBar);
                    }
                    if (m_webView != null)
                    {
                        m_oUniformGrid.Children.Add(m_webView);
                    }
                    if (m_imgDefaultWebPage != null)
                    {
                        m_oUniformGrid.Children.Add(m_imgDefaultWebPage);
                    }
                }

                return m_oUniformGrid;
            }

            return null;
        }

        /// <summary>
        /// Completes the instantiation of the object.
        /// </summary>
        public override void LoadContainer()
        {
            // On the thread named SaveHTMLThread nothing is attached; on any other thread the base
            // container is loaded and the URL expression gets this object as its container.
            if (Thread.CurrentThread.Name != "SaveHTMLThread")
            {
                base.LoadContainer();
                m_sUrl.Container = this;
            }
        }

        /// <summary>
        /// Completes the instantiation of the object.
        /// </summary>
        public override void CleanContainer()
        {
            // Detaches the URL expression after the base cleanup, mirroring LoadContainer.
            base.CleanContainer();
            m_sUrl.Container = null;
        }

        private string GetCorrectedWebUrl()
        {
            string sWebUrl = m_sUrl.Expression;

            // A missing expression or the fixed marker string means "load nothing", which callers
            // treat differently from an invalid URL.
            if (string.IsNullOrEmpty(sWebUrl) || sWebUrl == "?????")
            {
                return "";
            }

            if (Uri.IsWellFormedUriString(sWebUrl, UriKind.Absolute))
            {
                return sWebUrl;
            }

            // The text already has a scheme but is still malformed, and prefixing another scheme
            // cannot make it valid.
            if (sWebUrl.StartsWith("http://") || sWebUrl.StartsWith("https://"))
            {
                return null;
            }

            sWebUrl = "https://" + sWebUrl;

            if (Uri.IsWellFormedUriString(sWebUrl, UriKind.Absolute))
            {
                return sWebUrl;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and every exception must be handled
        /// inside. Steps run in order: return unless subscribed, build the environment, attach the
        /// core once, hook NavigationCompleted, then set the source.
        /// </summary>
        private async void InitializeWebView2Async()
        {
            try
            {
                if (!IsSubscribed)
                {
                    return;
                }

                // Browser data such as cache and cookies is kept in a folder under the user's
                // local application data, shared by every browser object.
                String sCachePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\QUAMELIN SmartView\\GBrowser_Cache";

                // A null browser folder makes WebView2 use the installed runtime; if none is
                // installed, this throws WebView2RuntimeNotFoundException, which is handled below.
                var environment = await CoreWebView2Environment.CreateAsync(null, sCachePath);

                if (!m_bIsInitialized)
                {
                    await m_webView.EnsureCoreWebView2Async(environment);
                }

                m_bIsInitialized = true;

                // The handler reveals the WebView2 and applies the enabled state once a navigation
                // finishes.
                m_webView.NavigationCompleted += webViewBrowser_NavigationCompleted;

                String sUrlToNavigate = GetCorrectedWebUrl();

                // An invalid URL hides the progress bar and logs an error; the WebView2 stays
                // collapsed, so the area stays blank.
                if (sUrlToNavigate == null)
                {
                    m_progressBar.Visibility = Visibility.Collapsed;
                    String sErrorMessage = string.Format(StringTable.GBrowserCtrl_NotLoad, Name.Text);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.WEBBROWSER, sErrorMessage);
                    return;
                }
                else if(sUrlToNavigate == String.Empty)
                {
                    // Nothing is configured, so there is only the spinner to hide and no error is
                    // logged.
                    m_progressBar.Visibility = Visibility.Collapsed;
                    return;

                }

                try
                {
                    // Setting Source starts navigation; NavigationCompleted then swaps the
                    // progress bar for the page.
                    m_webView.Source = new Uri(sUrlToNavigate);
                }
                catch
                {
                    m_progressBar.Visibility = Visibility.Collapsed;
                    String sErrorMessage = string.Format(StringTable.GBrowserCtrl_NotLoad, Name.Text);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.WEBBROWSER, sErrorMessage);
                }
            }
            catch (Microsoft.Web.WebView2.Core.WebView2RuntimeNotFoundException)
            {
                // The WebView2 runtime is missing, so a wrapping text message is added to the grid
                // in place of a page, and a warning is logged.
                m_progressBar.Visibility = Visibility.Collapsed;

                // Component is the UniformGrid built by CreateComponent; if the cast fails,
                // nothing is shown or logged.
                var myGrid = Component as UniformGrid;

                if (myGrid != null)
                {
                    var oTextBlock = new TextBlock
                    {
                        TextWrapping = TextWrapping.Wrap,
                        Text = StringTable.Browser_NonEdgeInstalled,
                        ToolTip = StringTable.Browser_NonEdgeInstalled
                    };

                    myGrid.Children.Add(oTextBlock);

                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.WEBBROWSER, StringTable.Browser_NonEdgeInstalled);
                }
            }
            catch (Exception exception)
            {
                // Any other failure is only logged, and the progress bar keeps its current
                // visibility.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.WEBBROWSER, StringTable.GBrowser_NamePrefix, exception);
            }
        }

        /// <summary>
        /// NavigationCompleted fires for failed navigations too, so an error page is also revealed.
        /// The condition makes the swap happen only after the first load or after ShowProgressBar.
        /// </summary>
        private void webViewBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (m_webView.Visibility != Visibility.Visible || m_progressBar.Visibility == Visibility.Visible)
            {
                m_webView.Visibility = Visibility.Visible;
                m_progressBar.Visibility = Visibility.Collapsed;
                // A new document does not keep script styles from the previous one, so the enabled
                // state is applied again for each revealed page.
                SetJsControlSize();
            }
        }

        /// <summary>
        /// Mirrors IsEnabled on the grid and the WebView2, and injects script that blocks or
        /// restores mouse interaction and scrolling inside the page body. The script calls are not
        /// awaited.
        /// </summary>
        private void SetJsControlSize()
        {
            m_oUniformGrid.IsEnabled = IsEnabled.ExpressionBool;

            if (IsEnabled.ExpressionBool)
            {
                if (m_webView != null)
                {
                    m_webView.IsEnabled = true;

                    var webView2 = m_webView.CoreWebView2;
                    // CoreWebView2 is null until initialization finishes; in that case only the
                    // WPF state changes, and the page receives the script on the next revealing
                    // NavigationCompleted.
                    if (webView2 != null)
                    {
                        webView2.ExecuteScriptAsync
                        (@"
                        document.body.style.pointerEvents = 'auto'; 
                        document.body.style.overflow = 'auto';
                    ");
                    }
                }
            }
            else
            {
                if (m_webView != null)
                {
                    m_webView.IsEnabled = false;

                    var webView2 = m_webView.CoreWebView2;
                    if (webView2 != null)
                    {
                        webView2.ExecuteScriptAsync
                        (@"
                        document.body.style.pointerEvents = 'none'; 
                        document.body.style.overflow = 'hidden';
                    ");
                    }
                }
            }
        }

        /// <summary>
        /// Loads the component data.
        /// </summary>
        protected override void LoadComponentData()
        {
            // When CheckViability fails, neither the browser nor the base data is loaded.
            if (!CheckViability())
            {
                return;
            }

            if (IsSubscribed)
            {
                // Started without awaiting, so base.LoadComponentData runs while the WebView2 is
                // still initializing.
                InitializeWebView2Async();
            }

            base.LoadComponentData();
        }
        #endregion

        #region IObject implementation
        /// <summary>
        /// Gets or sets the url.
        /// </summary>
        /// <value>The url expression.</value>
        [AttributeCategory("Category_Configuration"), OrderCategoryAttribute(13)]
        [AttributeDisplayName("DisplayName_Browser_url"), AttributeDescription("Description_Browser_url"), AttributeTooltip("PropertyGrid_Config_UrlToOpen")]
        public GExpr Url
        {
            // Returns the same expression instance that the change handlers were registered on.
            get { return m_sUrl; }
            set
            {
                // Clone uses this setter to assign the result of GExpr.Clone to the copy.
                m_sUrl = value;
            }
        }
        #endregion

        /// <summary>
        /// Gets the logical units of this object.
        /// </summary>
        /// <param name="units"></param>
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            // Adds no logical units beyond those of the base object.
            base.GetLogics(units);
        }

        /// <summary>
        /// Sets all default object values for objects initial values.
        /// </summary>
        public override void SetObjectInitValues()
        {
            // Resets the URL to its initial value only when it is not tag-driven and differs from
            // that value. The progress bar is shown first, so the WebView2 stays hidden until the
            // next NavigationCompleted.
            base.SetObjectInitValues();

            if (m_sUrl != null)
            {
                if (m_sUrl.LogicalExpr == null || !m_sUrl.LogicalExpr.HasTagExpression)
                {
                    if (m_sUrl.Expression != m_sUrl.InitialValue)
                    {
                        ShowProgressBar();
                        m_sUrl.Expression = m_sUrl.InitialValue;
                    }
                }
            }
        }

        /// <summary>
        /// Processes the events emited by the tags bound to this object.
        /// </summary>
        /// <param name="ev">The event to be processed.</param>
        public void ProcessEvent(IEvent ev)
        {
        }

        /// <summary>
        /// Gets the type of the Script Object Wrapper for this object on Script API (.net)
        /// </summary>
        /// <returns></returns>
        public override Type getScriptWrapper()
        {
            // Type that the .NET script API exposes for this object.
            return typeof(IBrowser);
        }

        /// <summary>
        /// Gets the Script Object Wrapper for this object, that references a real instance of the object.
        /// </summary>
        /// <returns></returns>
        public override IAbstractGObject getScriptWrapperObject()
        {
            // Each call returns a new wrapper around this instance.
            return new ScriptBrowser(this);
        }

        /// <summary>
        /// DataContract deserialization runs no constructor, so the expression settings and the
        /// permission configs are set up here instead.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            if (m_sUrl != null)
            {
                m_sUrl.IsEnabled = true;
                m_sUrl.PropertyName = "Url";
                m_sUrl.AcceptDoubleTagIdentifier = true;
            }

            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.CanEditDoAction);
            m_oCanEsignPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.CanEsign);
        }

        private void Send(string url)
        {
            try
            {    
                m_webView.CoreWebView2.Navigate(url);
            }
            catch (System.ArgumentException)
            {
                if (url.StartsWith("https:"))
                {
                    m_progressBar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Adiciona o "https://" no início
                    try
                    {
                        url = "https://" + url;
                        m_webView.CoreWebView2.Navigate(url);
                    }
                    catch
                    {
                        m_progressBar.Visibility = Visibility.Collapsed;
                        String sErrorMessage = string.Format(StringTable.GBrowserCtrl_NotLoad, Name.Text);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.WEBBROWSER, sErrorMessage);
                    }
                    
                }
            }
            catch (Exception)
            {
                m_progressBar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the preview object for designer.
        /// </summary>
        /// <returns></returns>
        public WebView2 GetPreviewObject()
        {
            // Null in the designer, where no WebView2 is created.
            return m_webView;
        }

        /// <summary>
        /// Ignored until the component exists; the IsCommonPropertyEqual and Error notifications
        /// are also ignored.
        /// </summary>
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (_component == null)
            {
                return;
            }

            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (e.PropertyName == "Error")
            {
                return;
            }

            // A URL change navigates at once only when subscribed and the core is ready; otherwise
            // InitializeWebView2Async reads the current expression when it runs. The change is
            // reported in either case.
            if (obj == m_sUrl)
            {
                if (IsSubscribed)
                {
                    if (m_webView.CoreWebView2 != null)
                    {
                        Send(m_sUrl.Expression);
                    }
                }

                SetChanged("Expression");

                return;
            }
            else if (obj == IsEnabled)
            {
                // Without CanEditDoAction permission, the change is neither applied to the page
                // nor reported, and the base handler is not reached.
                if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                {
                    return;
                }

                SetJsControlSize();
                SetChanged("IsEnabled");
                return;
            }
            base.ProcessPropertyChanged(obj, e);
        }

        /// <summary>
        /// InitializeWebView2Async must have created the progress bar and WebView2 before this is
        /// called; NavigationCompleted undoes the swap.
        /// </summary>
        public void ShowProgressBar()
        {
            m_progressBar.Visibility = Visibility.Visible;
            m_webView.Visibility = Visibility.Collapsed;
        }

        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // URL changes are announced under the name Url; every other source goes to the base
            // handler.
            if (obj == m_sUrl)
            {
                SetChanging("Url");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }

        /// <summary>
        /// Hooks the URL expression into this object's validation and change handlers; Dispose
        /// unregisters the same three. Returns true after the base registration runs.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            m_sUrl.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

            m_sUrl.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_sUrl.RegisterOnPropertyChanging(ProcessPropertyChanging);
            
            return true;
        }

        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> oCsToJsObjectsList = base.CsToJsObjectsList;

                string sExceptionMessage;

                // The expression is wrapped as a variable assignment so the document parser can
                // treat it as a JavaScript statement.
                String value_1 = "var a = " + m_sUrl.Expression + ";";
                value_1 = ParentDocument.Parse(value_1, out sExceptionMessage, false, false).TrimEnd('\n');

                // A bridge entry is considered only when parsing reports a problem or the
                // expression contains '@'; otherwise the base list is returned unchanged.
                if (!string.IsNullOrEmpty(sExceptionMessage) || m_sUrl.Expression.Contains('@'))
                {
                    if (m_sUrl.LogicalExpr == null)
                    {
                        // Attaches this object as the container, as LoadContainer would, before
                        // the error and LogicalExpr checks below.
                        this.m_sUrl.Container = this;
                    }

                    if (m_sUrl.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(
                               new ExprNotExecutedExpection(
                                       String.Format(StringTable.HTMLSave_ExprException,
                                                   Name.Text,
                                                   m_sUrl.PropertyName,
                                                   m_sUrl.Error)), ParentDocument);
                        // A URL expression error is logged and marks the whole document as failed
                        // instead of adding a bridge entry.
                        ParentDocument.HasError = true;
                    }
                    else if (m_sUrl.LogicalExpr != null)
                    {
                        // Registers a C#-to-JavaScript function named after the expression's
                        // logical function, so the exported page can evaluate the URL through it.
                        oCsToJsObjectsList.Add(
                            new CsToJsObject(GenerateCsToJsFunctionName(m_sUrl.LogicalExpr.FunctionName),
                                            value_1,
                                            m_sUrl.AssignValueToFirstTag,
                                            "void"));
                    }
                }

                return oCsToJsObjectsList;
            }

        }

        public override string GetStyle
        {
            get
            {
                double value;

                // Size is rounded to whole pixels, for example 120.6 becomes 121, while the
                // position is truncated by the int cast, so 10.7 becomes 10.
                value = (int)Math.Round(Size.Width.Value.Value, 0);
                double width = value;

                value = (int)Math.Round(Size.Height.Value.Value, 0);
                double height = value;

                // The comma-to-period replacement keeps the CSS numbers valid when the current
                // culture writes a decimal comma.
                return string.Format("style=\"text-indent:5px; position:absolute; left:{0}px; top:{1}px; width:{2}px; height:{3}px; z-index:{4}; outline:none; border: none;\"",
                                                                (int)Location.Left.Value.Value,
                                                                (int)Location.Top.Value.Value,
                                                                width.ToString().Replace(',','.'),
                                                                height.ToString().Replace(',','.'),
                                                                ZIndex);
            }

        }
        public override string HTMLBodyCode
        {
            get
            {
                StringBuilder builder = new StringBuilder();
               
                // A literal expression is normalized now, with an invalid URL becoming an empty
                // src; a computed expression gets an empty src that the script from
                // HTMLExpressions fills later.
                var url = m_sUrl.LogicalExpr == null ? GetCorrectedWebUrl() ?? string.Empty : string.Empty;

                builder.AppendLine(string.Format(@"<iframe title='{3}' id='{0}' src='{1}' {2}></iframe>",
                                                        Name.Text,
                                                        url,
                                                        GetStyle, Tooltip?.ToString()));

                return builder.ToString();
            }
        }

        public override string HTMLExpressions
        {
            get
            {
                string htmlExpressions = base.HTMLExpressions;

                // A tag-driven tooltip uses the shared tooltip code; a fixed tooltip is translated
                // at document ready only when languages are enabled.
                if (this.Tooltip.LogicalExpr != null)
                {
                    if (this.Tooltip.LogicalExpr.HasTagExpression)
                    {
                        htmlExpressions += HTMLToolTipCode;
                    }
                    else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(this.Tooltip.Expression))
                    {
                        htmlExpressions += "\n\t\t\t$(document).ready(function() {\n";
                        htmlExpressions += "\t\t\t\tdocument.getElementById('" + this.Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(this.Tooltip.Expression, true);
                        htmlExpressions += "\t\t\t});\n";
                    }
                }

                if (m_sUrl.LogicalExpr != null)
                {
                    // The URL is parsed as an assignment so that the screen tags it reads are
                    // collected into screenTags.
                    string expression = "var a = " + m_sUrl.Expression + ";";
                    string exceptionMessage;
                    expression = ParentDocument.ParseWithScreenTagCalls(expression, out exceptionMessage, out var screenTags, false, false, true).TrimEnd('\n');

                    string sUrl = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(m_sUrl.LogicalExpr.FunctionName)
                                                                            , false
                                                                            , null);
                    // Keeps the right-hand side of the generated assignment and drops the trailing
                    // semicolon; for example, code of the form "a = b;" yields "b".
                    sUrl = sUrl.Substring(sUrl.IndexOf('=') + 1).Trim().TrimEnd(';');

                    string funcUrlName = "Expr_" + Name.Text + "_Url";

                    htmlExpressions += "\t\t\tfunction " + funcUrlName + "()\n\t\t\t{\n";

                    htmlExpressions += "\t\t\tlet url = " + sUrl + ";\n";

                    htmlExpressions += ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");

                    htmlExpressions += "\t\t\t\t" + this.Name.Text + ".set_Url(!url ? '' : url.startsWith('http://') || url.startsWith('https://') ? url : 'https://' + url);\n";
                    // The function name and the parser's exception message are joined with '$'
                    // when the function is registered with the page's expression list.
                    htmlExpressions += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(funcUrlName + "$" + exceptionMessage) + "');\n";

                    // The last '$'-separated part carries tag information. When it ends with
                    // ";number", that number is the tag index; for example, "T1;3" gives tag "T1"
                    // and index 3.
                    string[] exceptionParts = exceptionMessage.Split('$', StringSplitOptions.None);
                    string tagInfo = exceptionParts[exceptionParts.Length - 1];
                    int tagIndex;

                    if (int.TryParse(tagInfo.Substring(tagInfo.LastIndexOf(";") + 1), out tagIndex))
                    {
                        tagInfo = tagInfo.Substring(0, tagInfo.LastIndexOf(";"));

                        // After each iframe load, the current src is written back to the tag, and
                        // a change function is emitted that assigns the iframe src to the URL
                        // expression's target.
                        htmlExpressions += "\t\t\t$('#" + Name.Text + "').load(function(e)\n\t\t\t{\n";
                        htmlExpressions += "\t\t\t\tWriteTag('" + tagInfo + "', " + tagIndex.ToString() + ", '" + Name.Text + "', 'Src');\n";
                        htmlExpressions += "\t\t\t});\n";
                        htmlExpressions += "\t\t\tfunction " + Name.Text + "_Url_Changed() {\n";
                        htmlExpressions += "\t\t\t\t" + sUrl + " = document.getElementById('" + Name.Text + "').src;\n";
                        htmlExpressions += "\t\t\t}\n";
                    }
                }

                return htmlExpressions;
            }
        }
        public override System.Windows.Size getDefaultSize()
        {
            // Default size in the same units as the object's Size, used when the object is first
            // placed.
            return new System.Windows.Size(70.0, 30.0);
        }

        public override object Clone()
        {
            // After the base clone, the copy receives the result of GExpr.Clone instead of the
            // same URL expression reference.
            GBrowserCtrl oGBrowserCtrlCt = (GBrowserCtrl)base.Clone();
            
            oGBrowserCtrlCt.Url = m_sUrl.Clone() as GExpr;

            return oGBrowserCtrlCt;
        }

        public override string getIndex()
        {
            // HTML page name returned for this object type.
            return "BrowserObject.html";
        }

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        /// <value><c>true</c> if this instance has error; otherwise, <c>false</c>.</value>
        public override bool HasError
        {
            get
            {
                // Errors in the URL expression count as errors of the object itself.
                if (base.HasError || m_sUrl.HasError)
                {
                    return true;
                }

                return false;
            }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // The non-short-circuit & makes the URL validation run, and add its messages, even
            // when the base validation has already failed.
            return base.Validate(ref errors, fileName, filePath)
                   & m_sUrl.Validate(m_sUrl.Expression, ref errors, "Url", Name.Text, fileName, "");
        }
        /// <summary>
        /// Returns early in the designer, before any source is set, on a blank page (about:blank
        /// has the absolute path "blank") or before the core is ready.
        /// </summary>
        public void Reload()
        {
            if (m_webView == null)
            {
                return;
            }

            if (m_webView.Source == null)
            {
                return;
            }

            if (m_webView.Source.AbsolutePath.Equals("blank"))
            {
                return;
            }

            if (m_webView.CoreWebView2 == null)
            {
                return;
            }

            string sOriginalUrl = this.m_sUrl.Expression;
            sOriginalUrl = FormatarUrl(sOriginalUrl);

            string sTempUrl = FormatarUrl(m_webView.CoreWebView2.Source);

            if (sOriginalUrl == sTempUrl)
            {
                m_webView.Reload();
            }
            else
            {
                m_webView.Stop();
                Send(m_sUrl.Expression);
            }
        }
        private string FormatarUrl(string url)
        {
            url = url.TrimEnd('/');

            if (url.StartsWith("https://"))
            {
                url = url.Substring("https://".Length);
            }
            else if (url.StartsWith("http://"))
            {
                url = url.Substring("http://".Length);
            }

            if (url.StartsWith("www."))
            {
                url = url.Substring("www.".Length);
            }
            return url;
        }
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns at once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (m_sUrl != null)
                {
                    // Removes the same handlers that SetNotificationChange registered before the
                    // expression is disposed.
                    m_sUrl.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    m_sUrl.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_sUrl.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_sUrl.Dispose();
                    m_sUrl = null;
                }

                if (m_oUniformGrid != null)
                {
                    // Clearing the children detaches the WebView2 and progress bar from the grid.
                    m_oUniformGrid.Children.Clear();
                    m_oUniformGrid = null;
                }
                if (m_progressBar != null)
                {
                    m_progressBar = null;
                }
                if (m_webView != null)
                {
                    // The handler is removed before disposing, and disposing the WebView2 releases
                    // its browser resources.
                    m_webView.NavigationCompleted -= webViewBrowser_NavigationCompleted;
                    m_webView.Dispose();
                    m_webView = null;
                }
            }

            base.Dispose(disposing);

            disposed = true;
        }
    }
}
