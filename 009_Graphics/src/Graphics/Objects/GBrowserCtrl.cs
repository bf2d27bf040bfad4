/*
 * Hosts a web page inside a screen object: at runtime a WebView2 browser, in the editor a static
 * preview image, and on HTML export an iframe plus generated script. CreateComponent builds a
 * transparent grid once and caches it. LoadComponentData then starts LoadBrowser, which
 * initializes WebView2, resolves NavigationUrl and sets the source. The progress bar stays up
 * until EventClickConfirmation swaps it for the browser and applies the enabled state. Later edits
 * to the URL expression arrive through ProcessPropertyChanged and navigate via Browse, and Dispose
 * unhooks what SetNotificationChange and LoadBrowser attached.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;


namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GBrowser")]
	[DataContract(Namespace = "Graphics.Objects", Name = "GBrowser")]

    public class GBrowserCtrl : AbstractGObjectWithoutAction, IEventHandler
    {
		/// <summary>
		/// The URL is an expression rather than plain text, so it can be a literal address or be
		/// driven by tags; it is serialized under the name "Url".
		/// </summary>
		[DataMember(Name = "Url")]
		private GExpr _oUrlExpression;

		private WebView2 _wBrowser;
		
		private ProgressBar _progressBar;
        private Image _browserImage;
		
		private UniformGrid _uniformGrid;
		/// <summary>
		/// Set after the first successful EnsureCoreWebView2Async so later LoadBrowser calls reuse
		/// the already-initialized core instead of initializing it again.
		/// </summary>
		private bool _initialized = false;


        public GBrowserCtrl()
		{
            _oUrlExpression = new GExpr();
            SetDefaults();
        }


        public void SetDefaults()
        {
            _oUrlExpression.Expression = "https://quamelin.example/";
            _oUrlExpression.AcceptDoubleTagIdentifier = true;
            _oUrlExpression.PropertyName = "Url";
        }

        [Browsable(false)]
		public override string NamePrefix
		{
			get { return StringTable.GBrowser_NamePrefix; }
		}
		
		protected override FrameworkElement CreateComponent()
		{
			// A disposed object produces no visual, so callers get null here.
			if (disposed)
				return null;

			if (Program.IsRuntime)
			{
				// The browser starts collapsed and the indeterminate progress bar is shown in its
				// place until the first navigation completes.
				if (_wBrowser == null)
				{
					_wBrowser = new WebView2();
					_wBrowser.Visibility = Visibility.Collapsed;
				}

				if (_progressBar == null)
				{
					_progressBar = new ProgressBar();
					_progressBar.Height = 20;
					_progressBar.VerticalAlignment = VerticalAlignment.Center;
					_progressBar.IsIndeterminate = true;
				}
			}
			else
			{
				_browserImage = new Image();
				_browserImage.Source = new BitmapImage(new Uri("images/BrowserEngineering.png", UriKind.RelativeOrAbsolute));
			}

			// The grid is built only once; later calls return the cached grid without adding any
			// new children to it.
			if (_uniformGrid != null)
				return _uniformGrid;

			_uniformGrid = new UniformGrid();
			_uniformGrid.Background = Brushes.Transparent;

			if (_progressBar != null)
				_uniformGrid.Children.Add(_progressBar);
			
			if (_wBrowser != null)
				_uniformGrid.Children.Add(_wBrowser);

			if (_browserImage != null)
				_uniformGrid.Children.Add(_browserImage);
			
			return _uniformGrid;
		}

		public override void LoadContainer()
		{
			// On the thread named SaveHTMLThread neither the base container loading nor the
			// attachment of the URL expression takes place.
			if (Thread.CurrentThread.Name != "SaveHTMLThread")
			{
				base.LoadContainer();

				_oUrlExpression.Container = this;
			}
		}
		
		public override void CleanContainer()
		{
			base.CleanContainer();

			_oUrlExpression.Container = null;
		}
		
		private string NavigationUrl
		{
			get
			{
				string url = _oUrlExpression.Expression;

				if (string.IsNullOrEmpty(url) || url == "?????")
					return string.Empty;

				if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
					return url;

				// An address that already has a scheme but failed the well-formedness check cannot
				// be repaired by adding a prefix, so it is reported as invalid.
				if (url.StartsWith("http://") || url.StartsWith("https://"))
					return null;

				url = "https://" + url;

				if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
					return null;

				return url;
			}
		}

		/// <summary>
		/// Because this is async void, nothing outside can observe its exceptions, so every failure
		/// is caught and logged here.
		/// </summary>
		private async void LoadBrowser()
		{
			try
			{
				if (!IsSubscribed)
					return;

				// Browser profile data is kept in a fixed folder under the user's local
				// application data.
				string userDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\QUAMELIN SmartView\\GBrowser_Cache";
				CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);

				if (!_initialized)
				{
                    await _wBrowser.EnsureCoreWebView2Async(env);
				}

				_initialized = true;
				_wBrowser.NavigationCompleted += EventClickConfirmation;

				// Null is logged as a load error, while an empty string quietly hides the progress
				// bar and leaves the browser collapsed.
				string url = NavigationUrl;

				if (url == null)
				{
					_progressBar.Visibility = Visibility.Collapsed;
					string errorMessage = string.Format(StringTable.GBrowserCtrl_NotLoad, Name.Text);
					RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Browser, errorMessage);
					return;
				}

				if (url == string.Empty)
				{
					_progressBar.Visibility = Visibility.Collapsed;
					return;
				}

                try
                {
                    _wBrowser.Source = new Uri(url);
                }
                catch
                {
                    _progressBar.Visibility = Visibility.Collapsed;
                    string errorMessage = string.Format(StringTable.GBrowserCtrl_NotLoad, Name.Text);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Browser, errorMessage);
                }

            }
			catch (Microsoft.Web.WebView2.Core.WebView2RuntimeNotFoundException)
			{
                _progressBar.Visibility = Visibility.Collapsed;

                var grid = (this.Component as System.Windows.Controls.Primitives.UniformGrid);
                if (grid != null)
                {
                    var messageBlock = new TextBlock();
                    messageBlock.TextWrapping = TextWrapping.Wrap;
                    messageBlock.Text = StringTable.Browser_NonEdgeInstalled;
                    messageBlock.ToolTip = StringTable.Browser_NonEdgeInstalled;
                    grid.Children.Add(messageBlock);

                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Browser, StringTable.Browser_NonEdgeInstalled);
                }
			}
			catch (Exception ex)
			{
				RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Browser, StringTable.GBrowser_NamePrefix, ex);
			}
		}
		
        /// <summary>
        /// Fires on every completed navigation. If the browser is already shown and the progress
        /// bar is hidden, nothing changes; otherwise the browser is revealed and the enabled state
        /// is reapplied to the newly loaded page.
        /// </summary>
        private void EventClickConfirmation(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
            if (_wBrowser.Visibility == Visibility.Visible)
            {
                if (_progressBar.Visibility != Visibility.Visible)
                    return;
            }

            _wBrowser.Visibility = Visibility.Visible;
            _progressBar.Visibility = Visibility.Collapsed;

            SetControlSettings();
		}

        /// <summary>
        /// Управляет кликами, а также полосами прокрутки
        /// </summary>
        private void SetControlSettings()
        {
            // The styles injected below act on the loaded page's body, so they only take effect
            // while a page is present. The scripts are started without waiting for them, and they
            // are skipped while CoreWebView2 is still null before initialization.
            _uniformGrid.IsEnabled = IsEnabled.ExpressionBool;

            if (_wBrowser != null)
            {
                if (IsEnabled.ExpressionBool)
                {
                    _wBrowser.IsEnabled = true;

                    var webViewR = _wBrowser.CoreWebView2;

                    if (webViewR != null)
                    {
                        // Разрешение кликов и отображение полос прокрутки
                        webViewR.ExecuteScriptAsync(@"
                        document.body.style.pointerEvents = 'auto'; 
                        document.body.style.overflow = 'auto';
                    ");
                    }

                    return;
                }

                // Отключаем взаимодействие и устанавливаем состояние Disabled
                _wBrowser.IsEnabled = false;

                var webView = _wBrowser.CoreWebView2;

                if (webView != null)
                {
                    // Запрет кликов и скрытие полос прокрутки
                    webView.ExecuteScriptAsync(@"
                        document.body.style.pointerEvents = 'none'; 
                        document.body.style.overflow = 'hidden';
                    ");
                }
            }
        }
		
		protected override void LoadComponentData()
		{
			// Only a subscribed object starts the browser. LoadBrowser is not awaited, so base
			// loading continues at once, while initialization and navigation finish later on the
			// dispatcher.
			if (!CheckViability())
				return;

			if (IsSubscribed)
			{
				LoadBrowser();
			}
			
			base.LoadComponentData();
		}


        #region common properties
        [AttributeTooltip("PropertyGrid_Config_UrlToOpen")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(13)]
        [AttributeDisplayName("DisplayName_Browser_url")]
        [AttributeDescription("Description_Browser_url")]
        public GExpr Url
		{
			get { return _oUrlExpression; }
			set
			{
				// The assignment is a reference replacement only; it raises no change notification
				// and does not navigate.
				if (value != _oUrlExpression)
				{
					_oUrlExpression = value;
				}
			}
		}
		#endregion
		
		public override void GetLogics(IList<ILogicalUnit> units)
		{
			base.GetLogics(units);
		}
		
		public override void SetObjectInitValues()
		{
			base.SetObjectInitValues();
			
			// A tag-driven URL is left as it is. A fixed URL is reset to its initial value, with
			// the progress bar shown first so that it covers the browser until the next completed
			// navigation.
			if (_oUrlExpression != null)
			{
				if (_oUrlExpression.LogicalExpr != null)
				{
					if (_oUrlExpression.LogicalExpr.HasTagExpression)
					{
						return;
					}
				}
				
				if (_oUrlExpression.Expression != _oUrlExpression.InitialValue)
				{
					ShowProgressBar();
					_oUrlExpression.Expression = _oUrlExpression.InitialValue;
				}
			}
		}
		
		public void ProcessEvent(IEvent ev)
		{
		}
		
		public override Type getScriptWrapper()
		{
			return typeof(IBrowser);
		}
		
		public override IAbstractGObject getScriptWrapperObject()
		{
			return new ScriptBrowser(this);
		}
		
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			if (_oUrlExpression != null)
			{
				_oUrlExpression.IsEnabled = true;
				_oUrlExpression.PropertyName = "Url";
				_oUrlExpression.AcceptDoubleTagIdentifier = true;
			}

			m_oCanEditDoActionPermissions = new GLocalSecurityConfig(EPermissionType.DoAction);
			m_oCanEsignPermissions = new GLocalSecurityConfig(EPermissionType.eSigning);
		}
		
		private void Browse(string Str)
		{
			try
			{
				_wBrowser.CoreWebView2.Navigate(Str);
			}
			catch (Exception e)
			{
				if (e is ArgumentException && !Str.StartsWith("https:"))
				{
					try
					{
						Str = "https://" + Str;
						_wBrowser.CoreWebView2.Navigate(Str);
					}
					catch
					{
						_progressBar.Visibility = Visibility.Collapsed;
						string errorMessage = string.Format(StringTable.GBrowserCtrl_NotLoad, Name.Text);
						RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Browser, errorMessage);
					}
				}
				else
				{
					_progressBar.Visibility = Visibility.Collapsed;
				}		
			}
		}
		
		protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			// Nothing is done until the visual exists, and the "IsCommonPropertyEqual" and "Error"
			// notifications are ignored.
			if (_component == null)
				return;
			
			if (e.PropertyName == "IsCommonPropertyEqual")
				return;
			
			if (e.PropertyName == "Error")
				return;
			
			if (obj == _oUrlExpression)
			{
				// Navigation happens only once the core browser is initialized; before that,
				// LoadBrowser picks up the current expression on its own. The change is recorded
				// in either case.
				if (IsSubscribed && _wBrowser.CoreWebView2 != null)
				{
					Browse(_oUrlExpression.Expression);
				}
				
				SetChanged("Expression");
				return;
			}
			
			if (obj == IsEnabled)
			{
				// Without the DoAction permission, an enabled-state change is neither applied nor
				// reported.
				if (!PermissionHandler.CanEditDoAction(this))
					return;
				
				SetControlSettings();
				SetChanged("IsEnabled");
				return;
			}
			
			base.ProcessPropertyChanged(obj, e);
		}
		
		/// <summary>
		/// Hides the browser until the next NavigationCompleted, where EventClickConfirmation
		/// reverses this.
		/// </summary>
		public void ShowProgressBar()
		{
			_progressBar.Visibility = Visibility.Visible;
			_wBrowser.Visibility = Visibility.Collapsed;
		}
		
		protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
		{
			// Changes coming from the URL expression are reported under the property name "Url".
			if (obj == _oUrlExpression)
			{
				base.SetChanging("Url");
				return;
			}
			base.ProcessPropertyChanging(obj, e);
		}
		
		public override bool SetNotificationChange()
		{
			base.SetNotificationChange();

			// These three registrations are matched by the unregistrations in Dispose.
			_oUrlExpression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
			_oUrlExpression.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_oUrlExpression.RegisterOnPropertyChanged(ProcessPropertyChanged);
			return true;
		}
		
		public override IList<WPFHelpers.Compilers.CsToJsObject> CsToJsObjectsList
		{
			get
			{
				IList<WPFHelpers.Compilers.CsToJsObject> list = base.CsToJsObjectsList;
				
				string outErrors;
				// The expression is wrapped as a variable assignment so the document parser can
				// translate it. For example, an expression X becomes "var a = X;".
				string codeToParse = "var a = " + _oUrlExpression.Expression + ";";
				string code = ParentDocument.Parse(codeToParse, out outErrors, false, false).TrimEnd('\n');
				
				// Only an expression that the parser rejects, or one containing '@', contributes
				// an entry. An expression error is logged and marks the whole document as failed
				// instead of adding a function.
				if (!string.IsNullOrEmpty(outErrors) || _oUrlExpression.Expression.Contains('@'))
				{
					if( _oUrlExpression.LogicalExpr == null )
						_oUrlExpression.Container = this;
					
					if (_oUrlExpression.HasError)
					{
						AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, Name.Text, _oUrlExpression.PropertyName, _oUrlExpression.Error)), ParentDocument);
						ParentDocument.HasError = true;
					}
					else if (_oUrlExpression.LogicalExpr != null)
					{
						list.Add(new WPFHelpers.Compilers.CsToJsObject(GenerateCsToJsFunctionName(_oUrlExpression.LogicalExpr.FunctionName), code, _oUrlExpression.AssignValueToFirstTag, "void"));
					}
				}
				
				return list;
			}
		}
		
		public override string GetStyle
		{
			get
			{
				double width;
				double height;
				
				// The locals are named the opposite way round, but the format arguments swap them
				// back, so the CSS width comes from Size.Width. For example, a 70.6 by 30.2 object
				// gives width:71px and height:30px.
				height = (int)Math.Round((decimal)Size.Width.Value, 0);
				width = (int)Math.Round((decimal)Size.Height.Value, 0);
				
				string style = "style=\"text-indent:5px; position:absolute; left:{0}px; top:{1}px; width:{2}px; height:{3}px; z-index:{4}; outline:none; border: none;\"";
				// Replacing ',' with '.' keeps a culture's decimal comma out of the CSS values.
				return string.Format(style, (int)Location.Left.Value, (int)Location.Top.Value, height.ToString().Replace(',', '.'), width.ToString().Replace(',', '.'), ZIndex);
			}
		}
		
		public override string HTMLBodyCode
		{
			get
			{
				StringBuilder s = new StringBuilder();
				string str;
				
				// When the URL comes from a logical expression, the iframe starts empty and the
				// generated script fills it in later through set_Url. An invalid address also
				// yields an empty src.
				if (_oUrlExpression.LogicalExpr != null)
				{
					str = string.Empty;
				}
				else if (NavigationUrl != null)
				{
					str = NavigationUrl;
				}
				else
				{
					str = string.Empty;
				}

				s.AppendLine(string.Format("<iframe title='{3}' id='{0}' src='{1}' {2}></iframe>", Name.Text, str, GetStyle, Tooltip?.ToString()));

				return s.ToString();
			}
		}
		
		public override string HTMLExpressions
		{
			get
			{
                string tagsExpression;
				string s = base.HTMLExpressions;
				string code;
				List<string> screenTagsList;
				string jsCode;

				if (Tooltip.LogicalExpr != null)
				{
					if (Tooltip.LogicalExpr.HasTagExpression)
					{
						s += HTMLToolTipCode;
					}
					else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
					{
						s += "\n\t\t\t$(document).ready(function() {\n";
						s = s + "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
						s += "\t\t\t});\n";
					}
				}

				if (_oUrlExpression.LogicalExpr == null)
				{
					return s;
				}

				code = "var a = " + _oUrlExpression.Expression + ";";
				code = ParentDocument.ParseWithScreenTagCalls(code, out tagsExpression, out screenTagsList, false, false, true).TrimEnd('\n');

				jsCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(_oUrlExpression.LogicalExpr.FunctionName), false, null);
				// Only the text after the first '=' of the stored function is kept, without its
				// trailing ';', which leaves the JavaScript expression that yields the URL.
				jsCode = jsCode.Substring(jsCode.IndexOf('=') + 1).Trim().TrimEnd(';');

				string tempFunctionName = "Expr_" + Name.Text + "_Url";

				s += "\t\t\tfunction " + tempFunctionName + "()\n\t\t\t{\n";
				s += "\t\t\tlet url = " + jsCode + ";\n";
				s += ParentDocument.VerifyHTMLScreenTags(screenTagsList.ToArray(), "\t\t\t\t");
				s += "\t\t\t\t" + Name.Text + ".set_Url(!url ? '' : url.startsWith('http://') || url.startsWith('https://') ? url : 'https://' + url);\n";

				string fullTempName = tempFunctionName + '$' + tagsExpression;

				s += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(fullTempName) + "');\n";

				// The last '$'-separated part of the tag list is split at its last ';' into a tag
				// name and an index. For example, "Level;2" gives the name "Level" and index 2. If
				// there is no ';' or the index is not a number, no write-back code is generated.
				var tagParts = tagsExpression.Split(new char[] { '$' });
				string tagName = tagParts[tagParts.Length - 1];
				int tagIndex;

				if (!int.TryParse(tagName.Substring(tagName.LastIndexOf(";") + 1), out tagIndex))
				{
					return s;
				}

				tagName = tagName.Substring(0, tagName.LastIndexOf(";"));

				// On every iframe load, the current src is written back to that tag, and the
				// generated _Url_Changed function assigns the src to the expression's target.
				s += "\t\t\t$('#" + Name.Text + "').load(function(e)\n\t\t\t{\n";
				s += "\t\t\t\tWriteTag('" + tagName + "', " + tagIndex.ToString() + ", '" + Name.Text + "', 'Src');\n";
				s += "\t\t\t});\n";

				s += "\t\t\tfunction " + Name.Text + "_Url_Changed() {\n";
				s += "\t\t\t\t" + jsCode + " = document.getElementById('" + Name.Text + "').src;\n";
				s += "\t\t\t}\n";

				return s;
			}
		}
		
		public override Size getDefaultSize()
		{
			return new Size(70, 30);
		}
		
		public override object Clone()
		{
			var temp = (GBrowserCtrl)base.Clone();
			// The URL expression is cloned separately so the copy does not share it with the
			// original.
			temp.Url = _oUrlExpression.Clone() as GExpr;
			return temp;
		}

		public WebView2 GetPreviewObject()
		{
			return _wBrowser;
		}

		public override string getIndex()
		{
			return "BrowserObject.html";
		}

		public override bool HasError
		{
			get
			{
				if (base.HasError)
					return true;
				
				return _oUrlExpression.HasError;
			}
		}
		
		public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
		{
			// The non-short-circuit '&' makes both validations run, so the errors from both are
			// collected even if the first one fails.
			return base.Validate(ref errors, fileName, filePath)
				& _oUrlExpression.Validate(_oUrlExpression.Expression, ref errors, "Url", Name.Text, fileName, "");
		}
		
		private string URLSimplify2(string str)
		{
			str = str.TrimEnd('/');

			if (str.StartsWith("https://"))
			{
				str = str.Substring("https://".Length);
			}
			else if (str.StartsWith("http://"))
			{
				str = str.Substring("http://".Length);
			}
			
			if (str.StartsWith("www."))
			{
				str = str.Substring("www.".Length);
			}
			
			return str;
		}
		
		public void Reload()
		{
			if (_wBrowser == null)
				return;

			if (_wBrowser.Source == null)
				return;

			if (_wBrowser.Source.AbsolutePath.Equals("blank"))
				return;

			if (_wBrowser.CoreWebView2 == null)
				return;

			var nData = URLSimplify2(_oUrlExpression.Expression);

			string url2 = _wBrowser.CoreWebView2.Source;

			string url1 = URLSimplify2(url2);

			// If the expression still points at the shown page, only a reload is done; otherwise
			// the current load is stopped and the expression's address is opened instead.
			if (nData == url1)
			{
				_wBrowser.Reload();
			}
			else
			{
				_wBrowser.Stop();
				Browse(_oUrlExpression.Expression);
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // The handlers are unregistered before the expression is disposed so that no
                // callbacks reach this object while teardown is in progress.
                if (_oUrlExpression != null)
                {
                    _oUrlExpression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    _oUrlExpression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _oUrlExpression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _oUrlExpression.Dispose();
                    _oUrlExpression = null;
                }

                if (_uniformGrid != null)
                {
                    _uniformGrid.Children.Clear();
                    _uniformGrid = null;
                }

                if (_progressBar != null)
                    _progressBar = null;

                if (_wBrowser != null)
                {
                    // The navigation handler is removed before the WebView2 is disposed, so it is
                    // not left attached to a disposed control.
                    _wBrowser.NavigationCompleted -= EventClickConfirmation;
                    _wBrowser.Dispose();
                    _wBrowser = null;
                }
            }

            base.Dispose(disposing);

            disposed = true;
        }
    }
}
