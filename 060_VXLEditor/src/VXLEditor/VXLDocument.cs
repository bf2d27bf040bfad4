/*
 * Holds one communication document's settings: a server address, a port and an Enable expression,
 * with change notifications raised through the base document. The Enable text is mirrored into a
 * logical expression from a shared LogicalFactory. BuildDll compiles or loads that expression, and
 * Save runs BuildDll before the base save. Tag lookup goes two ways: getLogicalObjects collects
 * live tags bound to this server and group, and GetTagReferences searches the Enable text through
 * SearchTags and can rewrite matches in place. Dispose releases the expression and the compiler
 * once.
 */
namespace VXLEditor
{
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using Editors;
    using Kernel.Logic;
    using Kernel.Messages;
    using Kernel.Tag;
    using OPCBrowser;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms.Integration;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Kernel.Helpers;
    using System.Windows.Threading;
    using WPFHelpers;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Only the DataMember fields are serialized, so Foreground, the compiler and the disposed flag
    /// are never persisted. KnownType lets the serializer restore the concrete expression behind
    /// the ILogicalExpr field.
    /// </summary>
    [DataContract(Name = "VXLDocument", Namespace = "VXLEditor")]
    [KnownType(typeof(LogicalExpr))]
    public class VXLDocument : AbstractDocument, IReferencedObject
    {
        #region Variables

        // Original model
        [DataMember(Name = "ServerIP")]
        private string m_ServerIP;

        /// <summary>
        /// A ushort limits the port to 0 through 65535.
        /// </summary>
        [DataMember(Name = "ServerPort")]
        private ushort m_ServerPort;

        [DataMember(Name = "Enable")]
        private string m_Enable;

        /// <summary>
        /// Serialized alongside Enable and kept in step with it by updateEnableLogicExpression.
        /// </summary>
        [DataMember(Name = "EnableLogic")]
        private ILogicalExpr m_EnableLogic;

        /// <summary>
        /// Display colour only; it is not a DataMember, so it is not saved with the document.
        /// </summary>
        private Brush m_Foreground;

