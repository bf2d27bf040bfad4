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
        private Dictionary<string, MethodInfo> _methods;

        /// <summary>Type of the compiled object (see CompiledObjectType).</summary>
        private Type _compiledObjectType;

        /// <summary>Handlers of ParseLineEvent.</summary>
        private ParseLineHandler m_postParseLine;

        /// <summary>Engine info handed to the tags written while the function runs.</summary>
        private EngineInfo _engineInfo;

        /// <summary>The unit whose function is running (see CurrentExecutingUnit).</summary>
        private static LogicalUnit _currentExecutingUnit;

        /// <summary>Backing field of IsServiceLogic.</summary>
        private bool _isServiceLogic;

        /// <summary>Backing field of ErrorMessage.</summary>
        private string _errorMessage;

        /// <summary>Backing field of ScreenTagsDic.</summary>
        private Dictionary<string, string> m_vectorTagContext;

        /// <summary>Set once Dispose has run.</summary>
        private bool _disposed;

        /// <summary>The shared unit (see GetSharedInstance).</summary>
        private static LogicalUnit _sharedInstance;

        /// <summary>Backing field of Line.</summary>
        private int _line;

        /// <summary>Parser of the screen tags of a line, the ScreenTagExprCallEvent handlers; when none is registered every line is read with ScreenTagEnumerator.</summary>
        private ScreenTagExprCallHandler m_screenTagsParser => ScreenTagExprCallEvent;
    }
}
