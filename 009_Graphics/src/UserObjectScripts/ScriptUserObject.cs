/*
 * Exposes a graphic user object to scripts, giving them its size and its children on top of the
 * rotatable script base. The getters read the wrapped object's component and fall back to zero on
 * any error. The width and height setters handle two cases. A negative value logs an error and
 * zeroes that dimension. For a Canvas component, they scale every child's size and offset by the
 * ratio of new to old size on the component's dispatcher, then store the new size. Children are
 * returned as fresh script wrappers on each read.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using RotatableScriptBase;

namespace UserObjectScripts;

internal class ScriptUserObject : RotatableScriptObject, IUserObject, IAbstractGObjectRotatable, IAbstractGObject
{
    /// <summary>
    /// Holds the same user object passed to the base; each member casts it to AbstractGObject or
    /// GUserObject as it needs.
    /// </summary>
    private object graphicObject;

    public ScriptUserObject(GUserObject userObject)
        : base(userObject)
    {
        graphicObject = userObject;
    }

    public double Width
    {
        get
        {
            // Any exception while reading, such as a missing component, yields 0.0 instead of
            // failing the calling script.
            try
            {
                return ((AbstractGObject)graphicObject).Component.Width;
            }
            catch
            {
            }

            return 0.0;
        }
        set
        {
            // A negative value logs an error and sets the width to zero, and the scaling step
            // below is skipped.
            if (value < 0.0)
            {
                // The logged message names the parent document, or an empty string when there is
                // none, followed by the object's own name.
                string name;
                if (((AbstractGObject)graphicObject).ParentDocument != null)
                {
                    name = ((AbstractGObject)graphicObject).ParentDocument.Name;
                }
                else
                {
                    name = "";
                }

                var text = name;
                var messageOfObjectsTooSmall = string.Format(StringTable.InvalidGraphicObjectMinWidthException_Number, text,
                    ((AbstractGObject)graphicObject).Name.Text, 1);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, messageOfObjectsTooSmall);
                ((AbstractGObject)graphicObject).Component.Width = 0.0;
                return;
            }

            // Only a Canvas component is resized; for a null or any other component the setter
            // leaves the width as it was.
            if (((AbstractGObject)graphicObject).Component != null && ((AbstractGObject)graphicObject).Component is Canvas)
                ((AbstractGObject)graphicObject).Component.Dispatcher.Invoke(delegate
                {
                    // If scaling throws partway, children already scaled stay scaled, and the
                    // swallowed error still lets the component width be set after this block.
                    try
                    {
                        // Ratio of new width to current width: going from 200 to 300 gives 1.5, so
                        // a child 40 wide at left 10 becomes 60 wide at left 15, rounded to two
                        // decimals.
                        var num = value / ((AbstractGObject)graphicObject).Component.Width;
                        foreach (FrameworkElement child in ((Canvas)((AbstractGObject)graphicObject).Component).Children)
                        {
                            child.Width = Math.Round(child.Width * num, 2);
                            Canvas.SetLeft(child, Math.Round(Canvas.GetLeft(child) * num, 2));
                        }
                    }
                    catch
                    {
                    }

                    ((AbstractGObject)graphicObject).Component.Width = value;
                });
        }
    }

    public double Height
    {
        get
        {
            try
            {
                return ((AbstractGObject)graphicObject).Component.Height;
            }
            catch
            {
            }

            return 0.0;
        }
        set
        {
            // Same as the width setter: a negative height logs an error, sets the height to zero
            // and skips the scaling below.
            if (value < 0.0)
            {
                string name;
                if (((AbstractGObject)graphicObject).ParentDocument != null)
                {
                    name = ((AbstractGObject)graphicObject).ParentDocument.Name;
                }
                else
                {
                    name = "";
                }

                var text = name;
                var messageOfObjectsTooSmall = string.Format(StringTable.InvalidGraphicObjectMinHeightException_Number, text,
                    ((AbstractGObject)graphicObject).Name.Text, 1);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, messageOfObjectsTooSmall);
                ((AbstractGObject)graphicObject).Component.Height = 0.0;
                return;
            }

            if (((AbstractGObject)graphicObject).Component != null && ((AbstractGObject)graphicObject).Component is Canvas)
                ((AbstractGObject)graphicObject).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // Same ratio on the vertical axis, so each child's height and top offset
                        // grow or shrink with the canvas.
                        var num = value / ((AbstractGObject)graphicObject).Component.Height;
                        foreach (FrameworkElement child in ((Canvas)((AbstractGObject)graphicObject).Component).Children)
                        {
                            child.Height = Math.Round(child.Height * num, 2);
                            Canvas.SetTop(child, Math.Round(Canvas.GetTop(child) * num, 2));
                        }
                    }
                    catch
                    {
                    }

                    ((AbstractGObject)graphicObject).Component.Height = value;
                });
        }
    }

    public List<IAbstractGObject> Children
    {
        get
        {
            var list = new List<IAbstractGObject>();
            // Each read builds a new list of wrappers, so adding to or removing from the returned
            // list does not change the object's children.
            foreach (var child in ((GUserObject)graphicObject).Children)
            {
                list.Add(child.getScriptWrapperObject());
            }

            return list;
        }
    }
}
