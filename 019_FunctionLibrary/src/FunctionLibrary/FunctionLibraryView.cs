/*
 * Part of a grid-based view that hosts a text editor for a function library. Refresh and reset
 * re-run UpdateData and then clear the editor's undo history when the compiled unit for this view
 * is valid. Saving, import and export hand off to the document or to other members, and a nested
 * comparer orders signature strings.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Windows;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.CodeCompletion;
using System.Collections;
using System.Runtime.Loader;
using System.Security;
using Editors;
using Kernel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Win32;
using ConfigSuite.Internationalization;
using Editors.Controls.Validation;
using WPFHelpers.Utils;
using Editors.Controls;
using ICSharpCode.AvalonEdit.Editing;
using System.ComponentModel.Design;

namespace FunctionLibrary
{
    public partial class FunctionLibraryView : Grid, IView
    {


        void RefreshEditor()
        {
            UpdateData();
            // The compiled unit is looked up by this view's GetHashCode. Undo history is cleared
            // only when that unit exists and its document is valid, so edits that leave the
            // document invalid can still be undone.
            if (FunctionLibraryManager.CompiledUnits.ContainsKey(GetHashCode()) && FunctionLibraryManager.CompiledUnits[GetHashCode()].DocumentValid)
            {
                textEditor.Document.UndoStack.ClearAll();
            }
        }

        void SaveDocument()
        {
            Document.Save();
        }



        void SaveDocumentAs()
        {
            Document.SaveAs();
        }
        void ResetEditor()
        {
            UpdateData();
            if (FunctionLibraryManager.CompiledUnits.ContainsKey(GetHashCode()) && FunctionLibraryManager.CompiledUnits[GetHashCode()].DocumentValid)
            {
                textEditor.Document.UndoStack.ClearAll();
            }

        }
        /// <summary>
        /// Documents match by Name with Equals, which throws if b or its Name is null.
        /// </summary>
        bool IsSameDocument(IDocument b) { return b.Name.Equals(Document.Name); }
        bool HasSameName(IDocument b) { return b.Name.Equals(Document.Name); }
        #region I/O






        void ExportFunctions() => Export();
        void ImportFunctions() => Import();


        /// <summary>
        /// Sorts the functions
        /// </summary>
        public class SignatureComparer : IComparer<string>
        {
            /// <summary>
            /// Both strings go through prepareSignature with the same flag, and only those results
            /// are compared.
            /// </summary>
            public int Compare(string x, string y)
            {
                var xPrep = prepareSignature(x, true);
                var yPrep = prepareSignature(y, true);

                return xPrep.CompareTo(yPrep);
            }
        }

        #endregion
    }
}
