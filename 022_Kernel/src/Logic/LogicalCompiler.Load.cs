using System;
using System.IO;
using System.Reflection;

namespace Kernel.Logic
{
    public partial class LogicalCompiler
    {
        /// <summary>
        /// Loads the library that Compile wrote to CompilerFile, creates the
        /// SmartView.CustomLogic.&lt;Name&gt; object and hands it to every unit and to the
        /// ClassLoadEvent subscribers. The assembly is read from the file's bytes and kept in the
        /// cache under its path until RemoveAssemblyFromCache or ResetCacheAssemblies drops it, so a
        /// rebuilt file can be loaded again. Returns false when the file or the class is missing.
        /// </summary>
        public virtual bool Load()
        {
            try
            {
                string file = CompilerFile;
                Assembly assembly;

                lock (_assembliesCache)
                {
                    if (!_assembliesCache.TryGetValue(file, out assembly))
                    {
                        if (!File.Exists(file))
                            return false;

                        assembly = Assembly.Load(File.ReadAllBytes(file));
                        _assembliesCache[file] = assembly;
                    }
                }

                Type type = assembly.GetType(FullClassName, false, true);
                if (type == null)
                    return false;

                _compiledObject = Activator.CreateInstance(type);

                if (_units != null)
                {
                    foreach (ILogicalUnit unit in _units)
                    {
                        if (unit != null)
                        {
                            // A unit not compiled in this process (a runtime loading the built
                            // library) is parsed here, so that it knows the tags it subscribes.
                            _ = unit.ParsedCode;
                            SetUnitCompiledObject(unit);
                        }
                    }
                }

                ClassLoadEvent?.Invoke(_compiledObject);

                return true;
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
                return false;
            }
        }
    }
}
