/*
 * Exposes the start and end points of the WPF Line held by a GLine as script properties, while
 * rotation and common object behaviour come from the RotatableScriptObject base.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;
using System;
using System.Windows.Shapes;

namespace ScriptLines;

internal class ScriptLine : RotatableScriptObject, ILine, IAbstractGObjectRotatable, IAbstractGObject
{
	private GLine _selectedObject;

	public double StartX
	{
		get
		{
			// Any exception, such as content that is null or not a Line, is swallowed; the getters
			// then fall back to 0.0 and the setters leave the line unchanged.
			try
			{
				return ((Line)_selectedObject.ContentControlComponent).X1;
			}
			catch (Exception)
			{
			}
			return 0.0;
		}
		set
		{
			try
			{
				((Line)_selectedObject.ContentControlComponent).X1 = value;
			}
			catch (Exception)
			{
			}
		}
	}

	public double StartY
	{
		get
		{
			try
			{
				return ((Line)_selectedObject.ContentControlComponent).Y1;
			}
			catch (Exception)
			{
			}
			return 0.0;
		}
		set
		{
			try
			{
				((Line)_selectedObject.ContentControlComponent).Y1 = value;
			}
			catch (Exception)
			{
			}
		}
	}

	public double EndX
	{
		get
		{
			try
			{
				return ((Line)_selectedObject.ContentControlComponent).X2;
			}
			catch (Exception)
			{
			}
			return 0.0;
		}
		set
		{
			try
			{
				((Line)_selectedObject.ContentControlComponent).X2 = value;
			}
			catch (Exception)
			{
			}
		}
	}

	public double EndY
	{
		get
		{
			try
			{
				return ((Line)_selectedObject.ContentControlComponent).Y2;
			}
			catch (Exception)
			{
			}
			return 0.0;
		}
		set
		{
			try
			{
				((Line)_selectedObject.ContentControlComponent).Y2 = value;
			}
			catch (Exception)
			{
			}
		}
	}

	public ScriptLine(GLine aObj)
		: base(aObj)
	{
		// The GLine is kept here as well as passed to the base, since the coordinate properties
		// read its ContentControlComponent.
		_selectedObject = aObj;
	}
}
