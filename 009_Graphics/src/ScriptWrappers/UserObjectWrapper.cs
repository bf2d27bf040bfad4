/*
 * Exposes a user-defined graphic object to scripts through its width, height and child list. The
 * wrapped instance is kept as a plain object and cast to AbstractGObject or GUserObject on every
 * access. The size getters read the component's current size and return 0 when that read throws.
 * The size setters log and zero out negative values; otherwise, when the component is a Canvas,
 * they apply the new size on the component's dispatcher thread and scale every child by the same
 * ratio. Children wraps each child graphic object in its own script wrapper on every read.
 */
namespace ScriptWrappers
{
    /// <summary>
    /// User implementation for the scripting mode of IAbstractGObject interface.
    /// </summary>
    internal class UserObjectWrapper : ScriptRuntime.RotatableScriptObject, Graphics.Objects.ScriptObjects.IUserObject, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        // instance of Graphics.Objects.AbstractGObject class
        private object userObject;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userObject">Graphics.Objects.AbstractGObject instance</param>
        public UserObjectWrapper(Graphics.Objects.GUserObject userObject) : base(userObject)
        {
            // The base class receives the same instance; this field keeps it for the casts below.
            this.userObject = userObject;
        }

        /// <summary>
        /// IAbstractGObject implementation
        /// </summary>
        public double Width
        {
            get
            {
                try
                {
                    // Any exception here, such as a null Component or a failed cast, is swallowed
                    // and reported as a width of 0.
                    return (double)((Graphics.Objects.AbstractGObject)userObject).Component.Width;
                }
                catch
                {
                }
                return 0;
            }
            set
            {
                string documentName, message;
                // Only values below zero are rejected, so zero is accepted. The log message uses
                // the parent document's name, or an empty string when there is no parent document.
                if (value < 0)
                {
                    if (((Graphics.Objects.AbstractGObject)userObject).ParentDocument == null)
                        documentName = "";
                    else
                        documentName = ((Graphics.Objects.AbstractGObject)userObject).ParentDocument.Name;
                    message = string.Format(ConfigSuite.Internationalization.StringTable.InvalidGraphicObjectMinWidthException_Number, documentName, ((Graphics.Objects.AbstractGObject)userObject).Name.Text, "1");
                    // After logging, the width is forced to 0 directly, outside the dispatcher and
                    // without rescaling the children.
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.DATA_ERROR, Kernel.Messages.RuntimeSource.GRAPHIC_OBJECT, message);
                    ((Graphics.Objects.AbstractGObject)userObject).Component.Width = 0;
                    return;
                }
                // A null or non-Canvas component is left unchanged, so the value is silently
                // ignored.
                if (((Graphics.Objects.AbstractGObject)userObject).Component != null)
                {
                    if (((Graphics.Objects.AbstractGObject)userObject).Component is System.Windows.Controls.Canvas)
                    {
                        ((Graphics.Objects.AbstractGObject)userObject).Component.Dispatcher.Invoke(new System.Action
                        (
                            delegate ()
                            {
                                // Any exception ends the work silently. Children already processed
                                // keep their new size and position.
                                try
                                {
                                    // The ratio is taken before the new width is assigned, because
                                    // it must compare new against old. For example, changing the
                                    // width from 100 to 150 gives 1.5, so a child 20 wide at left
                                    // 10 becomes 30 wide at left 15.
                                    double sizeRatio = value / ((Graphics.Objects.AbstractGObject)userObject).Component.Width;
                                    ((Graphics.Objects.AbstractGObject)userObject).Component.Width = value;
                                    foreach (System.Windows.FrameworkElement element in ((System.Windows.Controls.Canvas)((Graphics.Objects.AbstractGObject)userObject).Component).Children)
                                    {
                                        // Each scaled value is rounded to two decimals, so
                                        // repeated resizes can drift from exact proportions.
                                        element.Width = System.Math.Round(element.Width * sizeRatio, 2);
                                        // Horizontal offsets scale with the width so that each
                                        // child keeps its relative position inside the canvas.
                                        System.Windows.Controls.Canvas.SetLeft(element, System.Math.Round(System.Windows.Controls.Canvas.GetLeft(element) * sizeRatio, 2));
                                    }
                                }
                                catch
                                {
                                }
                            }
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// IAbstractGObject implementation
        /// </summary>
        public double Height
        {
            get
            {
                try
                {
                    // This mirrors Width: any failure reading the component's height yields 0.
                    return (double)((Graphics.Objects.AbstractGObject)userObject).Component.Height;
                }
                catch
                {
                }
                return 0;
            }
            set
            {
                string documentName, message;
                // The same negative-value rule as Width applies here, using the height-specific
                // message.
                if (value < 0)
                {
                    if (((Graphics.Objects.AbstractGObject)userObject).ParentDocument == null)
                        documentName = "";
                    else
                        documentName = ((Graphics.Objects.AbstractGObject)userObject).ParentDocument.Name;
                    message = string.Format(ConfigSuite.Internationalization.StringTable.InvalidGraphicObjectMinHeightException_Number, documentName, ((Graphics.Objects.AbstractGObject)userObject).Name.Text, "1");
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.DATA_ERROR, Kernel.Messages.RuntimeSource.GRAPHIC_OBJECT, message);
                    ((Graphics.Objects.AbstractGObject)userObject).Component.Height = 0;
                    return;
                }
                // Only a Canvas component is resized, and the work runs on its dispatcher thread.
                if (((Graphics.Objects.AbstractGObject)userObject).Component != null)
                {
                    if (((Graphics.Objects.AbstractGObject)userObject).Component is System.Windows.Controls.Canvas)
                    {
                        ((Graphics.Objects.AbstractGObject)userObject).Component.Dispatcher.Invoke(new System.Action
                        (
                            delegate ()
                            {
                                try
                                {
                                    // The old height is read before the assignment. For example,
                                    // going from 50 to 25 gives 0.5, so a child 10 high at top 40
                                    // becomes 5 high at top 20.
                                    double sizeRatio = value / ((Graphics.Objects.AbstractGObject)userObject).Component.Height;
                                    ((Graphics.Objects.AbstractGObject)userObject).Component.Height = value;
                                    foreach (System.Windows.FrameworkElement element in ((System.Windows.Controls.Canvas)((Graphics.Objects.AbstractGObject)userObject).Component).Children)
                                    {
                                        element.Height = System.Math.Round(element.Height * sizeRatio, 2);
                                        // Vertical offsets scale with the height, matching how
                                        // Width scales left offsets.
                                        System.Windows.Controls.Canvas.SetTop(element, System.Math.Round(System.Windows.Controls.Canvas.GetTop(element) * sizeRatio, 2));
                                    }
                                }
                                catch
                                {
                                }
                            }
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// IUserObject implementation
        /// </summary>
        public System.Collections.Generic.List<Graphics.Objects.ScriptObjects.IAbstractGObject> Children
        {
            get
            {
                // A new list is built on each read, so adding to or removing from it does not
                // change the user object's children.
                System.Collections.Generic.List<Graphics.Objects.ScriptObjects.IAbstractGObject> toReturn = new System.Collections.Generic.List<Graphics.Objects.ScriptObjects.IAbstractGObject>();
                foreach (Graphics.Objects.IGraphicObject element in ((Graphics.Objects.GUserObject)userObject).Children)
                {
                    // Each child supplies its own script wrapper, and the list keeps the order of
                    // the underlying Children collection.
                    toReturn.Add(element.getScriptWrapperObject());
                }
                return toReturn;
            }
        }

    }
}
