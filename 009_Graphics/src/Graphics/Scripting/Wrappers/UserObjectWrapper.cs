/*
 * Exposes a user graphic object to scripts through its size and its child objects. The size
 * getters read the component directly and return 0 on any exception. The size setters log a
 * warning and write 0 for a negative value. Otherwise, only when the component is a Canvas, they
 * run on the component's dispatcher and resize it, then rescale each child's size and offset by
 * the same ratio. Children wraps each child through getScriptWrapperObject into a new list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Graphics.Scripting.Wrappers
{
    class UserObjectWrapper : ScriptObjectBase, Graphics.Objects.ScriptObjects.IUserObject
    {
        /// <summary>
        /// Holds the same GUserObject handed to the base constructor, typed as object and cast back
        /// on every use.
        /// </summary>
        object wrappedObject;
        public UserObjectWrapper(Graphics.Objects.GUserObject userObject)
            : base(userObject)
        {
            wrappedObject = userObject;
        }

        public double Width
        {
            get
            {
                // A null Component or any other exception yields 0.0 instead of propagating.
                try
                {
                    return ((Graphics.Objects.GUserObject)wrappedObject).Component.Width;
                }
                catch { return 0.0; }
            }
            set
            {
                // A negative width is logged as a warning and the component width is set to zero,
                // and the rescale below is skipped.
                if (value < 0d)
                {
                    // Stays empty when the object has no parent document, so the message still
                    // formats.
                    string docName = "";
                    if( ((Graphics.Objects.AbstractGObject)wrappedObject).ParentDocument != null )
                    docName = ((Graphics.Objects.AbstractGObject)wrappedObject).ParentDocument.Name;

                    // The warning text is formatted from the string table with the document name
                    // and the object's name text.
                    string message = string.Format(ConfigSuite.Internationalization.StringTable.InvalidGraphicObjectMinWidthException_Number,
                        docName, ((Graphics.Objects.GUserObject)wrappedObject).Name.Text, "1");

                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Wrapper, message);

                    ((Graphics.Objects.GUserObject)wrappedObject).Component.Width = 0.0;
                    return;
                }

                // Past the negative check, a null component ends the setter with nothing changed.
                if (((Graphics.Objects.GUserObject)wrappedObject).Component == null)
                    return;

                // Only a Canvas is resized; for any other component a non-negative value is not
                // applied.
                if (((Graphics.Objects.GUserObject)wrappedObject).Component is System.Windows.Controls.Canvas)
                {
                    // Captures the requested width and this wrapper for the delegate, which
                    // Dispatcher.Invoke runs synchronously on the component's thread.
                    var widthContext = new { TargetWidth = value, Owner = this };

                    ((Graphics.Objects.GUserObject)wrappedObject).Component.Dispatcher.Invoke((Action)(() =>
                    {
                        // Any exception in the rescale is discarded, and children scaled before it
                        // keep their new values.
                        try
                        {

                            // The ratio comes from the width before it is overwritten. For
                            // example, going from 200 to 300 gives k = 1.5, so a child 50 wide at
                            // left 40 becomes 75 wide at left 60.
                            double k = widthContext.TargetWidth / ((Graphics.Objects.GUserObject)widthContext.Owner.wrappedObject).Component.Width;
                            ((Graphics.Objects.GUserObject)widthContext.Owner.wrappedObject).Component.Width = widthContext.TargetWidth;

                            foreach (System.Windows.FrameworkElement qq in ((System.Windows.Controls.Canvas)((Graphics.Objects.GUserObject)widthContext.Owner.wrappedObject).Component).Children)
                            {
                                qq.Width = Math.Round(qq.Width * k, 2);
                                // A child with no Left set reads as NaN, and NaN times k stays
                                // NaN, so it remains unpositioned.
                                System.Windows.Controls.Canvas.SetLeft(qq, Math.Round(System.Windows.Controls.Canvas.GetLeft(qq) * k, 2));
                            }
                            
                        }
                        catch { }
                    }));
                    
                }
            }
        }

        public double Height
        {
            get
            {                
                try
                {
                    return ((Graphics.Objects.GUserObject)wrappedObject).Component.Height;
                }
                catch { return 0.0; }
            }
            set
            {
                // A negative height is logged and zeroed, and the rescale below is skipped.
                if (value < 0d)
                {
                    string docName = "";
                    if (((Graphics.Objects.AbstractGObject)wrappedObject).ParentDocument != null)
                        docName = ((Graphics.Objects.AbstractGObject)wrappedObject).ParentDocument.Name;

                    string message = string.Format(ConfigSuite.Internationalization.StringTable.InvalidGraphicObjectMinHeightException_Number,
                        docName, ((Graphics.Objects.GUserObject)wrappedObject).Name.Text, "1");
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Wrapper, message);

                    ((Graphics.Objects.GUserObject)wrappedObject).Component.Height = 0.0;
                    return;
                }

                if (((Graphics.Objects.GUserObject)wrappedObject).Component == null)
                    return;

                if (((Graphics.Objects.GUserObject)wrappedObject).Component is System.Windows.Controls.Canvas)
                {
                    var heightContext = new { TargetHeight = value, Owner = this };

                    ((Graphics.Objects.GUserObject)wrappedObject).Component.Dispatcher.Invoke((Action)(() =>
                    {
                        try
                        {
                            // Same ratio rule as Width, applied to Height and each child's Top.
                            // For example, going from 100 to 50 gives k = 0.5, turning a 20-high
                            // child at top 30 into one 10 high at top 15.
                            double k = heightContext.TargetHeight / ((Graphics.Objects.GUserObject)heightContext.Owner.wrappedObject).Component.Height;
                            ((Graphics.Objects.GUserObject)heightContext.Owner.wrappedObject).Component.Height = heightContext.TargetHeight;
                            foreach (System.Windows.FrameworkElement qq in ((System.Windows.Controls.Canvas)((Graphics.Objects.GUserObject)heightContext.Owner.wrappedObject).Component).Children)
                            {
                                qq.Height = Math.Round(qq.Height * k, 2);
                                System.Windows.Controls.Canvas.SetTop(qq, Math.Round(System.Windows.Controls.Canvas.GetTop(qq) * k, 2));
                            }
                        }
                        catch { }
                    }));                    
                }
            }
        }

        public List<Graphics.Objects.ScriptObjects.IAbstractGObject> Children
        {
            get
            {
                // Built fresh on each read in the object's child order, so changes to the returned
                // list do not alter the object's children.
                List<Graphics.Objects.ScriptObjects.IAbstractGObject> children = new List<Graphics.Objects.ScriptObjects.IAbstractGObject>();
                foreach (Graphics.Objects.IGraphicObject child in ((Graphics.Objects.GUserObject)wrappedObject).Children)
                {
                    children.Add(child.getScriptWrapperObject());
                }
                return children;
            }
        }
    }
}
