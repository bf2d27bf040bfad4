/*
 * Keeps one string-keyed dictionary of IFact values shared across the process; instances of the
 * class hold no state of their own.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GrpcProto;
using System.ServiceModel;

namespace Kernel.Helpers
{
    public class AutoCompleteHelper
    {
        public static Dictionary<string, IFact> AutoCompleteFacts;

        /// <summary>
        /// Runs once before the type is first used, so the shared field starts out as an empty
        /// dictionary.
        /// </summary>
        static AutoCompleteHelper()
        {
            AutoCompleteFacts = new Dictionary<string, IFact>();
        }

        public AutoCompleteHelper()
        {
            
        }
    }
}
