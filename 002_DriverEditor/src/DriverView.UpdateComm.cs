/*
 * Binds a driver item's communication address to whatever its Tag path names in the tag tree.
 * UpdateComm resolves the path with GeneralTagEnumerator and finds the owning TagManager, then
 * locks it. Depending on what the path resolves to, it applies the address through ApplyCommUri to
 * a single tag, to a dynamic vector, or to the members of a nested manager. Dynamic vector changes
 * also record the manager in managersToSave and the vector in tagsToUpdateView, which are fields
 * the class shares with other code. Exceptions raised inside the locked section are logged instead
 * of propagated.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using System;
using Kernel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers.Drivers;

namespace DriverEditor
{
    /// <summary>
    /// Логика взаимодействия для DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        public void UpdateComm(IDriverItem oItem)
        {
            // A null item or an empty path gives nothing to resolve, so the method leaves without
            // touching any tag.
            if (oItem == null) return;
            if (string.IsNullOrEmpty(oItem.Tag)) return;

            // managersToSave is created on first use, while tagsToUpdateView is used further down
            // without such a check.
            if (managersToSave == null)
                managersToSave = new Dictionary<string, TagManager>();

            GeneralTagEnumerator mGTE = new GeneralTagEnumerator("@" + oItem.Tag, null);

            // The first enumeration step yields the main tag, whose name selects the TagManager
            // that owns the path.
            if (mGTE.MoveNext())
            {
                TagManager oTagManager = TagManager.GetManagerFromTagName(mGTE.Current.MainTag);
                // If the main tag name carries the "@" prefix and no manager matches it, the
                // lookup is retried with the first character removed.
                string sAliasPrefix = '@'.ToString();
                // Первый элемент может быть псевдонимом
                if (oTagManager == null && mGTE.Current.MainTag.StartsWith(sAliasPrefix))
                    oTagManager = TagManager.GetManagerFromTagName(mGTE.Current.MainTag.Substring(1));

                try
                {
                    if (oTagManager == null) return;

                    // Lookups and address writes run under a lock on the manager, so other code
                    // locking the same manager cannot interleave with them.
                    lock (oTagManager)
                    {
                        // Получим тег из менеджера тегов
                        object obj = mGTE.FindTag(mGTE.Current);

                        // A fixed-size vector named without an index gets its first element's
                        // index appended to the item's own Tag. For example, a Vector2Dim path
                        // "Pump" becomes "Pump[0, 0]", so the GetTag lookup below lands on a
                        // concrete element.
                        if (obj is AbstractVector && !(obj is DynamicVector) && !oItem.Tag.EndsWith("]"))
                        {
                            if (obj is Vector1Dim)
                            {
                                oItem.Tag = oItem.Tag + "[0]";
                            }
                            else if (obj is Vector2Dim)
                            {
                                oItem.Tag = oItem.Tag + "[0, 0]";
                            }
                            else if (obj is Vector3Dim)
                            {
                                oItem.Tag = oItem.Tag + "[0, 0, 0]";
                            }
                        }

                        ITag oITagInTM = oTagManager.GetTag(oItem.Tag, false);
                        // A dummy tag marks a failed lookup; as with the manager, the lookup is
                        // retried without the leading "@".
                        if (TagManager.IsDummyTag(oITagInTM) && oItem.Tag.StartsWith(sAliasPrefix))
                            oITagInTM = oTagManager.GetTag(oItem.Tag.Substring(1), false);

                        if (!TagManager.IsDummyTag(oITagInTM))
                        {
                            // For an element path such as "V[3]", the text before the last "["
                            // gives "V". If that parent is a DynamicVector, its own Comm is
                            // cleared so the element's address is the only one set.
                            if (oItem.Tag.EndsWith("]"))
                            {
                                string sVectorTag = oItem.Tag.Substring(0, oItem.Tag.LastIndexOf("["));
                                GeneralTagEnumerator oGTE = new GeneralTagEnumerator("@" + sVectorTag, null);
                                if (oGTE.MoveNext())
                                {
                                    ITypeString oITypeStringInCurrentCollection = oGTE.FindTag(oGTE.Current);
                                    if (oITypeStringInCurrentCollection is DynamicVector)
                                    {
                                        (oITypeStringInCurrentCollection as DynamicVector).Comm = "";
                                    }
                                }
                                oGTE.Dispose();
                            }
                            ApplyCommUri(oItem, oITagInTM, oTagManager, false);
                        }
                        else if (obj is DynamicVector)
                        {
                            DynamicVector oDV = obj as DynamicVector;
                            if (oDV != null)
                            {
                                // Element addresses are cleared only when the vector's sample is
                                // an ITag. Each element gets an empty Comm value and the Uri of a
                                // CommURI built from "".
                                if (oDV.getSample() is ITag)
                                {
                                    CommURI oEmptyComm = new CommURI("");
                                    for (int i = 0; i < oDV.Count; i++)
                                    {
                                        ITag oElement = oDV[i] as ITag;
                                        oElement.Comm.Value = "";
                                        oElement.CommUri.Uri = oEmptyComm.Uri;
                                    }
                                    oEmptyComm.Dispose();
                                }

                                // CreateCommUri builds the address from the item, and its server,
                                // group, item and Uri are copied onto the vector's existing
                                // CommUri one field at a time.
                                ICommURI oComm = CreateCommUri(oItem);
                                oDV.CommUri.Server = oComm.Server;
                                oDV.CommUri.Group = oComm.Group;
                                oDV.CommUri.Item = oComm.Item;
                                oDV.Comm = oComm.Uri;

                                // managersToSave is keyed by manager name, so each manager is
                                // recorded once however many items touch it.
                                if (managersToSave.ContainsKey(oTagManager.Name) == false)
                                    managersToSave.Add(oTagManager.Name, oTagManager);

                                if (!tagsToUpdateView.Contains(oDV))
                                {
                                    tagsToUpdateView.Add(oDV);
                                }
                            }
                        }
                        else
                        {
                            // Any other resolved object that is not a TagManager falls through
                            // with no change.
                            TagManager oNextTagManager = obj as TagManager;
                            if (oNextTagManager != null)
                            {
                                // When hasStructureTags is set, the whole structure receives one
                                // address instead of its members receiving it one by one.
                                if (hasStructureTags)
                                {
                                    ApplyCommUri(oItem, oNextTagManager, oTagManager, false);
                                }
                                else
                                {
                                    for (int i = 0; i < oNextTagManager.Tags.Count; i++)
                                    {
                                        object v = oNextTagManager.Tags[i];
                                        if (v is ITag)
                                        {
                                            ApplyCommUri(oItem, v as ITag, oTagManager, false);
                                            continue;
                                        }

                                        // Dynamic vectors become null here and are not
                                        // TagManagers, so they are skipped in this member loop.
                                        AbstractVector oVector = v is DynamicVector ? null : v as AbstractVector;
                                        if (oVector != null)
                                        {
                                            // Reset rewinds the vector so every element is
                                            // visited, even if it was enumerated earlier.
                                            oVector.Reset();
                                            while (oVector.MoveNext())
                                            {
                                                ApplyCommUri(oItem, oVector.Current as ITag, oTagManager, false);
                                            }
                                        }
                                        else
                                        {
                                            TagManager oInnerTagManager = v as TagManager;
                                            if (oInnerTagManager != null)
                                            {
                                                // Nested managers are handled one level deep only:
                                                // their direct ITag members get the address, and
                                                // deeper vectors or managers are ignored.
                                                foreach (var oInner in oInnerTagManager.Tags)
                                                {
                                                    ITag oInnerTag = oInner as ITag;
                                                    if (oInnerTag == null) continue;
                                                    ApplyCommUri(oItem, oInnerTag, oTagManager, false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.version, "Driver Update communication -- ", e);
                }
            }
            // The path enumerator is disposed once the update has finished.
            mGTE.Dispose();
        }
    }
}
