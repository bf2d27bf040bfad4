/*
 * Decides whether a driver item's tag is bound to a communication source. It parses "@" plus the
 * tag name with GeneralTagEnumerator and resolves the TagManager that owns the main tag. Holding a
 * lock on that manager, it then checks the CommUri of the tag itself, the vector it indexes, or
 * the members of the structure it names. A tag counts as configured when its server is set to
 * something other than None (for single tags and containers, also other than Internal), or when
 * its group is non-empty and differs from this document's full name. Any exception is logged and
 * yields false.
 */
#region Using Directives

using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Controls;

#endregion Using Directives

namespace DriverEditor
{
    /// <summary>
    /// Represent a view showing Driver onfiguration. It is bound to a DriverDocument
    /// instance.
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// Verifica se il tag è configurato correttamente
        /// </summary>
        public bool IsTagConfigured(IDriverItem oItem)
        {
            // A null or empty tag name has nothing to resolve, so the item is reported as not
            // configured before any enumerator is created.
            if (string.IsNullOrEmpty(oItem.Tag))
                return false;

            using GeneralTagEnumerator oEnumerator = new GeneralTagEnumerator("@" + oItem.Tag, null);

            // If the enumerator yields no part for the name, the tag cannot be resolved and the
            // result is false.
            if (!oEnumerator.MoveNext())
                return false;

            string str = "@";

            TagManager oTemplateManager = TagManager.GetManagerFromTagName(oEnumerator.Current.MainTag);

            // The main tag may be registered with or without its leading "@", so a second lookup
            // strips the first character when the first lookup finds no manager.
            if (oTemplateManager == null && oEnumerator.Current.MainTag.StartsWith(str))
                oTemplateManager = TagManager.GetManagerFromTagName(oEnumerator.Current.MainTag[1..]);

            try
            {
                // Returning here inside the try means no lock is taken for an unresolved manager.
                if (oTemplateManager == null)
                    return false;

                lock (oTemplateManager)
                {
                    object oMainTag = oEnumerator.FindTag(oEnumerator.Current);

                    ITag oTagM = oTemplateManager.GetTag(oItem.Tag, false);

                    // A lookup miss comes back as a dummy tag, detected with IsDummyTag, so the
                    // same "@"-stripping retry is applied to the full tag name.
                    if (TagManager.IsDummyTag(oTagM) && oItem.Tag.StartsWith(str))
                        oTagM = oTemplateManager.GetTag(oItem.Tag[1..], false);

                    if (!TagManager.IsDummyTag(oTagM))
                    {
                        // An indexed name such as "Motor[3]" is cut at the last "[" to "Motor".
                        // The vector it names counts as configured if its server is non-null and
                        // not None, and here Internal is accepted.
                        if (oItem.Tag.EndsWith("]"))
                        {
                            using GeneralTagEnumerator oInnerEnumerator = new GeneralTagEnumerator("@" + oItem.Tag.Substring(0, oItem.Tag.LastIndexOf("[")), null);

                            if (oInnerEnumerator.MoveNext()
                                && oInnerEnumerator.FindTag(oInnerEnumerator.Current) is DynamicVector oIndexedVector
                                && oIndexedVector.CommUri.Server != null
                                && oIndexedVector.CommUri.Server != ServerType.None.ToString())
                                return true;
                        }

                        // For a real tag, a server other than Internal, null or None is enough.
                        // Otherwise only a non-empty group different from this document's full
                        // name makes it configured.
                        if (oTagM.CommUri.Server != ServerType.Internal.ToString() && oTagM.CommUri.Server != null && oTagM.CommUri.Server != ServerType.None.ToString())
                            return true;

                        return oTagM.CommUri.Group != m_oDocument.FullNameDocument && !string.IsNullOrEmpty(oTagM.CommUri.Group);
                    }

                    // This point is reached only when no real tag matched, so the enumerator's
                    // main tag is inspected as a dynamic vector or a structure manager, and
                    // anything else gives false.
                    if (oMainTag is DynamicVector oDynamicVector)
                    {
                        // Elements are walked only when Size1 is positive, and Reset restarts the
                        // enumeration first. Any element with a non-null server other than None,
                        // Internal included, marks the vector configured.
                        if (oDynamicVector.Size1.ValueInt > 0)
                        {
                            oDynamicVector.Reset();
                            while (oDynamicVector.MoveNext())
                            {
                                if (oDynamicVector.Current is ITag oElement && oElement.CommUri.Server != null && oElement.CommUri.Server != ServerType.None.ToString())
                                    return true;
                            }
                        }

                        // If no element qualified, the vector's own CommUri is judged by the same
                        // rule as a single tag.
                        if (oDynamicVector.CommUri.Server != ServerType.Internal.ToString() && oDynamicVector.CommUri.Server != null && oDynamicVector.CommUri.Server != ServerType.None.ToString())
                            return true;

                        return oDynamicVector.CommUri.Group != m_oDocument.FullNameDocument && !string.IsNullOrEmpty(oDynamicVector.CommUri.Group);
                    }

                    if (oMainTag is not TagManager oTm)
                        return false;

                    // When hasStructureTags is set, the structure is judged only by its own
                    // CommUri; otherwise its members are scanned.
                    if (hasStructureTags)
                    {
                        if (oTm.CommUri.Server != ServerType.Internal.ToString() && oTm.CommUri.Server != null && oTm.CommUri.Server != ServerType.None.ToString())
                            return true;

                        return oTm.CommUri.Group != m_oDocument.FullNameDocument && !string.IsNullOrEmpty(oTm.CommUri.Group);
                    }

                    // Members are scanned one level deep: plain tags, elements of non-dynamic
                    // vectors, and tags directly inside child managers. Any with a non-null server
                    // other than None, or a foreign non-empty group, returns true at once.
                    foreach (ITypeString oTypeString in oTm.Tags)
                    {
                        if (oTypeString is ITag oTag)
                        {
                            if (oTag.CommUri.Server != null && oTag.CommUri.Server != ServerType.None.ToString())
                                return true;

                            if (oTag.CommUri.Group != m_oDocument.FullNameDocument && !string.IsNullOrEmpty(oTag.CommUri.Group))
                                return true;
                        }
                        else if (oTypeString is AbstractVector oAVector && oTypeString is not DynamicVector)
                        {
                            // Dynamic vectors are left out of this branch by the condition above.
                            oAVector.Reset();
                            while (oAVector.MoveNext())
                            {
                                ITag? oTag2 = oAVector.Current as ITag;

                                if (oTag2 == null)
                                    continue;

                                if (oTag2.CommUri.Server != null && oTag2.CommUri.Server != ServerType.None.ToString())
                                    return true;

                                if (oTag2.CommUri.Group != m_oDocument.FullNameDocument && !string.IsNullOrEmpty(oTag2.CommUri.Group))
                                    return true;
                            }

                            continue;
                        }

                        if (oTypeString is TagManager oChildManager)
                        {
                            // Only direct ITag children are checked; vectors or managers nested
                            // inside a child manager are not entered.
                            foreach (ITypeString oChildString in oChildManager.Tags)
                            {
                                if (oChildString is not ITag oChildTag)
                                    continue;

                                if (oChildTag.CommUri.Server != null && oChildTag.CommUri.Server != ServerType.None.ToString())
                                    return true;

                                if (oChildTag.CommUri.Group != m_oDocument.FullNameDocument && !string.IsNullOrEmpty(oChildTag.CommUri.Group))
                                    return true;
                            }
                        }
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                // An exception during lookup or enumeration is logged with Message severity, the
                // lock is released, and execution falls through to return false.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Message, RuntimeSource.Driver, "Driver Tag configuration -- ", ex);
            }

            return false;
        }
    }
}
