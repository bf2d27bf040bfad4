/*
 * Exposes the start and end points of a WPF Line to scripts, and inherits rotation support from
 * the base wrapper, which receives the same GLine. Each coordinate property reaches the Line by
 * casting the stored object to AbstractGObject and its ContentControlComponent to Line. It then
 * reads or writes X1/Y1 for the start and X2/Y2 for the end. Any exception on that path is
 * swallowed: getters then return 0 and setters leave the shape unchanged.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Windows.Shapes;

namespace LineWrappers
{
    internal class LineWrapper : RotatableScriptBase.RotatableScriptObject, ILine, IAbstractGObjectRotatable, IAbstractGObject
    {
        /// <summary>
        /// Held as object, so every access casts it back to AbstractGObject.
        /// </summary>
        private object lineObject;

        public LineWrapper(GLine line) : base(line)
        {
            lineObject = line;
        }

        public double StartX
        {
            get
            {
                try
                {
                    // For a line drawn from (10, 20) to (50, 80) this returns 10; a component that
                    // is null or not a Line throws here and falls through to the 0 below.
                    return ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).X1;
                }
                catch (Exception e1)
                {
                }
                // Returned after any failure, which looks the same to a caller as a line whose
                // coordinate really is 0.
                return 0;
            }
            set
            {
                // A failed cast or a missing component leaves the line as it was and reports
                // nothing to the caller.
                try
                {
                    ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).X1 = value;
                }
                catch (Exception e1)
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
                    return ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).Y1;
                }
                catch (Exception e1)
                {
                }
                return 0;
            }
            set
            {
                try
                {
                    ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).Y1 = value;
                }
                catch (Exception e1)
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
                    // The end point maps to X2/Y2, the Line shape's second vertex.
                    return ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).X2;
                }
                catch (Exception e1)
                {
                }
                return 0;
            }
            set
            {
                try
                {
                    ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).X2 = value;
                }
                catch (Exception e1)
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
                    return ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).Y2;
                }
                catch (Exception e1)
                {
                }
                return 0;
            }
            set
            {
                try
                {
                    ((Line)((Graphics.Objects.AbstractGObject)lineObject).ContentControlComponent).Y2 = value;
                }
                catch (Exception e1)
                {
                }
            }
        }
    }
}
