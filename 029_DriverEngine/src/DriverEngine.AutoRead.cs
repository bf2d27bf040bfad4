/*
 * Drives the auto-read start-up of external driver runtimes found by reflection. Each runtime
 * exposes InitializeAutoRead and UpdateAutoRead on its RuntimeInstance, and both MethodInfo
 * objects are looked up once and cached on that runtime. RunAutoReadInitializer passes a
 * document's items to InitializeAutoRead and records the driver key in LoadedDriverKeys, which
 * IsAutoReadEnabled later checks. For read-only-on-screen documents, BuildAutoReadOnlyItems first
 * syncs the AutoReadOnlyOnScreenItem list and then calls back into the initializer, so the
 * _autoReadItemsBuilding set guards against that loop.
 */
using Kernel.Engine;
using Kernel.Helpers;
using System;
using DriverEditor;
using Kernel.Helpers.Drivers;
using System.Reflection;
using Editors;
using System.Threading.Tasks;
using DriverEditor.Objects;
using DriverEditor.Objects.Properties;
using Kernel;
using System.Collections.Generic;
using System.Linq;
using Kernel.Tag;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        // Diccionario para mantener los DriverDocument y los respectivos tag a leer no documentado.
        private Dictionary<DriverDocument, List<ITypeString>> DocumentTypeStrings;
        /// <summary>
        /// Keys of drivers whose InitializeAutoRead has run; a key here makes IsAutoReadEnabled
        /// return true at once.
        /// </summary>
        private List<string> LoadedDriverKeys;

        /// <summary>
        /// Runtimes indexed by the value of DriverDocument.GetDriverKey().
        /// </summary>
        private Dictionary<string, DriverExternDll> externDlls;
        /// <summary>
        /// Per driver item object, the tags linked to it; UpdateAutoRead searches it to find which
        /// item owns a tag.
        /// </summary>
        private Dictionary<object, List<ITag>> _alreadyWrittenTags;
        private Dictionary<DriverDocument, List<AutoReadOnlyOnScreenItem>> AutoReadItemsByDocument;
        /// <summary>
        /// Documents whose item list is being built right now; an entry stops
        /// RunAutoReadInitializer from re-entering for the same document.
        /// </summary>
        private readonly HashSet<DriverDocument> _autoReadItemsBuilding = new HashSet<DriverDocument>();

        private bool IsAutoReadEnabled(DriverDocument d)
        {
            bool changeConfig = false;
            if (d != null)
            {
                if (LoadedDriverKeys.Contains(d.GetDriverKey()))
                {
                    return true;
                }

                // Not loaded yet, so the JSON config next to the document decides; Item2 of the
                // auto-read entry holds the accepted Blocker values.
                var conf = JsonHelper.GetJsonDoc(d.FullName);
                var nameFilter = JsonHelper.GetAutoReadDictionary(conf);
                if (nameFilter != null)
                {
                    var item = d.PropsDocument.FirstOrDefault(s => s.Group == "AUTOREAD" && s.Name == "Blocker");
                    if (item != null)
                    {
                        // Matching ignores case, so a Blocker of "abc" matches "ABC"; the refresh
                        // flag is compared after ToUpper, so "true" and "True" both count.
                        if (nameFilter.Item2.Contains(item.Value, StringComparer.OrdinalIgnoreCase))
                        {
                            item = d.PropsDocument.FirstOrDefault(s => s.Group == "GENERAL" && s.Name == "Refrescar gráficas");
                            if (item != null)
                            {
                                if (item.Value != null)
                                {
                                    if (item.Value.ToUpper() == "TRUE")
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every path that does not return true above ends here with false, since changeConfig
            // is never set.
            return changeConfig;
        }

        /* Llama a inicializar DriverExternDll.
            */
        private object RunAutoReadInitializer(DriverDocument d, DriverExternDll runtime)
        {
            object res = null;
            List<object> item = null;
            object[] oParams = null;

            if (runtime == null)
            {
                return res;
            }

            MethodInfo runtimeInstanceInfo = runtime.InitializeAutoRead;
            if (runtimeInstanceInfo == null)
            {
                // The method is found by name only once; caching it on the runtime skips the
                // reflection lookup on later calls.
                runtimeInstanceInfo = runtime.RuntimeInstance.GetType().GetMethod("InitializeAutoRead");
                runtime.InitializeAutoRead = runtimeInstanceInfo;
            }

            if (runtimeInstanceInfo == null)
            {
                return res;
            }

            // Without registered items for this document there is nothing to initialize, and the
            // driver key is not recorded.
            if (!runtime.DriverItemsDic.TryGetValue(d, out item))
            {
                return res;
            }
            // The second parameter of InitializeAutoRead takes the item collection, and its type
            // is created through Activator.CreateInstance.
            Type secondValT = runtimeInstanceInfo.GetParameters()[1].ParameterType;
            object o2Store = Activator.CreateInstance(secondValT);

            // Determinar si es una lista o no
            if (!(o2Store is System.Collections.IList))
            {
                // Si no es tipo lista, crear una lista del tipo del parametro. No hay otra forma de crear una lista asi.
                o2Store = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(secondValT));
            }

            foreach (object i in item)
            {
                ((System.Collections.IList)o2Store).Add(i);
            }

            if (d.ReadOnlyOnScreen)
            {
                // Add returns false while this document is still being built, which is the case
                // when BuildAutoReadOnlyItems reaches this method again through
                // CheckAutoReadOnlyOnScreenAsync; that inner call returns null and leaves the
                // outer call to invoke the runtime.
                if (!_autoReadItemsBuilding.Add(d))
                {
                    return res;
                }
                try
                {
                    BuildAutoReadOnlyItems(d);
                }
                finally
                {
                    // The finally block clears the guard even if building throws, so a later call
                    // can build again.
                    _autoReadItemsBuilding.Remove(d);
                }
            }

            // The argument order has to match the runtime's InitializeAutoRead signature:
            // configuration for the document name, items, refresh time, read-only flag.
            oParams = new[]
            {
                runtime.ConfigurationInstance[d.Name], //GENParameters
                    o2Store,
                d.RefreshTime,                //refreshAutoRead
                d.ReadOnlyOnScreen            //readOnlyOnScreen
            };
            res = runtimeInstanceInfo.Invoke(runtime.RuntimeInstance, oParams);

            string driverKey = d.GetDriverKey();
            // The key is added only once, even when several documents share the same driver.
            if (!LoadedDriverKeys.Contains(driverKey))
            {
                LoadedDriverKeys.Add(driverKey);
            }

            return res;
        }

        /* Actualiza los ITag de los AutoReadOnlyOnScreenItem que están en el diccionario
        */
        private void BuildAutoReadOnlyItems(DriverDocument d)
        {
            List<AutoReadOnlyOnScreenItem> item;

            // Only documents with recorded type strings get items; non-ITag entries in that list
            // are skipped below.
            if (!DocumentTypeStrings.TryGetValue(d, out List<ITypeString> res))
            {
                return;
            }

            if (AutoReadItemsByDocument == null)
            {
                AutoReadItemsByDocument = new Dictionary<DriverDocument, List<AutoReadOnlyOnScreenItem>>();
            }

            if (!AutoReadItemsByDocument.TryGetValue(d, out item))
            {
                item = new List<AutoReadOnlyOnScreenItem>();
                AutoReadItemsByDocument.Add(d, item);
            }

            foreach (var c in res)
            {
                ITag tag = c as ITag;
                if (tag != null)
                {
                    // An existing item for an equal tag is reused, so repeated builds do not add
                    // duplicates.
                    var inUse = item.FirstOrDefault(o => o.Tag is ITag t && t.Equals(tag));
                    if (inUse == null)
                    {
                        inUse = new AutoReadOnlyOnScreenItem
                        {
                            Tag = tag,
                        };
                        item.Add(inUse);
                    }
                    // Every item for a current tag, new or reused, is reset to not readable.
                    inUse.CanRead = false;
                }
            }
            // The method has no await, so this call runs at once; it re-enters
            // RunAutoReadInitializer, which stops early because of the guard.
            CheckAutoReadOnlyOnScreenAsync(d);
        }

        /** Agrega a la lista LoadedDriverKeys el driver inicializado.
         */
        public async Task CheckAutoReadOnlyOnScreenAsync(DriverDocument doc)
        {
            DriverExternDll runtime;
            string driverKey = doc.GetDriverKey();

            if (externDlls.TryGetValue(driverKey, out runtime))
            {
                // The result is not used; the call matters for its side effect of registering the
                // driver key.
                object res = RunAutoReadInitializer(doc, runtime);
            }
        }

        // Actualizo datos en el diccionario si esta ya en uso cuando el driver edit me actualizó algo en  el DriverDocument. 
        private void UpdateAutoRead(DriverDocument doc, AutoReadOnlyOnScreenItem item)
        {
            string driverKey = doc.GetDriverKey();
            DriverExternDll runtime;

            if (externDlls.TryGetValue(driverKey, out runtime))
            {
                List<object> lisTags;
                if (runtime.DriverItemsDic.TryGetValue(doc, out lisTags))
                {
                    MethodInfo methodInfo = runtime.UpdateAutoRead;
                    if (methodInfo == null)
                    {
                        methodInfo = runtime.RuntimeInstance.GetType().GetMethod("UpdateAutoRead");
                        runtime.UpdateAutoRead = methodInfo;
                    }
                    if (methodInfo != null)
                    {
                        object tagOfTypeItem = null;
                        object[] oParams = null;
                        // Finds the first driver item whose written-tag list holds item.Tag.
                        foreach (object o in lisTags)
                        {
                            //Busco si existe un item del tipo con el tag deseado.
                            List<ITag> actualTagCol = null;
                            if (_alreadyWrittenTags.TryGetValue(o, out actualTagCol))
                            {
                                if (actualTagCol.Contains(item.Tag))
                                {
                                    tagOfTypeItem = o;
                                    break;
                                }
                            }
                        }
                        // If no driver item holds the tag, null is passed as the item, together
                        // with the read permission.
                        oParams = new object[] { tagOfTypeItem, item.CanRead };
                        methodInfo.Invoke(runtime.RuntimeInstance, oParams);
                    }
                }
            }
        }
    }
}
