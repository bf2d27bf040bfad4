/*
 * Declares, inside the partial GVideoPlayer class, a nested enum naming four text alignment
 * choices: left, center, right and justify.
 */
namespace Graphics.Objects {
    using System.IO.Compression;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using DynamicExpresso;
    using Graphics.AbsGraphTemplates;
    using Graphics.JSONMessages;
    using Graphics.Operations;
    using Graphics.Users;
    using Graphics.Utils;
    using Kernel.Graphics;
    using Kernel.Graphics.Interfaces;
    using Kernel.Operation.Enums;
    using Kernel.Operation.Interfaces;
    using Kernel.Safir.Dynamic;
    using Kernel.Tag;
    using LibVLCSharp.Shared;

    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler {
        /// <summary>
        /// With no explicit values, the members take the integers 0 to 3 in declaration order, so
        /// inserting or reordering members changes the number behind existing names.
        /// </summary>
        public enum VideoPlayerTextAlignment {
            Left,
            Center,
            Right,
            Justify,
        }
    }
}
