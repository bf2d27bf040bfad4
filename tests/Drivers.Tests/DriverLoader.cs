using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Drivers.Tests
{
    /// <summary>
    /// Loads a built TordaLin driver the way 029_DriverEngine does: the file "TordaLin" + the
    /// document's DriverType + ".dll" (DriverType ends in "Lnx" on Linux), the types
    /// DorvaRex.Runtime, DorvaRex.Configuration and DorvaRex.DriverItem created by name, string
    /// values set on the properties through their type converters, the finish and log events bound
    /// to handlers taking (object) and (int, string), methods called by name.
    /// </summary>
    public sealed class LoadedDriver
    {
        private static readonly ConcurrentDictionary<string, bool> resolvers = new ConcurrentDictionary<string, bool>();

        public Assembly Assembly { get; }
        public object Runtime { get; }
        public BlockingCollection<object> ReadFinished { get; } = new BlockingCollection<object>();
        public BlockingCollection<object> WriteFinished { get; } = new BlockingCollection<object>();
        public ConcurrentQueue<(int severity, string message)> Logs { get; } = new ConcurrentQueue<(int, string)>();

        private LoadedDriver(Assembly assembly)
        {
            Assembly = assembly;
            Runtime = assembly.CreateInstance("DorvaRex.Runtime");
            Bind("ReadFinishEvent", nameof(Driver_ReadFinishEvent));
            Bind("WriteFinishEvent", nameof(Driver_WriteFinishEvent));
            Bind("SendLogEvent", nameof(Driver_SendLogEvent));
        }

        /// <summary>
        /// driverType is the document folder name ("Mqtt"); project is the folder under build/Drivers.
        /// </summary>
        public static LoadedDriver Load(string project, string driverType)
        {
            string installPath = InstallPath(project);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                driverType += "Lnx";

            // The engine's host resolves the libraries a driver needs from the install folder.
            if (resolvers.TryAdd(installPath, true))
            {
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    string file = Path.Combine(installPath, new AssemblyName(e.Name).Name + ".dll");
                    return File.Exists(file) ? Assembly.LoadFrom(file) : null;
                };
            }

            return new LoadedDriver(Assembly.LoadFile(Path.Combine(installPath, "TordaLin" + driverType + ".dll")));
        }

        private static string InstallPath(string project)
        {
            // tests/Drivers.Tests/bin/<Configuration>/<tfm>/: the drivers are built with the same
            // configuration under build/Drivers/<project>/bin/.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string tfm = output.Name;
            string configuration = output.Parent.Name;
            var root = output;
            while (root != null && !File.Exists(Path.Combine(root.FullName, "Directory.Build.props")))
                root = root.Parent;
            return Path.Combine(root.FullName, "build", "Drivers", project, "bin", configuration, tfm);
        }

        private void Bind(string eventName, string handlerName)
        {
            // An assembly without a Runtime has nothing to bind, as the engine skips a null runtime.
            EventInfo info = Runtime?.GetType().GetEvent(eventName);
            if (info == null)
                return;
            Delegate handler = Delegate.CreateDelegate(info.EventHandlerType, this, GetType().GetMethod(handlerName));
            info.AddEventHandler(Runtime, handler);
        }

        public void Driver_ReadFinishEvent(object item) => ReadFinished.Add(item);

        public void Driver_WriteFinishEvent(object item) => WriteFinished.Add(item);

        public void Driver_SendLogEvent(int severity, string message) => Logs.Enqueue((severity, message));

        /// <summary>
        /// A DorvaRex.Configuration or DorvaRex.DriverItem with the given properties set from text.
        /// </summary>
        public object Create(string typeName, params (string property, string value)[] values)
        {
            object target = Assembly.CreateInstance(typeName);
            foreach (var (property, value) in values)
            {
                PropertyInfo pi = target.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                pi.SetValue(target, TypeDescriptor.GetConverter(pi.PropertyType).ConvertFromString(value));
            }
            return target;
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo mi = Runtime.GetType().GetMethod(method);
            return mi.Invoke(Runtime, args);
        }

        /// <summary>
        /// The item collection for Read/Write/…: built from the method's second parameter type, as
        /// the engine builds it.
        /// </summary>
        public IList Items(string method, params object[] items)
        {
            var list = (IList)Activator.CreateInstance(Runtime.GetType().GetMethod(method).GetParameters()[1].ParameterType);
            foreach (object item in items)
                list.Add(item);
            return list;
        }

        public static object Get(object target, string property) => target.GetType().GetProperty(property).GetValue(target);

        public static void Set(object target, string property, object value) => target.GetType().GetProperty(property).SetValue(target, value);

        public static object GetField(object target, string field) => target.GetType().GetField(field).GetValue(target);
    }
}
