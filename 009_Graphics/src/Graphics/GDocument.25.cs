/*
 * Builds an optional C# using directive, returned only when a user function assembly exists in the
 * function library folder.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Tag;
using System.IO;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Checks the disk on every call; the result is not cached.
        /// </summary>
        private string GetUserFunctionUsing()
        {
            if (File.Exists(Path.Combine(Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll")))
            {
                return "using SmartView;";
            }
            // Without the assembly, an empty string is returned rather than null.
            return "";
        }
    }
}
