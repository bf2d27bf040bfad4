/*
 * Validates the viewer's data source and its columns, and keeps each object usable across
 * serialization. The data source is first looked up as a runtime tag, then as a screen tag, and
 * otherwise checked as a general tag, with messages added to the caller's list. The screen tag
 * dictionary comes from the owning graphics document on first need and is kept in m_sScreenTagDic
 * while it stays non-null. The result is stored in m_bHasError, which the serialization hook reads
 * to decide whether to validate again before writing. After deserialization, the design-time tree
 * view and the log list are recreated if they are missing.
 */
namespace Graphics.Objects.Properties
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Controls;
    using ConfigSuite.Internationalization;
    using ConfigSuite.RuntimeConfiguration;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Tag;

    /// <summary>
    /// Represents a multi-tag viewer property.
    /// </summary>
    public partial class GMultiTagViewer : ICommonProperty, IGraphicProperty, IDragDropProperty, ITooltip,
        INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable
    {
        /// <summary>
        /// Validates the multi-tag viewer property.
        /// </summary>
        /// <param name="text">The text to validate.</param>
        /// <param name="errors">A list to store any validation errors.</param>
        /// <param name="propertyName">The name of the property being validated.</param>
        /// <param name="objectName">The name of the object containing the property.</param>
        /// <param name="fileName">The name of the file containing the property (default: empty string).</param>
        /// <param name="filePath">The path to the directory containing the property's file (default: empty string).</param>
        /// <returns>True if the property is valid; otherwise, false.</returns>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "", string filePath = "")
        {
            // With an empty data source nothing is checked, and the result from the last stored
            // m_bHasError is returned.
            if (!string.IsNullOrEmpty(_dataSource))
            {
                GDocument gDocument = null;
                // The document is opened only when no dictionary is held yet and both the object
                // name and the file name are given.
                if (m_sScreenTagDic == null)
                {
                    if (!string.IsNullOrEmpty(objectName) && !string.IsNullOrEmpty(fileName))
                    {
                        // Forward slashes become backslashes under the project's Graphics folder,
                        // so fileName "Main/Top" gives ProjectPath + "Graphics\Main\Top.gra".
                        string gPath = Paths.ProjectPath + "Graphics\\" + fileName.Replace("/", "\\") + ".gra";
                        if (System.IO.File.Exists(gPath))
                        {
                            gDocument = new GDocument(false).Open(gPath) as GDocument;
                            if (gDocument != null)
                            {
                                // The dictionary is taken only if the document holds an object
                                // named objectName. gDocument stays set either way and is used
                                // again in the general tag check.
                                foreach (IGraphicObject graphicObject in gDocument.Items)
                                {
                                    if (graphicObject.Name.Text == objectName)
                                    {
                                        m_sScreenTagDic = gDocument.ScreenTags.Dic;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                ScreenTagEnumerator screenTagEnumerator = null;
                string tag;
                // A name that resolves as a runtime tag skips both the screen tag and the general
                // tag lookups.
                object obj = TagManager.GetRuntimeTagFromTagName(_dataSource);
                if (obj == null)
                {
                    tag = _dataSource;
                    // The "#" prefix is needed for the enumerator, then stripped again before
                    // GetMember looks up the member, so "Speed" is enumerated as "#Speed" and
                    // looked up as "Speed".
                    if (!tag.StartsWith("#"))
                    {
                        tag = "#" + tag;
                    }
                    screenTagEnumerator = new ScreenTagEnumerator(tag);
                    if (screenTagEnumerator.MoveNext() && screenTagEnumerator.Current.IsValid(ScreenTagDic))
                    {
                        if (tag.StartsWith("#"))
                        {
                            tag = tag.Substring(1);
                        }
                        obj = ScreenTagEnumerator.GetMember(tag, m_sScreenTagDic);
                    }
                }

                // The tag counts as valid only if it implements ITypeString and its AtomicName is
                // not the invalid-tag marker text.
                if (obj is ITypeString && ((ITypeString)obj).AtomicName != StringTable.TagManager_InvalidTag)
                {
                    m_bHasError = false;
                }
                else // is general tag
                {
                    tag = _dataSource;
                    // General tags take an "@" prefix, and "@#$" collapses to "@#", so "#$X"
                    // becomes "@#$X" and then "@#X".
                    if (!tag.StartsWith("@"))
                    {
                        tag = "@" + tag;
                    }
                    if (tag.StartsWith("@#$"))
                    {
                        tag = tag.Replace("@#$", "@#");
                    }

                    GeneralTagEnumerator generalTagEnumerator = new GeneralTagEnumerator(tag, m_sScreenTagDic);
                    bool hasScreenTag = false;
                    if (generalTagEnumerator.MoveNext())
                    {
                        // A second enumerator searches for the tag that the first one produced,
                        // and it is disposed straight after the search.
                        GeneralTagEnumerator tagFinder = new GeneralTagEnumerator(tag, m_sScreenTagDic);
                        obj = tagFinder.FindTag(((TagEnumerator)generalTagEnumerator).Current);
                        ((TagEnumerator)tagFinder).Dispose();

                        ScreenTagEnumerator stEnu = new ScreenTagEnumerator(tag);
                        hasScreenTag = stEnu.MoveNext();
                        // The screen tag part is checked against the document's own dictionary
                        // only when that document was opened during this call.
                        if (hasScreenTag && gDocument != null && !stEnu.Current.IsValid(gDocument.ScreenTags.Dic))
                        {
                            MessageData me = new MessageData(tag + StringTable.tpErrorTagScrenTag, fileName);
                            errors.Add(me);
                        }
                    }

                    // Without a screen tag, the error codes of both enumerators are reported as
                    // "key - value" within the general validation message.
                    if (!hasScreenTag)
                    {
                        KeyValuePair<EnumTagStringErrors, string> errorCode;
                        if (((TagEnumerator)generalTagEnumerator).Current != null)
                        {
                            errorCode = ((TagEnumerator)generalTagEnumerator).Current.ErrorCode;
                            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error,
                                string.Format("{0} - {1}", errorCode.Key, errorCode.Value), objectName, propertyName), fileName));
                        }
                        if (screenTagEnumerator != null && screenTagEnumerator.Current != null)
                        {
                            errorCode = screenTagEnumerator.Current.ErrorCode;
                            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error,
                                string.Format("{0} - {1}", errorCode.Key, errorCode.Value), objectName, propertyName), fileName));
                        }
                    }

                    // Reaching the general tag branch always marks the property as in error.
                    m_bHasError = true;
                }

                if (screenTagEnumerator != null)
                {
                    screenTagEnumerator.Dispose();
                }

                // Using &= makes every column validate and add its messages, even after an earlier
                // failure.
                bool isValid = !m_bHasError;
                foreach (MultiTagViewerItem column in _columnsFields)
                {
                    isValid &= column.Validate("", ref errors, "DataSource", objectName, fileName);
                }

                return isValid;
            }

            return !m_bHasError;
        }

        /// <summary>
        /// Updates the tooltip.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        [OnSerializing]
        private void Serializing(StreamingContext context)
        {
            // Only a property that last failed is validated again. The messages are thrown away,
            // so only m_bHasError is updated. No names are passed, so no document is opened.
            if (m_bHasError)
            {
                List<MessageData> errors = new List<MessageData>();
                Validate(_dataSource, ref errors);
                errors.Clear();
            }
        }

        [OnDeserialized]
        private void Deserialized(StreamingContext context)
        {
            // The tree view is created only outside runtime mode.
            if (!Program.IsRuntime)
            {
                if (treeView1 == null)
                {
                    treeView1 = new TreeView();
                }
            }

            // This keeps _toLog non-null after deserialization for code that adds to it.
            if (_toLog == null)
            {
                _toLog = new List<object>();
            }
        }    
    }
}