        /// <summary>
        /// Static, so every document creates its expressions and compilers from the same factory.
        /// </summary>
        private static LogicalFactory m_Factory = new LogicalFactory();
        /// <summary>
        /// Replaced by a fresh compiler on every BuildDll call and released in
        /// DisposeManagedResources.
        /// </summary>
        private ILogicalCompiler m_Compiler;
        /// <summary>
        /// Set at the end of Dispose so that a second Dispose call returns at once.
        /// </summary>
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Enable starts as the literal TRUE, which Validate accepts without tag parsing and
        /// updateEnableLogicExpression turns into "true".
        /// </summary>
        public VXLDocument()
            : base()
        {
            m_ServerPort = 1; // default port
            m_Enable = "TRUE";
            m_Foreground = Brushes.Black;
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, plus the base HasFile flag.
        /// </summary>
        public VXLDocument(bool hasFile)
            : base()
        {
            m_ServerPort = 1;  // default port
            m_Enable = "TRUE";
            m_Foreground = Brushes.Black;
            HasFile = hasFile;
        }

        #endregion

        #region Properties

        public string ServerIP
        {
            get
            {
                // A null or empty address reads as localhost, so ServerFullAddress and BrowseItem
                // always get a host name.
                return !string.IsNullOrEmpty(m_ServerIP) ? m_ServerIP : "localhost";
            }

            set
            {
                // Notifications fire only on a real change, with SetChanging before the store and
                // SetChanged after it.
                if (m_ServerIP != value)
                {
                    SetChanging("ServerIP");
                    m_ServerIP = value;
                    SetChanged("ServerIP");
                }
            }
        }

        public ushort ServerPort
        {
            get
            {
                return m_ServerPort;
            }

            set
            {
                // Same compare, then SetChanging, store and SetChanged pattern as ServerIP.
                if (m_ServerPort != value)
                {
                    SetChanging("ServerPort");
                    m_ServerPort = value;
                    SetChanged("ServerPort");
                }
            }
        }

        public Brush Foreground
        {
            get
            {
                return m_Foreground;
            }

            set
            {
                if (m_Foreground != value)
                {
                    // The dirty flag is saved and restored, so a colour change still notifies
                    // listeners but never marks the document as modified.
                    bool dirty = IsDirty;
                    m_Foreground = value;
                    SetChanged("Foreground");
                    IsDirty = dirty;
                }
            }
        }

        public string ServerFullAddress
        {
            get
            {
                // Example: an empty ServerIP with port 1 gives "localhost:1".
                return ServerIP + ":" + m_ServerPort.ToString();
            }
        }

        public string Enable
        {
            get
            {
                // A null field reads as empty, so callers such as GetTagReferences and Validate
                // can call Contains or ToUpper without a null check.
                return m_Enable ?? string.Empty;
            }

            set
            {
                if (m_Enable != value)
                {
                    SetChanging("Enable");
                    m_Enable = value;
                    // The expression is refreshed before SetChanged, so listeners reacting to the
                    // change already see the new source code.
                    updateEnableLogicExpression();
                    SetChanged("Enable");
                }
            }
        }

        private void updateEnableLogicExpression()
        {
            // The expression is created lazily on first use and named after the compiled group
            // name of FullName plus "_Enable".
            if (m_EnableLogic == null)
            {
                m_EnableLogic = m_Factory.CreateExpr(Paths.ReturnCompiledGroupName(FullName, Editor.DocDirectory) + "_Enable", false);
            }

            // bool.TryParse accepts the words true and false in any letter case. Such values are
            // stored lowercased, so "TRUE" becomes "true", and any other text is copied as is.
            if (bool.TryParse(Enable, out var res))
            {
                m_EnableLogic.SourceCode = Enable.ToLower();
                return;
            }

            m_EnableLogic.SourceCode = Enable;
        }

        public ILogicalExpr EnableLogic
        {
            get
            {
                return m_EnableLogic;
            }
        }
        #endregion

        #region Methods (Public)

        public override void Save()
        {
            // BuildDll's result is not checked, so the base save runs whether or not compilation
            // succeeds.
            BuildDll();
            base.Save();
        }

        public override IList<object> getLogicalObjects()
        {
            List<object> tempList = new List<object>();

            // Walks every tag manager's tag list and keeps each ITag whose CommUri server equals
            // the editor's server and whose group equals this document's full name.
            var listtag = TagManager.Managers.Values;
            // Any exception, such as an element that is not an ITag and so casts to null, ends the
            // scan and returns the tags gathered so far.
            try
            {
                foreach (var item in listtag)
                {
                    var temp = item.Tags;
                    for (int i = 0; i < temp.Count; i++)
                    {
                        var temptag = (temp[i] as ITag);
                        if (temptag.CommUri.Server == Editor.Server && temptag.CommUri.Group == FullNameDocument)
                        {
                            tempList.Add(temptag);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return tempList;
        }

        public override string getLogicalObjectDescription(object logicalObject)
        {
            // Tags are described by their name's string value; any other object by its ToString.
            if (logicalObject is ITag)
            {
                return (logicalObject as ITag).Name.ValueString;
            }
            else
            {
                return logicalObject.ToString();
            }
        }

        public override BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            // Every logical object gets the same packed icon, whatever the object.
            return Res.LoadBmpPackedImage("/Icons/Comm.ico", "VXLEditor");
        }

        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            return Res.GetBmpPackedImageUri("/Icons/Comm.ico", "VXLEditor");
        }

        public override string BrowseItem(Window parent, string item)
        {
            // Hosts a WinForms BrowserControl in a hidden WindowsFormsHost inside the parent's
            // Panel content, runs a TCP browse against ServerIP and ServerPort, then removes and
            // disposes the host.
            string selectedItem;
            try
            {
                WindowsFormsHost host;

                BrowserControl cp;
                cp = new BrowserControl();
                host = new WindowsFormsHost();
                host.Child = cp;
                ((Panel)parent.Content).Children.Add(host);
                // Hidden keeps the host in the window's element tree without showing it.
                host.Visibility = Visibility.Hidden;
                BrowseData ret = cp.BrowseTCP(ServerIP, ServerPort.ToString(), item, 0, 0, 0);
                ((Panel)parent.Content).Children.Remove(host);
                host.Dispose();
                // An empty selection keeps the caller's item unchanged.
                if (ret.SelectedItem.Length > 0)
                    selectedItem = ret.SelectedItem;
                else
                    selectedItem = item;

            }
            catch (Exception)
            {
                // Any failure, such as window content that is not a Panel or a null browse result,
                // also returns the original item.
                selectedItem = item;
            }
            return selectedItem;
        }

        /// <summary>
        /// Find all tags that match the search entry in this group.
        /// </summary>
        /// <param name="searchEntry">Tag to search.</param>
        /// <param name="isCaseSensitive">Determines whether letter cases matter when tags are compared.</param>
        /// <param name="isMatchWholeWord">Determines whether searchs for part of a tag.</param>
        /// <param name="replace">Search and replace flag.</param>
        /// <param name="newName">If is a search and replace operation, contains the new tag.</param>
        /// <returns>The list with tags found.</returns>
        public override List<MessageData> GetTagReferences(String searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, String newName)
        {
            List<MessageData> list = new List<MessageData>();
            bool needsRewrite = false;
            int count = 0;

            // Only the Enable text is searched, and only when it contains at least one '@'. Count
            // marks where Enable's matches begin in the list.
            if (Enable.Contains('@'))
            {
                count = list.Count;
                SearchTags(searchEntry, Enable, list, GetEditorReference("Enabled"), isCaseSensitive, isMatchWholeWord);
                if (replace && list.Count > count)
                {
                    needsRewrite = true;
                    // Every match found in Enable is rewritten, last first, so the columns of the
                    // earlier ones stay valid. Column + 1 skips the leading '@'. Length
                    // - 1 is the tag length without the '@', so the '@' stays and newName follows
                    // it. Column counts within its line, so the start of that line is added.
                    List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Enable, "Enabled", isCaseSensitive, isMatchWholeWord);
                    // Worked example, following the comment above: if a match on a line starting
                    // at offset 10 has column 4 and length 3, the two characters at 15 and 16 are
                    // removed and newName is inserted at 15. Each assignment goes through the
                    // Enable setter, so every step raises change notifications and refreshes the
                    // expression.
                    for (int i = list.Count - 1; i >= count; i--)
                    {
                        VXLEditorReference vr = (VXLEditorReference)list[i].m_Reference;
                        // GetMatchLineOffsets reruns SearchTags line by line in the same order, so
                        // entry i - count lines up with list entry i.
                        int lineOffset = lineOffsets[i - count];
                        Enable = Enable.Remove(lineOffset + vr.Column + 1, vr.Length - 1);
                        Enable = Enable.Insert(lineOffset + vr.Column + 1, newName);
                    }
                }
            }

            CheckOtherPropertiesForTags(list, searchEntry, isCaseSensitive, isMatchWholeWord);

            // A save is triggered only when a replace actually changed Enable.
            if (needsRewrite)
            {
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so Save, which
                // rebuilds the dll and persists the document, runs synchronously before the list
                // is returned.
                Dispatcher.CurrentDispatcher.Invoke(() => { Save(); });
            }

            return list;
        }

        /// <summary>
        /// Get all tags that match search entry, that belongs to this property.
        /// Aux method for getTagReferences.
        /// </summary>
        /// <param name="searchEntry">The tag to search.</param>
        /// <param name="property">The property to search.</param>
        /// <param name="list">References list.</param>
        /// <param name="ed">EditorReference with info abaout the document.</param>
        /// <param name="isCaseSensitive">Determines whether letter cases matter when tags are compared.</param>
        /// <param name="isMatchWholeWord">Determines whether searchs for part of a tag.</param>
        /// <param name="line">The row where the tag is located.</param>
        /// <param name="column">The column where the tag is located.</param>
        /// <param name="rowGroup">The group where the tag is located.</param>
        public override void SearchTags(String searchEntry, String property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            if (String.IsNullOrEmpty(property) || !property.Contains('@'))
            {
                return;
            }

            // Each line is enumerated on its own, so reported positions count from the start of
            // their line and not from the whole text.
            var properties = property.Split('\n').ToList();
            foreach (var p in properties)
            {

                TagEnumerator tagEnumerator = new TagEnumerator(p, null);
                while (tagEnumerator.MoveNext())
                {
                    String temp = "";
                    String searchString = "";
                    // Case-insensitive mode compares uppercased copies. The name stored in each
                    // reference is then the uppercased form without its '@'.
                    if (isCaseSensitive)
                    {
                        temp = tagEnumerator.Current.TagFull;
                        searchString = searchEntry;
                    }
                    else
                    {
                        temp = tagEnumerator.Current.TagFull.ToUpper();
                        searchString = searchEntry.ToUpper();
                    }

                    // One leading '@' is stripped from both sides, so "@Pump" and "Pump" search
                    // alike.
                    if (temp.StartsWith('@'.ToString()))
                    {
                        temp = temp.Substring(1);
                    }

                    if (searchString.StartsWith('@'.ToString()))
                    {
                        searchString = searchString.Substring(1);
                    }

                    if (isMatchWholeWord)
                    {
                        // Whole-word mode needs exact equality, except that an entry of exactly
                        // "*" matches every tag.
                        if (temp.Equals(searchString) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new VXLEditorReference(((VXLEditorReference)ed).GetReferenceInfo(),
                                tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, temp)));
                        }
                    }
                    else
                    {
                        // Reached only when the entry still begins with '@' after one was removed,
                        // for example "@@AB". It then matches tags that start with AB.
                        if (searchString.StartsWith('@'.ToString()))
                        {
                            searchString = searchString.Substring(1);
                            if (temp.StartsWith(searchString) || searchEntry == "@*")
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new VXLEditorReference(((VXLEditorReference)ed).GetReferenceInfo(),
                                    tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, temp)));
                            }
                        }
                        else if (searchString.StartsWith("*") && searchString.EndsWith("*"))
                        {
                            // "*MOT*" loses all asterisks and matches any tag containing MOT, such
                            // as PUMP_MOTOR. A lone "*" becomes empty, and since every string
                            // contains the empty string, every tag matches.
                            searchString = searchString.Replace("*", "");
                            if (temp.Contains(searchString))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new VXLEditorReference(((VXLEditorReference)ed).GetReferenceInfo(),
                                    tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, temp)));
                            }
                        }
                        else if (searchString.StartsWith("*"))
                        {
                            // "*AB" matches tags ending in AB.
                            searchString = searchString.Substring(1);
                            if (temp.EndsWith(searchString))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new VXLEditorReference(((VXLEditorReference)ed).GetReferenceInfo(),
                                    tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, temp)));
                            }
                        }
                        else if (searchString.EndsWith("*"))
                        {
                            // "AB*" drops every asterisk, including any in the middle, and matches
                            // tags starting with the rest.
                            searchString = searchString.Replace("*", "");
                            if (temp.StartsWith(searchString))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new VXLEditorReference(((VXLEditorReference)ed).GetReferenceInfo(),
                                    tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, temp)));
                            }
                        }
                        else
                        {
                            // Without wildcards, partial mode matches any tag that contains the
                            // entry.
                            if (temp.Contains(searchString))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new VXLEditorReference(((VXLEditorReference)ed).GetReferenceInfo(),
                                    tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, temp)));
                            }
                        }
                    }
                }

                // The enumerator is disposed after each line, since a new one is made per line.
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }
        }

        /// <summary>
        /// Check all properties that can contains tags.
        /// Aux method for getTagReferences.
        /// </summary>
        /// <param name="list">References list.</param>
        /// <param name="searchEntry">Tag to search.</param>
        /// <param name="isCaseSensitive">Determines whether letter cases matter when tags are compared.</param>
        /// <param name="isMatchWholeWord">Determines whether searchs for part of a tag.</param>
        private void CheckOtherPropertiesForTags(List<MessageData> list, string searchEntry, bool isCaseSensitive, bool isMatchWholeWord)
        {
        }

        public override EditorReference GetEditorReference()
        {
            // A reference without info; the overload below records which property the match came
            // from.
            return new VXLEditorReference();
        }

        public EditorReference GetEditorReference(string info)
        {
            return new VXLEditorReference(info);
        }

        /// <summary>
        /// The start of the line of each match, in the order SearchTags reports the matches.
        /// </summary>
        private List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive, bool isMatchWholeWord)
        {
            // Offset advances by the line length plus one for the '\n' that Split removed. For
            // "@A\n@B" the lines start at 0 and 3.
            int offset = 0;
            List<int> offsets = new List<int>();
            foreach (string line in property.Split('\n'))
            {
                List<MessageData> found = new List<MessageData>();
                SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord);
                // One offset is added per match found on the line, so the list has one entry for
                // each match SearchTags reports.
                foreach (MessageData match in found)
                    offsets.Add(offset);
                offset += line.Length + 1;
            }

            return offsets;
        }

        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            // Starts from the base validation result and only ever lowers it to false.
            bool ret = base.Validate(ref errors, detailedValition);

            #region Enable

            if (!string.IsNullOrEmpty(Enable))
            {
                // TRUE and FALSE, in any letter case, are constants and are not parsed for tags.
                if (!Enable.ToUpper().Equals("TRUE") && !Enable.ToUpper().Equals("FALSE"))
                {
                    TagEnumerator tagEnumerator = new TagEnumerator(Enable, null);
                    while (tagEnumerator.MoveNext())
                    {
                        // Null entries from the enumerator are skipped, not reported.
                        if (tagEnumerator.Current == null)
                        {
                            continue;
                        }

                        var temp = tagEnumerator.Current.ErrorCode;
                        // Each tag whose parse error is not NoError adds a message showing the
                        // error key and text, the document name and the Enable property, and fails
                        // validation.
                        if (temp.Key != EnumTagStringErrors.NoError)
                        {
                            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", temp.Key, temp.Value), Name, "Enable"),
                                                         FullNameDocument, GetEditorReference("Enable")));

                            ret = false;
                        }
                    }

                    if (tagEnumerator != null)
                    {
                        tagEnumerator.Dispose();
                        tagEnumerator = null;
                    }
                }
            }

            #endregion

            return ret;
        }

        public override bool BuildDll(bool isRuntime = false)
        {
            // Create an expression compiler.
            m_Compiler = m_Factory.CreateCompiler(true);

            // Generate unique ID name to dll
            String uniqueId = Paths.ReturnCompiledGroupName(Name, Editor.DocDirectory);

            // Name that will be used to generate the expression class.
            m_Compiler.Name = uniqueId;

            // Output goes to the document's Folder under the compiled group name of Name, while
            // the expression itself is named from FullName.
            m_Compiler.Path = Folder;
            // We also want to generate a dll.
            m_Compiler.GenerateDll = true;

            // Refreshes the expression from the current Enable text, creating it if needed, so a
            // deserialized document compiles its stored Enable.
            updateEnableLogicExpression();

            m_Compiler.Units.Add(m_EnableLogic);

            // Outside runtime the expression is always recompiled; at runtime an existing dll is
            // loaded instead.
            if (!isRuntime)
            {
                return m_Compiler.Compile(true);
            }

            // The expected dll is looked up in Folder by a fixed prefix plus Name.
            if (!System.IO.File.Exists(System.IO.Path.Combine(Folder, "SmartView.CustomLogic." + Name) + ".dll"))
            {
                // if dll file doesn't exist, we generate a new one, in order to bypass the bug
                return m_Compiler.Compile(true);
            }

            // Execute compilation operations using our previously setup state.
            return m_Compiler.Load();
        }

        #endregion

        #region Methods (Protected)

        /// <summary>
        /// disposes the document
        /// </summary>
        /// <param name="disposing">if true, manage will be free</param>
        protected override void Dispose(bool disposing)
        {
            // Makes Dispose idempotent: later calls return before touching anything.
            if (disposed)
            {
                return;
            }

            // Managed objects are released only on an explicit Dispose, while the base dispose
            // runs in either case.
            if (disposing)
            {
                DisposeManagedResources();
            }

            base.Dispose(disposing);

            disposed = true;
        }

        // Managed resources are released here.
        private void DisposeManagedResources()
        {
            // With the fields cleared, the getters fall back to "localhost" and an empty Enable.
            m_ServerIP = null;
            m_Foreground = null;
            m_Enable = null;

            if (m_EnableLogic != null)
            {
                // The expression and the compiler are disposed only if they were ever created,
                // then dropped.
                m_EnableLogic.Dispose();
            }

            m_EnableLogic = null;


            if (m_Compiler != null)
            {
                m_Compiler.Dispose();
            }

            m_Compiler = null;
        }

        #endregion
    }
}
