/*
 * Adapts a GRuntimeView to the IGWindow contract used by scripts, forwarding sizing, positioning,
 * printing, graphic opening and lifecycle calls to the wrapped view. A few steps also change the
 * view's GDocument: closing turns its header buttons back on, and moving the window rewrites
 * location tag expressions when they are bound. Dispose releases the view and clears the
 * reference, after which members that check for a null view do nothing or return null.
 */
using Kernel.Tag;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Graphics.Objects.ScriptObjects;

public class ScriptGWindow : IGWindow
{
	private GRuntimeView _view;

	private bool disposed;

	public string this[string sVar] => _view[sVar];

	public IGWindow Owner => ((IGWindow)_view).Owner;

	public FrameworkElement Container
	{
		get
		{
			if (_view != null)
			{
				return _view.Container;
			}
			return null;
		}
	}

	public ScriptGWindow(GRuntimeView view)
	{
		_view = view;
	}

	void IGWindow.ShowWindow()
	{
	}

	void IGWindow.Maximize()
	{
		// A SizeToContent of zero is Manual; any other mode lets WPF size the window from its
		// content, so the mode is switched to Manual before maximizing.
		if (_view.SizeToContent != 0)
		{
			_view.SizeToContent = SizeToContent.Manual;
		}
		_view.Maximize();
	}

	void IGWindow.Minimize()
	{
		_view.Minimize();
	}

	void IGWindow.Restore()
	{
		_view.Restore();
	}

	/// <summary>
	/// Header buttons on the document are turned back on before the view closes.
	/// </summary>
	void IGWindow.Close()
	{
		((GDocument)_view.Document).ShowHeaderButtons = true;
		_view.Close();
	}

	double IGWindow.Width
	{
		get
		{
			return _view.Width;
		}
		set
		{
			_view.SetWidth(value);
		}
	}

	void IGWindow.Print(string title)
	{
		if (_view != null)
		{
			((GDocument)_view.Document).Print(_view.PanelContainer, title);
		}
	}

	void IGWindow.PrintTo(string printerName)
	{
		if (_view != null)
		{
			((GDocument)_view.Document).PrintTo(_view.PanelContainer, printerName);
		}
	}

	double IGWindow.Height
	{
		get
		{
			return _view.Height;
		}
		set
		{
			if (_view != null)
			{
				_view.SetHeight(value);
			}
		}
	}

	public double Top
	{
		get
		{
			return _view.Top;
		}
		set
		{
			_view.Top = value;
			// When the top position tag carries a logical expression, its expression text is
			// replaced by the new value so the stored location follows the move; Left below does
			// the same with its own tag.
			if ((_view.Document as GDocument).WindowLocation._TopTag.LogicalExpr != null)
			{
				(_view.Document as GDocument).WindowLocation._TopTag.Expression = value.ToString();
			}
		}
	}

	public double Left
	{
		get
		{
			return _view.Left;
		}
		set
		{
			_view.Left = value;
			if ((_view.Document as GDocument).WindowLocation._LeftTag.LogicalExpr != null)
			{
				(_view.Document as GDocument).WindowLocation._LeftTag.Expression = value.ToString();
			}
		}
	}

	public string Title
	{
		get
		{
			return _view.Title;
		}
		set
		{
			_view.Title = value;
		}
	}

	public void OpenGraphic(string graphic)
	{
		if (_view != null)
		{
			_view.OpenGraphic(graphic);
		}
	}

	public void OpenGraphic(string graphic, string tag)
	{
		if (_view != null)
		{
			_view.OpenGraphic(graphic, tag);
		}
	}

	public void OpenGraphic(string graphic, Dictionary<string, string> tags)
	{
		_view.OpenGraphic(graphic, tags);
	}

	public void OpenGraphic(string graphic, ScriptTagWrapper tag)
	{
		if (_view != null)
		{
			_view.OpenGraphic(graphic, tag);
		}
	}

	public void OpenGraphic(string graphic, Dictionary<string, ScriptTagWrapper> tags)
	{
		_view.OpenGraphic(graphic, tags);
	}

	public bool KeepOwnerNull
	{
		get
		{
			return _view.KeepOwnerNull;
		}
		set
		{
			_view.KeepOwnerNull = value;
		}
	}

	public bool IsCached => _view.IsCached;

	/// <summary>
	/// The disposed flag makes repeat calls return at once, so the view is disposed only once.
	/// </summary>
	public virtual void Dispose()
	{
		if (disposed)
			return;
		if (_view != null)
		{
			_view.Dispose();
		}
		_view = null;
		disposed = true;
	}
}
