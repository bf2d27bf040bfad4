using System.Collections.Generic;
using System.Reflection;
using DriverEditor;

namespace DriverEngine
{
    /// <summary>
    /// One loaded TordaLin driver (written from the engine's use of it): the instance of the assembly's
    /// DorvaRex.Runtime, each document's DorvaRex.Configuration by document name, each document's
    /// DorvaRex.DriverItem objects, and the runtime's methods, looked up by name once and kept here.
    /// </summary>
    public class DriverExternDll
    {
        public Assembly Assembly;
        public object RuntimeInstance;
        public Dictionary<string, object> ConfigurationInstance = new Dictionary<string, object>();
        public Dictionary<DriverDocument, List<object>> DriverItemsDic;

        public PropertyInfo ValuesProperty;
        public MethodInfo IsConnected;
        public MethodInfo ConnectMethod;
        public MethodInfo DisconnectMethod;
        public MethodInfo ReadMethod;
        public MethodInfo WriteMethod;
        public MethodInfo ReadWriteMethod;
        public MethodInfo InitializeAutoRead;
        public MethodInfo UpdateAutoRead;
        public MethodInfo FinalizeAutoRead;
        public MethodInfo GetStructureInfoMethod;
        public MethodInfo GetErrorInfoMethod;
    }
}
