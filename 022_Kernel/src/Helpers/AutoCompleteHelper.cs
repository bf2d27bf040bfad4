using System.Collections.Generic;
using SupportsHelper;
using SupportsHelper.Cloud;
using SupportsHelper.Contexts;
using SupportsHelper.Datas;
using SupportsHelper.File;
using SupportsHelper.Socket;
using SupportsHelper.System;
using SupportsHelper.System.Drawin;
using SupportsHelper.System.Network;
using SupportsHelper.System.Process;
using SupportsHelper.System.Windows;
using SupportsHelper.Server;
using static SupportsHelper.System.Network.NetworkHelper;
using static ConfigSuite.ConfigSuite;
using Newtonsoft.Json;
using GrpcProto;
using SupportsHelper.Network;
using System.ServiceModel;
using SupportsHelper.Http;
using SupportsHelper.Datas.PostgreSql;

namespace Kernel.Helpers
{
    public class AutoCompleteHelper
    {
        /// <summary>
        /// Shared by every caller and instance; the dictionary has no locking, so writes from
        /// several threads at once must be synchronized by the callers. Adding a name already
        /// present throws.
        /// </summary>
        public static Dictionary<string, IFact> AutoCompleteFacts;

        /// <summary>
        /// Runs once, before first use, so the lookup always starts empty.
        /// </summary>
        static AutoCompleteHelper()
        {
            AutoCompleteFacts = new Dictionary<string, IFact>();
        }

        /// <summary>
        /// Instances hold no state of their own.
        /// </summary>
        public AutoCompleteHelper()
        {
            
        }
    }
}
