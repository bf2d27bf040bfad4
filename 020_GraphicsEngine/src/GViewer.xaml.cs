/*
 * Opens graphic files into runtime view windows wired to a shared engine, and keeps those windows
 * in step with it. Menu_OpenGraphic builds a document from the chosen file, subscribes it, hooks
 * each MultiTagViewer item for dynamic updates, then shows the view. Reload repeats that wiring
 * for every open view, after first undoing the object subscriptions and the hooks. Closing the
 * viewer closes every view it opened.
 */
using System.CodeDom.Compiler;
#region Namespaces.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfigSuite.Internationalization;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel;
using Kernel.Engine;
using Kernel.Exceptions;
using Kernel.Helpers;
using Microsoft.Win32;
using WPFHelpers;
using System.Windows;
using System.Windows.Controls;
using KEngine = Kernel.Engine.IEngine;

#endregion

namespace GraphicsEngine;

/// <summary>
/// Interaction logic for GViewer.xaml
/// </summary>
public partial class GViewer : Window
{
    #region Fields.

    private KEngine m_Engine;
    /// <summary>
    /// Open views, each added when opened and removed by its own Closed handler.
    /// </summary>
    private IList<GRuntimeView> m_RunTimeViews;

    #endregion

    #region Constructor.

    public GViewer(KEngine eng)
	  {
		  m_Engine = eng;
        m_RunTimeViews = new List<GRuntimeView>();
        InitializeComponent();
        Closing += _ViewerOnClosing;
        Closed += _ViewerOnClosed;
        ConfigurationHelper.SetWindowImage(this, "Suite");
    }

    private void _ViewerOnClosed(object sender, EventArgs e)
    {
    }

    private void _ViewerOnClosing(object sender, CancelEventArgs e)
    {
        // Iterates a copy, since each view's Closed handler removes it from m_RunTimeViews.
        foreach (var graphicsRunTimeView in m_RunTimeViews.ToList())
        {
            graphicsRunTimeView.Close();
        }
    }
    #endregion

    /// <summary>
    /// Each view is torn down and then wired again in the same order Menu_OpenGraphic uses.
    /// </summary>
    public void Reload()
		{
			foreach(var item in m_RunTimeViews)
			{
				var _View = (IView)item;
				((GDocument)_View.Document).SubscribeObjects(m_Engine, false);

				var _MultiViewers = (from IGraphicObject _Graphic in ((GDocument)_View.Document).Items
								   where _Graphic is MultiTagViewer
									select _Graphic).ToList();
                foreach (var _MultiViewer in _MultiViewers) ((GEngine)m_Engine).UnhookUpdateMTVDynamic(_MultiViewer as MultiTagViewer);

                // Called with false and then with the default, matching how SubscribeObjects is
                // called with false above and with the default below.
                _View.Document.Subscribe(m_Engine, false);
				_View.Document.Subscribe(m_Engine);
				((GDocument)_View.Document).OnOpenGraphic();

				// Queried again after OnOpenGraphic, so the hooks attach to the items present now.
				_MultiViewers = (from IGraphicObject _Graphic in ((GDocument)_View.Document).Items
                                     where _Graphic is MultiTagViewer select _Graphic).ToList();
                foreach (var _MultiViewer in _MultiViewers) ((GEngine)m_Engine).HookUpdateMTVDynamic(_MultiViewer as MultiTagViewer);

				((GDocument)_View.Document).SubscribeObjects(m_Engine);
			}
		}

		private void Menu_OpenGraphic(object sender, RoutedEventArgs e)
		{
			try
			{
				var _OpenFileDialog = new OpenFileDialog();
				_OpenFileDialog.Filter = StringTable.GViewer_Open_Filter + "| *.gra";
				_OpenFileDialog.InitialDirectory = Paths.GraphicsPath;

				//Check if open file gave us something.
				if (_OpenFileDialog.ShowDialog(this) != true)
				{
					return;
				}

				var _Graphic = new GEditor().CreateDocument(_OpenFileDialog.FileName) as GDocument;

				var _GViewer = new GRuntimeView(_Graphic);
				m_RunTimeViews.Add(_GViewer);
				// Keeps m_RunTimeViews in step with open windows for Reload and window closing.
				_GViewer.Closed += (o, a) => m_RunTimeViews.Remove(_GViewer);
				_GViewer.WindowStartupLocation = WindowStartupLocation.CenterScreen;

				// The order is to subscribe the document, open it, hook MultiTagViewers, then
				// subscribe the objects.
				_Graphic.Subscribe(m_Engine);
				_Graphic.OnOpenGraphic();

				var _MultiViewers = (from IGraphicObject _Item in _Graphic.Items
							where _Item is MultiTagViewer
							select _Item).ToList();
        foreach (var _MultiViewer in _MultiViewers) ((GEngine)m_Engine).HookUpdateMTVDynamic(_MultiViewer as MultiTagViewer );

				_Graphic.SubscribeObjects(m_Engine);

				// A document's Dialog flag picks a modal window, which blocks here until closed.
				if(_Graphic.Dialog)
				{
					_GViewer.ShowDialog();
				}
				else
				{
					_GViewer.Show();
				}
			}
			catch (InsufficientPrivilegeException Ex)
			{
			}
		}
} /* ENDS class GViewer */
