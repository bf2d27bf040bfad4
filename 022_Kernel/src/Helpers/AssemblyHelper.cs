using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Kernel.Messages;
using System.Runtime.Loader;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using ConfigSuite.ProjectSettings;

namespace Kernel.Helpers
{
    /// <summary>
    /// This class provides helpers to load assemblies and work with their types and methods. 
    /// In this case the loaded assemblies can be unloaded, since only names and strings are returned 
    /// and the actual assemblies should not be used.
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// Return the string names of all types in a given assembly.
        /// </summary>
        /// <param name="dllPath">The assembly to load.</param>
        /// <returns>List of names of Class/Enum etc. included in assembly</returns>
        public static List<string> GetAssemblyTypesName(string dllPath)
        {
            // The collectible load context is created inside a separate non-inlined method so that
            // no local in this frame keeps it reachable; otherwise the weak reference below would
            // stay alive and the assembly would never unload.
            var result = Local(out var weakRef, dllPath);
            if (weakRef != null)
            {
                // Unloading only completes once the context is garbage collected, which can take
                // several collect-and-finalize cycles. This loop stops as soon as the context is
                // gone or after 10 rounds, so the names are returned even if the assembly is still
                // loaded.
                for (var i = 0; weakRef.IsAlive && (i < 10); i++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            return result;
        }
        /// <summary>
        /// NoInlining keeps the load context and the loaded Assembly confined to this frame. If the
        /// method were inlined, the caller could keep them rooted and block the unload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> Local(out WeakReference weakRef, object dllPath = null)
        {
            var res = new List<string>();
            // A missing path, or a null one, returns an empty list and a null weak reference, so
            // the caller skips the collection loop.
            if (File.Exists((string)dllPath))
            {
                var unloadableAssemblyLoadContext = new CollectibleAssemblyLoadContext();
                weakRef = new WeakReference(unloadableAssemblyLoadContext);

                // here we take dll instance and types and try to get content of the dll, like which types it contains.
                try
                {
                    // GetTypes throws if any type fails to load, for example because a dependency
                    // is missing. The catch then logs the error and returns whatever names were
                    // gathered before the failure, which is usually none.
                    foreach (var type in unloadableAssemblyLoadContext.LoadFromAssemblyPath((string)dllPath).GetTypes())
                    {
                        // check for duplicates
                        if (!res.Contains(type.Name))
                        {
                            // Only the simple name is kept, so types with the same name in
                            // different namespaces or as nested types appear once.
                            res.Add(type.Name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.FunctionLibrary, ex);
                }

                // Unload runs on both the success and the error path so the context is always
                // released. It only starts the unload; completion waits for the caller's
                // collection loop.
                unloadableAssemblyLoadContext.Unload();
            }
            else
            {
                weakRef = null;
            }
            return res;
        }
        /// <summary>
        /// Return the string names of all members in a given assembly.
        /// </summary>
        /// <param name="dllPath">The assembly to load.</param>
        /// <returns>List of names of declared members included in assembly TypeInfos</returns>
        public static List<string> GetAssemblyMembersName(string dllPath)
        {
            // This uses the same unload pattern as GetAssemblyTypesName. The context must not
            // escape Local2, or it cannot be collected.
            var result = Local2(out var weakRef, dllPath);
            if (weakRef != null)
            {
                for (var i = 0; weakRef.IsAlive && (i < 10); i++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> Local2(out WeakReference weakRef, object dllPath = null)
        {
            var res = new List<string>();
            // A missing path gives an empty list and a null weak reference.
            if (File.Exists((string)dllPath))
            {
                var unloadableAssemblyLoadContext = new CollectibleAssemblyLoadContext();
                weakRef = new WeakReference(unloadableAssemblyLoadContext);

                // here we take dll instance and types and try to get content of the dll, like which types it contains.
                try
                {
                foreach (var type in unloadableAssemblyLoadContext.LoadFromAssemblyPath((string)dllPath).GetTypes())
                {
                    // There is no try/catch here, so a GetTypes failure propagates to the caller,
                    // and the Unload call in the finally block still runs on that path.
                    if (type is TypeInfo typeInfo)
                    {
                        if (typeInfo.DeclaredMembers != null)
                        {
                            // Member names are merged across all types, so a name such as ToString
                            // or a shared property is listed once for the whole assembly.
                            var list = typeInfo.DeclaredMembers.ToList<MemberInfo>();
                            foreach (var memberInfo in list)
                            {
                                // check for duplicates
                                if (!res.Contains(memberInfo.Name))
                                {
                                    res.Add(memberInfo.Name);
                                }
                            }
                            // Clearing and nulling the list drops its MemberInfo references before
                            // Unload, so they do not root the collectible assembly.
                            list.Clear();
                            list = null;
                        }
                    }
                }
                }
                finally
                {
                    unloadableAssemblyLoadContext.Unload();
                }
            }
            else
            {
                weakRef = null;
            }
            return res;
        }
    }

    /// <summary>
    /// Represents a <see cref="System.Runtime.Loader.AssemblyLoadContext"/> that supports collectible assemblies. 
    /// This class represents an assembly load context that can be unloaded and unload all loaded assemblies.
    /// </summary>
    public class CollectibleAssemblyLoadContext : AssemblyLoadContext
    {
        /// <summary>
        /// Initializes a new instance of the System.Runtime.Loader.AssemblyLoadContext class, indicating whether assemblies loaded in it can be unloaded.
        /// </summary>
        public CollectibleAssemblyLoadContext() : base(true)
        {}
		
		// "Assembly.Load" will then use the "Load" method of the custom AssemblyLoadContext instead (it's virtual).
		// This event handler originate from the "old" way of handling the problem prior to .NET Core 3.0 that included the "collectible" idea in "AssemblyLoadContext"
        protected override Assembly Load(AssemblyName assemblyName)
        {
                // It's fine if null is returned here. It will ask the parent AssemblyLoadContext then.
                return null;
        }
    }
}
