/*
 * Manages driver documents inside the engine: opening and closing them, and pushing current tag
 * values into each document's driver items. The state is shared across methods: documents maps
 * full names to open documents, externDlls maps driver keys to loaded driver DLL entries, and each
 * entry's DriverItemsDic lists the driver items per document, whose tags are found in tagsByItem.
 * Opening closes any same-named document first, registers the new one, then starts reading and
 * refresh. Closing reverses this, dropping tag and configuration links, and shuts down the DLL's
 * runtime once no document uses it.
 */
using DriverEditor;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Kernel.Engine;
using DriverEditor.Util;
using Kernel.Helpers;
using Editors;
using Kernel.Tag;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// 给工业协议设置值槽点
        /// </summary>
        /// <param name="d"></param>
        private void BindDriverValues(DriverDocument d)
        {
            // key and dd are assigned inside the condition below; short-circuit evaluation means
            // each is used only after the earlier checks pass.
            String key = null;
            DriverExternDll dd = null;
            //判断是否需要设置值槽点
            if (d != null && (key = d.GetDriverKey()) != null &&
                externDlls.TryGetValue(key, out dd)
                && dd.RuntimeInstance != null
                && dd.DriverItemsDic != null)
            {
                List<object> drivers;
                if (dd.DriverItemsDic.TryGetValue(d, out drivers)
                    && drivers != null)
                {
                    foreach (object driver in drivers)
                    {
                        //判断是否需要设置值槽点
                        List<ITag> iTags = null;
                        if (tagsByItem.TryGetValue(driver, out iTags)
                           && iTags != null)
                        {
                            // Values are collected in the order of the item's tag list, so
                            // position i in the list handed to the item matches tag i in
                            // tagsByItem.
                            List<object> values = new List<object>();
                            foreach (ITag tag in iTags)
                            {
                                values.Add(tag.Value.Value);
                            }
                            System.Reflection.PropertyInfo pi = null;
                            // The Values property is looked up on the first item that has one and
                            // cached on the DLL entry; later items of the same DLL reuse it. An
                            // item without a public Values property is skipped and nothing is
                            // cached, so the next item looks again.
                            if (dd.ValuesProperty == null)
                            {
                                pi = driver.GetType().GetProperty("Values");
                                if (pi == null)
                                {
                                    continue;
                                }
                                dd.ValuesProperty = pi;
                            }
                            else
                            {
                                pi = dd.ValuesProperty;
                            }
                            // The property must accept a List<object>, otherwise SetValue throws.
                            pi.SetValue(driver, values);
                        }
                    }
                }
            }
        }

        //打开指定驱动工程中的驱动文档，已打开的同名文档先关闭
        private void OpenDriverDocument(string pFullDriverName, string pFullDriverProjectPathName)
        {
            DriverDocument driverDocument = DriverUtil.GetDriverDocument(pFullDriverName, pFullDriverProjectPathName);
            if (driverDocument != null)
            {
                // Dictionary.Add throws on a duplicate key, so an existing entry is closed first;
                // this relies on CloseDriverDocument rebuilding a key equal to FullName.
                if (this.documents.ContainsKey(driverDocument.FullName))
                {
                    this.CloseDriverDocument(pFullDriverName, pFullDriverProjectPathName);
                }
                this.documents.Add(driverDocument.FullName, driverDocument);
                this.DocumentPipeReadLine(driverDocument, false);
                this.ScheduleRefresh(driverDocument);
            }
        }

        /// <summary>
        /// 关闭指定的驱动文档
        /// </summary>
        /// <param name="pFullDriverName">驱动文件名称</param>
        /// <param name="pFullDriverProjectPathName">工程文件夹名称</param>
        private void CloseDriverDocument(string pFullDriverName, string pFullDriverProjectPathName)
        {
            // Rebuilds the document key from DriverPath, the project folder and the driver name,
            // with backslashes turned into forward slashes to match the keys stored in documents.
            pFullDriverName = Paths.GetFullNameFromPath(Paths.FormPath(Paths.DriverPath, Paths.FormPath(pFullDriverProjectPathName, pFullDriverName))).Replace('\\', '/');
            if (!this.documents.ContainsKey(pFullDriverName))
            {
                return;
            }
            var driverDoc = this.documents[pFullDriverName];
            if (driverDoc == null)
            {
                return;
            }
            // IsFinishing stays true during teardown and is reset in finally, even when a step
            // throws and the catch swallows it.
            driverDoc.IsFinishing = true;
            try
            {
                Thread.Sleep(1000);
                // The document leaves documents, stops refreshing and is closed before its driver
                // items are unlinked below.
                ReleaseDriverDocument(driverDoc, pFullDriverName);
                string driverKey = driverDoc.GetDriverKey();
                if (this.externDlls.TryGetValue(driverKey, out var driverExternDll) && driverExternDll.DriverItemsDic != null)
                {
                    if (driverExternDll.DriverItemsDic.TryGetValue(driverDoc, out var masterDriverList))
                    {
                        // Removing each item's tags means BindDriverValues can no longer find
                        // them.
                        foreach (object driver in masterDriverList)
                        {
                            if (tagsByItem.ContainsKey(driver))
                            {
                                tagsByItem.Remove(driver);
                            }
                        }
                        driverExternDll.DriverItemsDic.Remove(driverDoc);
                    }
                    // Configuration entries are keyed by the document's short Name, not by its
                    // full name.
                    if (driverExternDll.ConfigurationInstance.ContainsKey(driverDoc.Name))
                    {
                        //删除runtime中实时模型中驱动的config属性和Configuration自动数据结构
                        driverExternDll.ConfigurationInstance.Remove(driverDoc.Name);
                    }
                    // When the last document of this DLL is gone, its runtime is closed and the
                    // DLL entry removed from externDlls.
                    if (driverExternDll.DriverItemsDic.Count == 0)
                    {
                        CloseDriverRuntime(driverKey, this.externDlls[driverKey]);
                        this.externDlls.Remove(driverKey);
                    }
                }
            }
            catch
            {

            }
            finally
            {
                driverDoc.IsFinishing = false;
            }
        }

        /// <summary>
        /// 删除工程实时数据库内的驱动文档
        /// </summary>
        /// <param name="d"></param>
        /// <param name="pFullDriverName"></param>
        private void ReleaseDriverDocument(DriverDocument d, string pFullDriverName)
        {
            if (d == null)
            {
                return;
            }
            // Removes using the key passed in, not d.FullName.
            this.documents.Remove(pFullDriverName);
            if (this.DocumentTypeStrings.ContainsKey(d))
            {
                this.DocumentTypeStrings.Remove(d);
            }
            // Refresh is stopped before the document is closed.
            this.StopRefresh(d);
            d.Subscribe(this, false, this.subscriptionEvents);

            d.Close();
        }
    }
}
