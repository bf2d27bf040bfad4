/*
 * Adds a private fill-mode enum to the partial GUserObject class and declares nothing else.
 */
using Kernel;
using Kernel.SharedData;
using Kernel.Tag;
using Graphics.Property;
using Runtime.SharedData;
using Shapes;
using System.Runtime.CompilerServices;
using Graphics;
using Kernel.Results.Data;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        /// <summary>
        /// No explicit values are given, so Fill is 0, Uniform is 1 and None is 2, and an unset
        /// FillMode is Fill.
        /// </summary>
        private enum FillMode { Fill, Uniform, None }
    }
}
