using System;
using System.Collections.Generic;
using System.Reflection;
using Kernel.Engine;
using Kernel.Tag;

namespace Kernel.Logic
{
    /// <summary>
    /// Fields that the other pieces of LogicalUnit use and that no piece declares.
    /// </summary>
    public partial class LogicalUnit
    {
        /// <summary>Method infos of the compiled object's type, cached by name (see Methods).</summary>
        private Dictionary<string, MethodInfo> goHjEb37eB;

        /// <summary>Type of the compiled object (see CompiledObjectType).</summary>
        private Type a4mjGhM86G;

        /// <summary>Handlers of ParseLineEvent.</summary>
        private ParseLineHandler U1YjYgaLTV;

        /// <summary>Warnings of the last parse.</summary>
        private List<ExpressionWarning> Jk8jVEXZbv
        {
            get => _unitWarnings;
            set => _unitWarnings = value;
        }

        /// <summary>Engine info handed to the tags written while the function runs.</summary>
        private EngineInfo eMWjFUOaPW;

        /// <summary>The unit whose function is running (see CurrentExecutingUnit).</summary>
        private static LogicalUnit dCVjCVOJpe;

        /// <summary>Backing field of IsServiceLogic.</summary>
        private bool JCnjDtmEd6;

        /// <summary>Backing field of ErrorMessage.</summary>
        private string IWAj0A36f4;

        /// <summary>Backing field of ScreenTagsDic.</summary>
        private Dictionary<string, string> qG7jO1jSue;

        /// <summary>Set once Dispose has run.</summary>
        private bool lIsjSTZA5N;

        /// <summary>The shared unit (see GetSharedInstance).</summary>
        private static LogicalUnit dyPWig17ZMpufo16yjF;

        /// <summary>Backing field of Line.</summary>
        private int YT4jZ1Rfv1;

        /// <summary>Parser of the screen tags of a line, the ScreenTagExprCallEvent handlers; when none is registered every line is read with ScreenTagEnumerator.</summary>
        private ScreenTagExprCallHandler m_screenTagsParser => ScreenTagExprCallEvent;

        /// <summary>Rewrites each parsed line: the ParseLineEvent handlers.</summary>
        private ParseLineHandler m_postParseLine => U1YjYgaLTV;

        /// <summary>Screen tags the tag names of a line are resolved against: the ScreenTagsDic.</summary>
        private Dictionary<string, string> m_vectorTagContext => qG7jO1jSue;

        /// <summary>Attaches ScreenTagsChangedHandler to the compiled object's ScreenTagChanged event.</summary>
        private void wj4jevwGYY() => RegisterEventHandler();

        /// <summary>Detaches ScreenTagsChangedHandler from the compiled object's ScreenTagChanged event.</summary>
        private void zrYj1YqSPx() => UnregisterEventHandler();
    }
}
