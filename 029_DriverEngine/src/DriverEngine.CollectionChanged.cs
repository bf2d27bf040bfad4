/*
 * Keeps the driver engine's per-document bookkeeping in step with the project's tag collection.
 * When driver-server tags are added, each is matched to a driver document, reusing an open one or
 * creating one from a path. The tag is recorded in DocumentTypeStrings, registered through a
 * DriverExternDll with an assembly loaded from the install path, and subscribed for change
 * tracking when the document asks for it. When tags are removed, the document is looked up, the
 * tag's owner item is dropped from the DLL's item dictionary and from tagsByItem, and the tag
 * leaves the document's list. Processed tags are also taken out of pendingTags.
 */
using DriverEditor;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Метод, вызывающися при изменении во в наборе данных проекта. Обрабатывает добавление и удаление элементов в коллекции
        /// </summary>
        /// <param name="sender">Отправитель сообщения</param>
        /// <param name="e">Аргументы изменения в коллекции. Определяют тип изменения</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; any other action, such as Replace, Move or Reset,
            // returns without touching engine state.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems == null) return;
                    // сбор данных о новых созданных тегах в проекте
                    foreach (var collection in e.NewItems)
                    {
                        // Each entry of NewItems must itself be a list of ITypeString, otherwise
                        // this cast throws InvalidCastException.
                        foreach (var item in (IList<ITypeString>)collection)
                        {
                            var localString = item as ITag;
                            if (localString == null) continue;

                            // Only ITag entries whose CommUri.Server equals the Driver server name
                            // go on; the continue here also skips the pendingTags cleanup at the
                            // end of the loop body.
                            if (localString.CommUri.Server != ServerType.Driver.ToString()) continue;

                            // сбор открытых uff документов в память
                            var editor = new DriverEditor.DriverEditor();
                            // The tag's group is turned into a driver name relative to
                            // WatchedDirectory, then into a full path under DriverPath. The lookup
                            // key is that path's full name with backslashes turned into forward
                            // slashes.
                            var localFormedDriverName = Paths.ReturnCompiledGroupName(localString.CommUri.Group, this.WatchedDirectory, false);
                            var localDriverName = Paths.FormPath(Paths.DriverPath, localFormedDriverName);
                            var documentKey = Paths.GetFullNameFromPath(localDriverName).Replace('\\', '/');

                            DriverDocument localDriverDocument;
                            if (documents.ContainsKey(documentKey))
                            {
                                localDriverDocument = documents[documentKey];
                            }
                            else
                            {
                                // If no open document matches the key, one is created from the
                                // path. The as-cast yields null for a non-driver document, and
                                // then nothing is registered for this tag.
                                localDriverDocument = editor.CreateDocument(localDriverName) as DriverDocument;
                            }

                            if (localDriverDocument != null)
                            {
                                // DocumentTypeStrings groups tags by document, and the first tag
                                // of a document creates its list.
                                if (DocumentTypeStrings.ContainsKey(localDriverDocument))
                                {
                                    DocumentTypeStrings[localDriverDocument].Add(localString);
                                }
                                else
                                {
                                    DocumentTypeStrings.Add(localDriverDocument, new List<ITypeString>() { localString });
                                }

                                var driverKey = localDriverDocument.GetDriverKey();

                                DriverExternDll externDll;
                                // If no DLL wrapper is stored under this driver key, a fresh
                                // DriverExternDll is used for the registration.
                                if (externDlls.ContainsKey(driverKey))
                                {
                                    externDll = externDlls[driverKey];
                                }
                                else
                                {
                                    externDll = new DriverExternDll();
                                }

                                var driverType = localDriverDocument.DriverType;
                                // The file name is "TordaLin" plus DriverType plus ".dll" in the
                                // install folder. LoadFile throws if that file is missing, which
                                // ends the handler for the remaining items.
                                var driverAssembly = Assembly.LoadFile(Path.Combine(Paths.InstallPath, "TordaLin" + driverType + ".dll"));
                                // The property order is read from the document's file and passed
                                // on to the registration.
                                var itemsOrder = JsonHelper.GetOrderOfItemsProperties(localDriverDocument.FullName);

                                RegisterDriverItem(localDriverDocument, localString, externDll, driverAssembly, itemsOrder);

                                if (localDriverDocument.IsTagChanged)
                                {
                                    // Called only for documents that track tag changes; true and
                                    // -1 are passed for an added tag.
                                    SubscribeTagChanges(localDriverDocument, localString, localFormedDriverName, true, -1);
                                }
                            }

                            if (pendingTags.Contains(item))
                            {
                                pendingTags.Remove(item);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems == null) return;
                    // сбор данных об удалённых тегах в проекте
                    foreach (var collection in e.OldItems)
                    {
                        foreach (var element in (IList<ITypeString>)collection)
                        {
                            var localString = element as ITag;
                            if (localString == null) continue;

                            if (localString.CommUri.Server != ServerType.Driver.ToString()) continue;

                            // On removal, the document is found from the tag itself rather than by
                            // rebuilding the path as the Add branch does.
                            var localDriverDocument = FindDocumentOfTypeString(localString);

                            if (localDriverDocument != null)
                            {
                                var driverKey = localDriverDocument.GetDriverKey();
                                // Without a DLL wrapper for the driver key, the tag is skipped
                                // entirely, including the list and pendingTags cleanup below.
                                if (!externDlls.ContainsKey(driverKey)) continue;

                                var externDll = externDlls[driverKey];

                                if (externDll.DriverItemsDic.ContainsKey(localDriverDocument))
                                {
                                    // A null owner key means no driver item is registered for this
                                    // tag, so neither dictionary is changed.
                                    var ownerKey = FindOwnerKey(localString, localDriverDocument);

                                    if (ownerKey != null)
                                    {
                                        externDll.DriverItemsDic[localDriverDocument].Remove(ownerKey);

                                        if (tagsByItem.ContainsKey(ownerKey))
                                        {
                                            tagsByItem.Remove(ownerKey);
                                        }
                                    }
                                }

                                if (localDriverDocument.IsTagChanged)
                                {
                                    // Called with false where the Add branch passes true, and with
                                    // the document's Name instead of the formed driver name.
                                    SubscribeTagChanges(localDriverDocument, localString, localDriverDocument.Name, false, -1);
                                }

                                // The indexer expects the document to already have an entry, as
                                // created when its first tag was added.
                                DocumentTypeStrings[localDriverDocument].Remove(localString);
                            }

                            if (pendingTags.Contains(element))
                            {
                                pendingTags.Remove(element);
                            }
                        }
                    }
                    break;
                default:
                    return;
            }
        }
    }
}
