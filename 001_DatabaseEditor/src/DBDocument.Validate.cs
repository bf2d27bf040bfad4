/*
 * Checks a database document for errors and builds its compiled logic. With detailed validation,
 * it runs the base checks and then parses the Enable, Status, StatusRead and StatusWrite tag
 * expressions with TagEnumerator, adding one message for each tag that reports a nonzero error
 * code. Without it, it puts the enable logic and each query's enable query into a fresh compiler
 * and compiles them without making a DLL, turning each compiler error into a message. BuildDll
 * compiles the same units into a compiler kept in a field and loads the result. UpdateStatusTag
 * passes status changes to the driver status object.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using ConfigSuite.Internationalization;
using System.IO;
using Kernel.Logic;

namespace DatabaseEditor
{
    public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        #region Methods

        #region Override Methods

        /// <summary>
        /// The two paths never mix: the detailed path returns early without compiling, and the
        /// compile path never calls base.Validate. Messages are appended to errors, so existing
        /// entries are kept.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool returnValue;

            returnValue = true;

            if (detailedValition)
            {
                // returnValue starts from the base result, and the checks below only ever set it
                // to false, so a base failure is never overturned.
                returnValue = base.Validate(ref errors, detailedValition);

                // The literals TRUE and FALSE, in any case such as "true" or "False", are
                // constants and are not parsed; any other nonempty value is read as a tag
                // expression.
                if (!string.IsNullOrEmpty(EnableValue) && !EnableValue.ToUpper().Equals("TRUE") && !EnableValue.ToUpper().Equals("FALSE"))
                {
                    TagEnumerator enumeratorEnable = new TagEnumerator(EnableValue, null);
                    while (enumeratorEnable.MoveNext()) if (enumeratorEnable.Current != null)
                    {
                        KeyValuePair<EnumTagStringErrors, string> error = enumeratorEnable.Current.ErrorCode;
                        // A zero error key means the tag parsed without error, so nothing is
                        // reported for it.
                        if (error.Key == 0)
                        {
                            continue;
                        }

                        // The message text is the error key and text joined as "key - value", plus
                        // the document name and field name; the editor reference points the user
                        // to the Enable field.
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", error.Key, error.Value), Name, "Enable"), FullNameDocument, GetEditorReference("Enable")));
                        returnValue = false;
                    }
                    enumeratorEnable.Dispose();
                    enumeratorEnable = null;
                }

                // Unlike Enable, the Status, StatusRead and StatusWrite values get no TRUE/FALSE
                // exemption, so any nonempty value is parsed.
                if (!string.IsNullOrEmpty(statusText))
                {
                    TagEnumerator enumeratorStatus = new TagEnumerator(statusText, null);
                    while (enumeratorStatus.MoveNext()) if (enumeratorStatus.Current != null)
                    {
                        var error = enumeratorStatus.Current.ErrorCode;
                        if (error.Key == 0)
                        {
                            continue;
                        }

                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", error.Key, error.Value), this.Name, "Status"), FullNameDocument, GetEditorReference("Status")));
                        returnValue = false;
                    }
                    enumeratorStatus.Dispose();
                    enumeratorStatus = null;
                }

                if (!string.IsNullOrEmpty(statusRead))
                {
                    TagEnumerator enumeratorStatusRead = new TagEnumerator(statusRead, null);
                    while (enumeratorStatusRead.MoveNext()) if (enumeratorStatusRead.Current != null)
                    {
                        var error = enumeratorStatusRead.Current.ErrorCode;
                        if (error.Key == 0)
                        {
                            continue;
                        }

                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", error.Key, error.Value), this.Name, "StatusRead"), FullNameDocument, GetEditorReference("StatusRead")));
                        returnValue = false;
                    }
                    enumeratorStatusRead.Dispose();
                    enumeratorStatusRead = null;
                }

                if (!string.IsNullOrEmpty(statusWriteValue))
                {
                    TagEnumerator enumeratorStatusWrite = new TagEnumerator(statusWriteValue, null);
                    while (enumeratorStatusWrite.MoveNext()) if (enumeratorStatusWrite.Current != null)
                    {
                        var error = enumeratorStatusWrite.Current.ErrorCode;
                        if (error.Key == 0)
                        {
                            continue;
                        }

                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", error.Key, error.Value), this.Name, "StatusWrite"), FullNameDocument, GetEditorReference("StatusWrite")));
                        returnValue = false;
                    }
                    enumeratorStatusWrite.Dispose();
                    enumeratorStatusWrite = null;
                }

                return returnValue;
            }

            // GenerateDll is false, so this compile only checks the logic for errors and writes no
            // library.
            ILogicalCompiler comp = new LogicalFactory().CreateCompiler(true);
            comp.GenerateDll = false;
            // enableLogic is refreshed before it is added, so the compiler gets its current value.
            RefreshEnableLogic();

            comp.Units.Add(enableLogic);

            foreach (DBQuery query in queries.Values)
            {
                // false is always passed here, while BuildDll passes its isRuntime flag through.
                comp.Units.Add(query.CompileEnableQuery(false));
            }

            comp.Name = this.Name;
            comp.Path = this.Folder;

            if (!comp.Compile(true))
            {
                using (var enumeratorErr = comp.Errors.GetEnumerator()) while (enumeratorErr.MoveNext())
                {
                    var error = enumeratorErr.Current;
                    // For compiler errors the reference is the error's line number, not an editor
                    // field reference.
                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, error.Error, this.Name, "Compiler"), FullNameDocument, error.Line.ToString()));
                }
                returnValue = false;
            }

            // This compiler is local and is cleared and disposed here, unlike the one BuildDll
            // keeps in logicalCompiler.
            comp.Clear();
            comp.Dispose();
            comp = null;

            return returnValue;
        }

        public override bool BuildDll(bool isRuntime = false)
        {
            // Each call replaces the stored compiler with a new one that does make a DLL.
            logicalCompiler = logicalFactory.CreateCompiler(true);
            logicalCompiler.GenerateDll = true;
            RefreshEnableLogic();

            logicalCompiler.Units.Add(enableLogic);

            foreach (DBQuery query in queries.Values)
            {
                logicalCompiler.Units.Add(query.CompileEnableQuery(isRuntime));
            }

            logicalCompiler.Name = this.Name;
            logicalCompiler.Path = this.Folder;

            // In runtime mode the compile is skipped if the library is already in Folder; for Name
            // "Plant" that file is "SmartView.CustomLogic.Plant.dll". Outside runtime it always
            // compiles. The Compile result is ignored, and the Load result is returned.
            if (!isRuntime || !File.Exists(System.IO.Path.Combine(Folder, "SmartView.CustomLogic." + Name) + ".dll"))
            {
                logicalCompiler.Compile(false);
            }

            return logicalCompiler.Load();
        }

        public void UpdateStatusTag(int newStatus, int type)
        {
            // InitStatus runs first so driverStatus can be set; if it is still null, the status
            // update is dropped without any message.
            InitStatus();

            if (this.driverStatus != null)
            {
                driverStatus.UpdateStatusTag(newStatus, type, this);
            }
        }
        #endregion
        #endregion
    }
}
