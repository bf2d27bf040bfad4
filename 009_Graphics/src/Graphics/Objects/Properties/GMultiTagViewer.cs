/*
 * Checks whether the tag named by the viewer's data source resolves, adds error messages to a
 * caller-supplied list, and records the outcome in m_bHasError. Validate may first open the
 * project's graphics file and, if the named object is in it, cache that document's screen tag
 * dictionary on the instance. It then tries to resolve the data source as a runtime tag, then as a
 * screen tag, and finally with a general tag enumerator. Each column item is validated after that.
 * A serialization hook revalidates when an error is flagged, and a deserialization hook restores
 * fields left null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Helpers;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    public partial class GMultiTagViewer : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDragDropProperty, IDisposable, ITooltip
    {
        public virtual bool Validate(String text, ref  List<MessageData> errors, String propertyName = "", String objectName = "", String fileName = "", String filePath = "")
        {
            GDocument m_GDocument = null;
            String PathAux = "";
            ScreenTagEnumerator STE = null;
            object o=null;
            String sTag, sTmpTag;
            GeneralTagEnumerator TE = null;
            ScreenTagEnumerator SCTE = null;
            KeyValuePair<EnumTagStringErrors, string> error;
            bool bIsValid;
            bool bEnumerated = false;

            // With no data source nothing is resolved, and the error flag from an earlier call is
            // returned unchanged.
            if (string.IsNullOrEmpty(this._dataSource))
                return !this.m_bHasError;

            if (this.m_sScreenTagDic == null && !string.IsNullOrEmpty(objectName) && !string.IsNullOrEmpty(fileName))
            {
                // For example, fileName "Screens/Main" gives ProjectPath +
                // "Graphics\Screens\Main.gra".
                PathAux = (Kernel.Helpers.Paths.ProjectPath + "Graphics\\" + fileName.Replace("/", "\\") + ".gra");

                if (System.IO.File.Exists(PathAux))
                {
                    m_GDocument = new GDocument(false).Open(PathAux) as GDocument;

                    if (m_GDocument != null)
                    {
                        foreach (IGraphicObject io in m_GDocument.Items)
                        {
                            if (io.Name.Text == objectName)
                            {
                                // The dictionary is cached, so later calls skip loading the file
                                // while it stays non-null.
                                m_sScreenTagDic = m_GDocument.ScreenTags.Dic;
                                break;
                            }
                        }
                    }
                }
            }

            o = TagManager.GetRuntimeTagFromTagName(_dataSource);
            if (o == null)
            {
                sTag = _dataSource;
                // The screen tag enumerator gets a "#" prefix ("Level" becomes "#Level"), and
                // GetMember gets the name without it.
                if (!sTag.StartsWith("#"))
                    sTag = "#" + sTag;

                STE = new ScreenTagEnumerator(sTag);
                if (STE.MoveNext() && STE.Current.IsValid(ScreenTagDic))
                {
                    if (sTag.StartsWith("#"))
                        sTag = sTag.Substring(1);
                    o = ScreenTagEnumerator.GetMember(sTag, m_sScreenTagDic);
                }
            }

            // A tag counts as resolved only if it is an ITypeString whose AtomicName is not the
            // invalid-tag marker.
            if ((o is ITypeString) && ((ITypeString)o).AtomicName != StringTable.TagManager_InvalidTag)
            {
                m_bHasError = false;
            }
            else
            {
                sTmpTag = _dataSource;
                // The general enumerator gets an "@" prefix, and a leading "@#$" collapses to
                // "@#". For example, "#$X" becomes "@#$X" and then "@#X".
                if (!sTmpTag.StartsWith("@"))
                    sTmpTag = "@" + sTmpTag;
                if (sTmpTag.StartsWith("@#$"))
                    sTmpTag = sTmpTag.Replace("@#$", "@#");

                TE = new GeneralTagEnumerator(sTmpTag, this.m_sScreenTagDic);

                if (TE.MoveNext())
                {
                    // A second enumerator performs the lookup, so TE's current element is left
                    // untouched.
                    GeneralTagEnumerator finder = new GeneralTagEnumerator(sTmpTag, this.m_sScreenTagDic);
                    o = finder.FindTag(TE.Current);
                    finder.Dispose();

                    SCTE = new ScreenTagEnumerator(sTmpTag);
                    bEnumerated = SCTE.MoveNext();

                    // The screen tag check runs only when the graphics document was opened in this
                    // same call, because m_GDocument is local.
                    if (bEnumerated && m_GDocument != null && !SCTE.Current.IsValid(m_GDocument.ScreenTags.Dic))
                    {
                        errors.Add(new MessageData(sTmpTag + StringTable.tpErrorTagScrenTag, fileName));

                        error = SCTE.Current.ErrorCode;
                        if (error.Key != 0)
                        {
                            errors.Add(new MessageData(String.Format("{0} - {1}", error.Value, error.Key), fileName));
                        }
                    }
                }

                // When no screen tag was enumerated, including when TE.MoveNext fails, the error
                // codes of both enumerators are reported if they exist.
                if (!bEnumerated)
                {
                    if (TE.Current != null)
                    {
                        errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", TE.Current.ErrorCode.Key, TE.Current.ErrorCode.Value), objectName, propertyName), fileName));
                    }
                    if (STE != null && STE.Current != null)
                    {
                        errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", STE.Current.ErrorCode.Key, STE.Current.ErrorCode.Value), objectName, propertyName), fileName));
                    }
                }

                // An unresolved tag is flagged even when no message was added.
                m_bHasError = true;
            }

            if (STE != null)
                STE.Dispose();

            bIsValid = !m_bHasError;

            // Because &= is not short-circuiting, every column item is validated and reports its
            // errors, even after an earlier failure.
            foreach (MultiTagViewerItem item in _columnsFields)
            {
                bIsValid &= item.Validate("", ref errors, "DataSource", objectName, fileName);
            }

            return bIsValid;
        }

        public void UpdateTooltip()
        {
            this.SetChanged("TooltipName");
        }

        [OnSerializing]
        void Serializing(StreamingContext context)
        {
            // A flagged instance is revalidated so that m_bHasError is current when it is written,
            // and the collected messages are thrown away.
            if (m_bHasError)
            {
                List<MessageData> errors = new List<MessageData>();
                Validate(this._dataSource, ref errors);
                errors.Clear();
            }
        }

        [OnDeserialized]
        private void Deserialized(StreamingContext context)
        {
            // Deserialization can leave these fields null, and the tree view is only recreated
            // outside runtime.
            if (this._toLog == null)
                this._toLog = new List<object>();

            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (this.treeView1 == null)
                {
                    this.treeView1 = new TreeView();
                }
            }
        }
    }
}
