/*
 * Gives assembly-internal code read access to the static shared LogicalUnit, with a check for
 * whether it is unset and a getter.
 */
using ConfigSuite;
using Newtonsoft.Json;
using static System.Net.Mime.MediaTypeNames;

namespace Kernel.Logic
{
    /// <summary>
    /// 业务单元
    /// </summary>
    public partial class LogicalUnit : ILogicalUnit, System.IDisposable
    {
        internal static bool IsSharedInstanceMissing()
        {
            return _sharedInstance == null;
        }

        /// <summary>
        /// Returns the field as is, which is null while IsSharedInstanceMissing reports true.
        /// </summary>
        internal static LogicalUnit GetSharedInstance()
        {
            return _sharedInstance;
        }
    }
    
    
}
