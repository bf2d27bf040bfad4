/*
 * Compiles the user function library documents and rewrites calls to user functions in
 * expressions. CheckAndCompile decides whether a compile is needed by comparing document names
 * with the type names in a cached library file. It then calls CompileAll, which passes each group
 * of same-named documents to Compile. Compile builds and compiles each function on its own, and
 * Validate compiles the resulting unit with the remaining groups before a final compile produces
 * the library. Compile and Validate share state: messages are gathered in the static
 * messageLogStack, deduplicated through IsContains, logged and cleared by CompileAll, and each
 * Roslyn emit runs under a lock on locker. ParseUserFunctionCall loads every document as a unit
 * while holding a named system mutex, checks each "Unit.Method(...)" call against the declared
 * parameter counts, and replaces it with a LogicalHelper.ProcessUserMethod call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System.Text.RegularExpressions;
using System.Windows;
using Editors.Controls.Validation;
using System.Threading;
using Microsoft.CodeAnalysis.Emit;
using System.Windows.Forms;
using System.CodeDom.Compiler;

namespace FunctionLibrary
{
  public partial class FunctionLibraryManager
  {
    #region Event

    /// <summary>
    /// Validate raises this once per element of the current document, with the document name, the
    /// element count and false. InvokeValidatingProgress raises it with an empty name, zero and
    /// true.
    /// </summary>
    public static event UpdateValidatingProgressBarHandler UpdateValidatingProgressBarEvent;

    #endregion Event

    /// <summary>
    /// Compile and Validate lock this object around every GenerateCode/Emit call, so only one emit
    /// made by this class runs at a time.
    /// </summary>
    protected static string locker = "";

    /// <summary>
    /// Shared message list filled by Compile and Validate. CompileAll logs it and clears it, so it
    /// only holds messages from the run in progress.
    /// </summary>
    private static List<MessageData> messageLogStack = new List<MessageData>();
    /// <summary>
    /// Gets or sets the messages logs
    /// </summary>
    /// <value>The log messages.</value>
    public static List<MessageData> LogMessages
    {
      get
      {
        // Recreates the list if it has been set to null, so callers always get a list.
        if (messageLogStack == null)
        {
          messageLogStack = new List<MessageData>();
        }
        return messageLogStack;
      }
    }

    /// <summary>
    /// Scans the list linearly with MessageData.CompareTo. Any exception, including a failed cast
    /// of the argument, makes the method report false, and the caller then adds the message.
    /// </summary>
    private static bool IsContains(object message)
    {
      try
      {
        foreach (var m in messageLogStack)
        {
          if (m.CompareTo((MessageData)message) == 0)
          {
            return true;
          }
        }
      }
      catch (System.Exception)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Triggers at most one CompileAll call, which compiles every group anyway. When a cached
    /// library exists, a group counts as compiled if its name is among the cache's type names. The
    /// first group missing from the cache starts the compile. The loop stops at that group even
    /// when its first document has errors, and in that case nothing is compiled.
    /// </summary>
    public static void CheckAndCompile()
    {
      var editor = new FunctionLibraryEditor();
      IList<IGrouping<string, IDocument>> allDocs = null;
      List<string> allHashCodes = null;

      // Documents are grouped by Name, so the group key is the shared document name.
      allDocs = editor.LoadAllDocuments().GroupBy(oItem => oItem.Name, oItem => oItem).ToList();
      var locationCompiledCache = System.IO.Path.Combine(Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll");
      if (File.Exists(locationCompiledCache))
      {
        // These names are compared against the group keys. If every key is present, nothing is
        // compiled.
        allHashCodes = Kernel.Helpers.AssemblyHelper.GetAssemblyTypesName(locationCompiledCache);
        for (int i = 0; i < allDocs.Count; i++)
        {
          var oGroupDocument = allDocs[i];
          if (!allHashCodes.Contains(oGroupDocument.Key))
          {
            var currentDocument = (FunctionLibraryDocument)oGroupDocument.First();
            if (currentDocument != null && !currentDocument.HasError)
            {
              // The document's hash is stored so CompileAll can recognise a run started here and
              // log its start message. It is reset to 0 once the call returns.
              docHashCode = currentDocument.GetHashCode();
              CompileAll(ref currentDocument, editor);
              docHashCode = 0;
            }
            break;
          }
        }
        allHashCodes.Clear();
        allHashCodes = null;
      }
      else if (allDocs.Count > 0)
      {
        var firstGroup = allDocs.First();
        if (firstGroup != null)
        {
          var doc = (FunctionLibraryDocument)firstGroup.First();
          if (doc != null)
          {
            docHashCode = doc.GetHashCode();
            CompileAll(ref doc, editor);
            docHashCode = 0;
          }
        }
      }

      if (allDocs != null)
      {
        allDocs.Clear();
        allDocs = null;
      }
    }

    /// <summary>
    /// Hash of the document that CheckAndCompile passed to CompileAll, or 0 outside such a call.
    /// CompileAll logs the start message only when the current document's hash matches it.
    /// </summary>
    public static int docHashCode = 0;
    /// <summary>
    /// Compile all documents
    /// </summary>
    /// <param name="currentDocument">The current document.</param>
    /// <param name="editor">The editor that loads the documents.</param>
    /// <returns>True compilation is successed</returns>
    public static bool CompileAll(ref FunctionLibraryDocument currentDocument, FunctionLibraryEditor editor)
    {
      // Returns false when either argument is null, without touching the message list.
      if (editor == null || currentDocument == null)
        return false;

      // The start message is logged only for calls made through CheckAndCompile, and never while
      // the whole application is being validated.
      if (currentDocument.GetHashCode() == docHashCode && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Log, new MessageData(StringTable.ValidatingProgressBar_Start, "User Functions", currentDocument.GetEditorReference()));

      // One compiler instance serves every Compile and Validate call in this run. Units that
      // Validate adds to llc.Units are compiled together by the final llc.Compile.
      LogicalLibraryFactory factory = new LogicalLibraryFactory();
      LogicalLibraryCompiler llc = (LogicalLibraryCompiler)factory.CreateLogicalLibraryCompiler();
      IList<IGrouping<string, IDocument>> oDocumentList = null;
      // The documents are loaded once and grouped twice into two separate lists, so removing items
      // from oDocumentList does not disturb the enumeration of docs.
      IList<IDocument> editorLoadAllDocuments = editor.LoadAllDocuments();

      IList<IGrouping<string, IDocument>> docs = (from oItem in editorLoadAllDocuments
                                                  group oItem by oItem.Name into g
                                                  select g).ToList();
      oDocumentList = (from oItem in editorLoadAllDocuments
                       group oItem by oItem.Name into g
                       select g).ToList();

      if (messageLogStack == null)
        messageLogStack = new List<MessageData>();

      // Each pass removes the head of oDocumentList, which has the same order as docs, after
      // validating. Validate therefore receives the group being validated and the groups after it.
      foreach (IGrouping<string, IDocument> oGroupDocument in docs)
      {
        // GenerateDll stays false for the whole validation loop and is set to true only just
        // before the final compile.
        llc.GenerateDll = false;
        // Compile runs first because it is an argument. If it returns null, Validate records an
        // error for the current document.
        Validate(ref currentDocument, oGroupDocument.Key, llc, Compile(ref currentDocument, oGroupDocument, true, llc), true, oGroupDocument.ElementAt(0).Name, oDocumentList);
        if (oDocumentList.Count > 0)
          oDocumentList.RemoveAt(0);
      }

      // Every gathered message, including the "function added" notices, is logged with Error
      // severity. While the application is being validated they are not logged, but they are still
      // cleared below.
      if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
      {
        foreach (var message in messageLogStack)
        {
          Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, message);
        }
      }

      messageLogStack.Clear();
      docs.Clear();
      docs = null;
      oDocumentList.Clear();
      oDocumentList = null;
      // The final compile targets the same folder in which CheckAndCompile looks for the cached
      // library. Its result is the return value.
      llc.Path = Paths.FunctionLibraryPath;
      llc.GenerateDll = true;

      return llc.Compile(false);
    }

    /// <summary>
    /// Raises the progress event with an empty name, a zero count and true, and does nothing when
    /// no handler is attached.
    /// </summary>
    internal static void InvokeValidatingProgress()
    {
      if (UpdateValidatingProgressBarEvent != null)
        UpdateValidatingProgressBarEvent.Invoke("", 0, true);
    }

    #region Compile
    /// <summary>
    /// Compiles the specified current document.
    /// </summary>
    /// <param name="currentDocument">The current document.</param>
    /// <param name="oGroupDocument">The documents sharing the same name.</param>
    /// <param name="isSaving">if set to <c>true</c> [is saving].</param>
    /// <param name="llc">The compiler to use, created when null.</param>
    /// <returns>LogicalLibraryUnit.</returns>
    public static ILogicalUnit Compile(ref FunctionLibraryDocument currentDocument, IGrouping<string, IDocument> oGroupDocument, bool isSaving, LogicalLibraryCompiler llc)
    {
      // A null current document gives a null unit, which Validate then reports as an error. When
      // no compiler is passed in, a new one is created and used only within this call.
      if (currentDocument == null)
        return null;
      LogicalLibraryFactory factory = new LogicalLibraryFactory();
      if (llc == null)
        llc = (LogicalLibraryCompiler)factory.CreateLogicalLibraryCompiler();
      // Gathers the source of every function that compiled on its own without counted errors. The
      // header lines are added in front at the end, and the result becomes the SourceCode of the
      // returned unit.
      StringBuilder allCodeDLL = new StringBuilder();
      // During application validation, the unit already held by the group's first document is
      // reused when that document has no error. Parsing is skipped, and the unit's FunctionName is
      // set to the document name.
      if (LogicalCompiler.ValidatingApplication && !((FunctionLibraryDocument)oGroupDocument.ToList()[0]).HasError && ((FunctionLibraryDocument)oGroupDocument.ToList()[0]).LogicalUnit != null)
      {
        ((FunctionLibraryDocument)oGroupDocument.ToList()[0]).LogicalUnit.FunctionName = ((FunctionLibraryDocument)oGroupDocument.ToList()[0]).Name;
        return ((FunctionLibraryDocument)oGroupDocument.ToList()[0]).LogicalUnit;
      }
      if (currentDocument.LogicalUnit == null)
       currentDocument.LogicalUnit = factory.CreateUnit(oGroupDocument.Key, true) as LogicalLibraryUnit;

      // This is the unit that gets returned. A parse exception in any document of the group sets
      // it to null, so the whole group then yields null.
      ILogicalUnit tmp = factory.CreateUnit(oGroupDocument.Key, true);
      ILogicalUnit logicalUnit = null;
      var documentName = "";
      // FixToPublicStatic fills these header lines. They are placed in front of each function
      // compiled alone and in front of the library text.
      List<string> firstLines = new List<string>();
      foreach (FunctionLibraryDocument oDocument in oGroupDocument)
      {
        // A document is processed when it has source, or when it is the current document and that
        // document has source. For the current document, its own SourceCode is used instead of the
        // group member's. A document with neither clears the error flag of currentDocument.
        if ((oDocument.SourceCode != null && oDocument.SourceCode.Length > 0)
          || (oDocument.FullNameDocument.Equals(currentDocument.FullNameDocument) && !string.IsNullOrEmpty(currentDocument.SourceCode)))
        {
          try
          {
            // Maps the signature text of each function that failed to compile to its region name.
            // After the loop, each entry becomes a compiler-error message and marks the current
            // document as failed.
            Dictionary<string, string> Messages = new Dictionary<string, string>();
            documentName = oDocument.Name;
            string sCode = "";
            if (oDocument.FullNameDocument.Equals(currentDocument.FullNameDocument))
            {
              sCode = TagsValidationRules.TakeCommentsOut((currentDocument.SourceCode));
            }
            else
            {
              sCode = TagsValidationRules.TakeCommentsOut((oDocument.SourceCode));
            }
            // Receives the line index that NormalizeOrder reports when region markers are
            // unbalanced. Messages show it plus one.
            int lengthDesactivatedCode = -1;
            sCode = sCode.Trim();
            // Region marker lines and blank lines are removed here, and each remaining line is
            // trimmed.
            var norm = NormalizeOrder(ref sCode, ref lengthDesactivatedCode);
            switch (norm)
            {
              case ParseResult.GoodOrder:
                string normalizedCode = sCode;
                // normalizedCode keeps the text from before FixToPublicStatic. Code that is
                // non-empty but contains no signature makes Compile return null for the whole
                // group.
                sCode = LogicalLibraryCompiler.FixToPublicStatic(sCode, ref firstLines);
                List<string> signatures = llc.FindSignatures(sCode, true);
                if (signatures.Count == 0 && !string.IsNullOrEmpty(normalizedCode))
                {
                  firstLines.Clear();
                  firstLines = null;
                  return null;
                }
                tmp.SourceCode = sCode;
                // A DllImport attribute signature followed by its extern declaration is treated as
                // a single function, so the loop skips the iteration for the extern signature.
                bool skipiter = false;
                for (var sig = 0; sig < signatures.Count; sig++)
                {
                  bool hasErrorInSignature = true;
                  StringBuilder function = new StringBuilder();
                  StringBuilder neededUsings = new StringBuilder();
                  StringBuilder frameWorkCode = new StringBuilder();
                  StringBuilder regionName = new StringBuilder();
                  if (skipiter)
                    skipiter = false;
                  else
                  {
                    // sCode is cut after each extracted function, so this search only sees the
                    // text that has not been consumed yet. A signature that cannot be found makes
                    // Compile return null.
                    var index = sCode.IndexOf(signatures[sig]);
                    if (index == -1)
                    {
                      firstLines.Clear();
                      firstLines = null;
                      return null;
                    }

                    var foundCompile = index;
                    StringBuilder signatureLine = new StringBuilder();
                    // Works out where the function ends. A DllImport/extern pair runs to the
                    // signature after the pair, or to the end of the text. The last signature runs
                    // to the end of the remaining text. Any other function ends at the brace that
                    // closes its body.
                    if (sig < signatures.Count - 1)
                      if (signatures[sig].Contains("[DllImport(") && signatures[sig + 1].Contains("public static extern"))
                      {
                        skipiter = true;
                        if (sig < signatures.Count - 2)
                          foundCompile = sCode.IndexOf(signatures[sig + 2], index + 1);
                        else
                          foundCompile = sCode.Length;
                      }
                      else
                      {
                        // Brace matching starts at depth 1 just after the first "{". For "F(){
                        // if(x){} }" the depth goes 1, 2, 1, 0 and stops just past the final "}".
                        // If no "{" is found, the index becomes 0 and the loop never runs. In that
                        // case, and when braces are left open, Compile returns null.
                        var decalage = 1;
                        foundCompile = sCode.IndexOf("{", index);
                        foundCompile++;
                        while (decalage > 0 && foundCompile > 0 && foundCompile < sCode.Length)
                        {
                          if (sCode[foundCompile] == '{')
                            decalage++;
                          else if (sCode[foundCompile] == '}')
                            decalage--;
                          foundCompile++;
                        }
                        if (decalage > 0)
                        {
                          firstLines.Clear();
                          firstLines = null;
                          return null;
                        }
                      }
                    else
                      foundCompile = sCode.Length;
                    // The function text is removed from sCode. The function is then compiled on
                    // its own behind the header lines.
                    if (foundCompile >= index)
                    {
                      function.Append(sCode.Substring(index, foundCompile - index));
                      sCode = sCode.Substring(foundCompile);
                      foreach (string usingStr in firstLines)
                      {
                        neededUsings.Append(usingStr + "\r\n");
                      }
                      neededUsings.Append(function);
                    }

                    // DllImport and extern declarations are matched without regard to case and are
                    // never compiled alone. They keep the no-error state and are added to the
                    // library text directly.
                    if (!signatures[sig].ToUpper().Contains("DllImport".ToUpper())
                      && !signatures[sig].ToUpper().Contains("extern".ToUpper()))
                    {
                      logicalUnit = factory.CreateUnit();
                      logicalUnit.SourceCode = neededUsings.ToString();
                      // The region name is the text between the second-to-last space and "(".
                      // "public static int Add(int a)" gives "Add". "public static int Add(int a,
                      // int b)" gives a non-positive length, so the full signature is kept. An
                      // exception also leaves the full signature in place.
                      regionName.Insert(0, signatures[sig]);
                      try
                      {
                        string strSignatures = regionName.ToString();
                        if (strSignatures.Contains(" ") && strSignatures.Contains("("))
                        {
                          int firstSpaceIndex = strSignatures.LastIndexOf(" ");
                          int secondSpaceIndex = strSignatures.Substring(0, firstSpaceIndex).LastIndexOf(" ");
                          int wordLenght = strSignatures.IndexOf("(") - secondSpaceIndex - 1;
                          if (wordLenght > 0)
                            regionName = new StringBuilder(strSignatures.Substring(secondSpaceIndex + 1, wordLenght));
                        }
                      }
                      catch (System.Exception) { }

                      // Wraps the single function into compilable code named after the document.
                      // The generated text is used below to map error lines back to the document.
                      frameWorkCode.Append(llc.GetBuildCode(oDocument.Name, logicalUnit, true));
                      EmitResult emitResult;

                      #region compile
                      // If generating or emitting throws, continue moves on to the next signature.
                      // That function is then neither added to the library text nor reported.
                      lock (locker)
                      {
                        using (var assemblyStream = new MemoryStream())
                        {
                          try
                          {
                            emitResult = llc.GenerateCode(frameWorkCode.ToString())
                              .Emit(assemblyStream);
                          }
                          catch (System.Exception)
                          {
                            continue;
                          }
                        }
                      }
                      #endregion compile

                      // Only errors and warnings treated as errors are examined.
                      foreach (var oDiagnostic in emitResult
                        .Diagnostics.Where(diagnostic => diagnostic.Severity ==
                            Microsoft.CodeAnalysis.DiagnosticSeverity.Error || diagnostic.IsWarningAsError))
                      {
                        var lineNumber = llc.GetLine(oDiagnostic);
                        var strMessage = oDiagnostic.GetMessage();
                        // Each function is compiled alone, so calls to the document's other
                        // functions fail with CS0103, "The name 'X' does not exist in the current
                        // context". For example, a message naming 'Helper' is ignored when a
                        // public static signature contains " Helper(".
                        if (oDiagnostic.Id == "CS0103")
                        {
                          bool cont = false;
                          string fun = "";
                          if (strMessage.Contains('\''))
                          {
                            fun = strMessage.Substring(strMessage.IndexOf('\'') + 1);
                            if (fun.Contains('\''))
                              fun = fun.Substring(0, fun.IndexOf('\''));
                          }
                          foreach (var method in signatures)
                          {
                            if ((method.Contains("public static extern ") || method.Contains("public static ")) && method.Contains(" " + fun + "("))
                            {
                              cont = true;
                              break;
                            }
                          }
                          if (cont)
                            continue;
                        }
                        // The flag is true while the function has no counted error. The first
                        // counted diagnostic sets it to false, and only functions that stay true
                        // are added to the library.
                        hasErrorInSignature = false;
                        // Replaces the generated class name in the message with the document name,
                        // so the user sees names they know.
                        string mainFunctionName = "SmartView." + logicalUnit.FunctionName;
                        if (strMessage.Contains(mainFunctionName))
                        {
                          strMessage = strMessage.Replace(mainFunctionName, documentName);
                        }

                        string[] lineFrameworkCodes = Regex.Split(frameWorkCode.ToString(), "\r\n|\r|\n");
                        int index2 = Array.IndexOf(lineFrameworkCodes, "public static class " + logicalUnit.FunctionName + "{");
                        string[] lines = Regex.Split(oDocument.FullNameDocument.Equals(currentDocument.FullNameDocument) ? currentDocument.SourceCode : oDocument.SourceCode, "\r\n|\r|\n");

                        // The diagnostic line is treated as 1-based within the generated code.
                        // Lines outside that code produce no message.
                        if (lineFrameworkCodes.Length > lineNumber - 1 && lineNumber > 0)
                        {
                          string text = lineFrameworkCodes[lineNumber - 1].Trim();
                          int lineNumberInDocument = -1;
                          int currentIndex = 0;
                          if (lineFrameworkCodes.Length > index2 + 1)
                          {
                            int realNumLine = lineNumber - 1;
                            for (; !signatures.Contains(lineFrameworkCodes[realNumLine].Trim(' ', '{')) && realNumLine > 0; realNumLine--) ;
                            signatureLine = new StringBuilder(lineFrameworkCodes[realNumLine]);
                            // For a DllImport function, the reference uses the second line after
                            // the generated class header, and the document line is set to 0.
                            if (signatureLine.ToString().StartsWith("[DllImport("))
                            {
                              if (lineFrameworkCodes.Length > index2 + 2)
                              {
                                signatureLine = new StringBuilder(lineFrameworkCodes[index2 + 2]);
                                lineNumberInDocument = 0;
                              }
                            }
                            else
                              foreach (string line in lines)
                              {
                                // Runs of spaces are collapsed and comments removed before the
                                // line is compared with the trimmed generated line. The 0-based
                                // index found is shown plus one, so "not found" (-1) is shown as
                                // 0.
                                string currentLine = line;
                                for (; currentLine.IndexOf("  ") >= 0; currentLine = currentLine.Replace("  ", " ")) ;
                                if (TagsValidationRules.TakeCommentsOut(currentLine).Trim().Equals(text))
                                {
                                  lineNumberInDocument = currentIndex;
                                  break;
                                }
                                currentIndex++;
                              }

                            // The reference shows the signature with "public" and "static"
                            // removed, and the message is added only if an equal one is not
                            // already stored.
                            MessageData oMessageData2 = new MessageData(strMessage,
                              String.Format(ConfigSuite.Internationalization.StringTable.UserFunctionError,
                                                        oDocument.FullNameDocument, regionName),
                              new FunctionLibraryEditorReference(signatureLine.ToString().Replace("public", "").Replace("static", "").Trim(), oDocument.FullNameDocument, lineNumberInDocument + 1));

                            if (!IsContains(oMessageData2))
                            {
                              messageLogStack.Add(oMessageData2);
                            }
                          }
                        }
                      }
                    }
                    if (hasErrorInSignature)
                    {
                      allCodeDLL.AppendLine(function.ToString());
                      MessageData messageData = new MessageData(string.Format(ConfigSuite.Internationalization.StringTable.UserFunction_FunctionAdded, regionName, oDocument.FullNameDocument), oDocument.FullNameDocument, new FunctionLibraryEditorReference(signatureLine.ToString().Replace("public", "").Replace("static", "").Trim(), oDocument.FullNameDocument, 1));

                      if (!IsContains(messageData))
                      {
                        messageLogStack.Add(messageData);
                      }
                    }
                    else if (logicalUnit != null)
                    {
                      // The entry keyed by the line after the generated class header is removed
                      // before the failed signature is recorded with its region name.
                      string[] lineFrameworkCodes = Regex.Split(frameWorkCode.ToString(), "\r\n|\r|\n");
                      int index2 = Array.IndexOf(lineFrameworkCodes, "public static class " + logicalUnit.FunctionName + "{");
                      if (lineFrameworkCodes.Length > index2 + 1)
                      {
                        if (Messages.ContainsKey(lineFrameworkCodes[index2 + 1]))
                          Messages.Remove(lineFrameworkCodes[index2 + 1]);
                        var code = signatureLine.ToString().Replace("public", "").Replace("static", "").Trim();
                        if (!Messages.ContainsKey(code))
                          Messages.Add(code, regionName.ToString());
                      }
                    }
                    logicalUnit = null;
                  }
                }
                // Iterating backwards and inserting at position 0 keeps the header lines in their
                // original order. ["a","b"] gives "a\r\nb\r\n" followed by the functions.
                for (int i = firstLines.Count - 1; i >= 0; i--)
                {
                  allCodeDLL.Insert(0, firstLines[i] + "\r\n");
                }
                // The error flag of the current document is cleared only when the document just
                // processed is the current one, compared by Path.
                if (Messages.Count == 0)
                {
                  if (oDocument.Path.Equals(currentDocument.Path))
                  {
                    currentDocument.HasError = false;
                  }
                }
                else
                  foreach (var message in Messages)
                  {
                    // A leading "public static " is stripped from a region name that kept the
                    // whole signature.
                    MessageData messageData = new MessageData(String.Format(StringTable.FuncLibrary_CompilerError, message.Value.StartsWith("public static ") ? message.Value.Substring("public static ".Length) : message.Value, oDocument.FullNameDocument), oDocument.FullNameDocument, new FunctionLibraryEditorReference(message.Key, oDocument.FullNameDocument, -1));

                    if (!IsContains(messageData))
                    {
                      messageLogStack.Add(messageData);
                    }

                    if (oDocument.Path.Equals(currentDocument.Path))
                    {
                      currentDocument.HasError = true;
                    }
                  }
                break;
              // The file has more #endregion than #region markers. The message points after the
              // line NormalizeOrder reported, and Compile returns null at once.
              case ParseResult.EndAfterStart:
                var endRegionMessageExpected = new MessageData(ConfigSuite.Internationalization.StringTable.FunctinLibrary_EndRegionUnexpected,
                  documentName, new FunctionLibraryEditorReference("", documentName, lengthDesactivatedCode + 1));
                if (!IsContains(endRegionMessageExpected))
                {
                  messageLogStack.Add(endRegionMessageExpected);
                }
                return null;
              // The file has more #region than #endregion markers. NormalizeOrder reports the last
              // line, and Compile returns null at once.
              case ParseResult.StartAfterEnd:
                var endRegionMessageUnexpected = new MessageData(ConfigSuite.Internationalization.StringTable.FunctinLibrary_EndRegionExpected,
                  documentName, new FunctionLibraryEditorReference("", documentName, lengthDesactivatedCode + 1));
                if (!IsContains(endRegionMessageUnexpected))
                {
                  messageLogStack.Add(endRegionMessageUnexpected);
                }
                return null;
            }
          }
          catch (UserFunctionParseException exc)
          {
            // A parse error is reported at the offending word. When it concerns the current
            // document, that document is marked failed and loses its unit. The loop then continues
            // with the next document.
            MessageData oMessageData2 = new MessageData(exc.Message,
              oDocument.Name,
              exc,
              new FunctionLibraryEditorReference(exc.wrongWord, oDocument.FullNameDocument, -1, exc.isLast));
            if (!IsContains(oMessageData2))
            {
              messageLogStack.Add(oMessageData2);
            }

            if (oDocument.Path.Equals(currentDocument.Path))
            {
              currentDocument.HasError = true;
              currentDocument.LogicalUnit = null;
            }
            tmp = null;
            continue;
          }
        }
        else
          currentDocument.HasError = false;
      }

      // The current document's unit receives the library text only when the document's name
      // matches the group key, ignoring case.
      if (currentDocument.LogicalUnit != null && currentDocument.Name.ToUpper().Equals(oGroupDocument.Key.ToUpper()))
      {
        currentDocument.LogicalUnit.SourceCode = allCodeDLL.ToString();
      }

      if (tmp != null)
        tmp.SourceCode = allCodeDLL.ToString();

      firstLines.Clear();
      firstLines = null;

      return tmp;
    }

    #endregion Compile

    /// <summary>
    /// Validates the specified current document.
    /// </summary>
    /// <param name="currentDocument">The current document.</param>
    /// <param name="_name">The name of the generated class.</param>
    /// <param name="llc">The compiler.</param>
    /// <param name="expr">The expr.</param>
    /// <param name="isSaving">if set to <c>true</c> [is saving].</param>
    /// <param name="docName">The name of the validated document.</param>
    /// <param name="allDocs">The other documents to compile alongside.</param>
    /// <returns>True if validation is successed</returns>
    public static bool Validate(ref FunctionLibraryDocument currentDocument,
      string _name, LogicalLibraryCompiler llc, ILogicalUnit expr, bool isSaving, string docName, IList<IGrouping<string, IDocument>> allDocs)
    {
      // code is built from the unit under test. When _name is null, "Tmp" is used as the name.
      string code;
      var doc = docName;
      // Outside application validation, the progress event fires once for each function library
      // element of the current document, always with the same arguments.
      if (!LogicalCompiler.ValidatingApplication && UpdateValidatingProgressBarEvent != null)
      {
        for (var index = 0; index < currentDocument.FunctionLibraryElements.Count; index++)
        {
          UpdateValidatingProgressBarEvent.Invoke(doc, currentDocument.FunctionLibraryElements.Count, false);
        }
      }
      // A null unit, coming from a failed Compile, is recorded as an error against the current
      // document, or against a null-document text, and Validate returns false.
      if (expr == null)
      {
        var messageData = new MessageData(string.Format(StringTable.FunctionLibrary_Error, currentDocument == null ? StringTable.FunctionLibrary_Error_NullDocument : currentDocument.FullNameDocument), currentDocument == null ? StringTable.FunctionLibrary_Error_NullDocument : currentDocument.FullNameDocument);
        messageData.m_Severity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error;
        if (!IsContains(messageData))
        {
          messageLogStack.Add(messageData);
        }
        if (currentDocument != null)
        {
          currentDocument.HasError = true;
        }
        return false;
      }
      code = llc.GetBuildCode(_name ?? "Tmp", expr, false);


      // allDocs holds this group and the groups after it, as CompileAll passes them. Every group
      // whose first document has another name is compiled and built under its own name.
      foreach (IGrouping<string, IDocument> oGroupDocument in allDocs)
      {
        var oDocument = oGroupDocument.ElementAt(0) as FunctionLibraryDocument;
        if (oDocument != null && oDocument.Name != doc)
        {
          // Compile may change the current document's error flag, so the flag is saved and
          // restored. Compiling the other groups therefore does not change the outcome recorded
          // for this document.
          var tmpCurr = currentDocument.HasError;
          var tmpLlu = Compile(ref currentDocument, oGroupDocument, isSaving, llc);
          currentDocument.HasError = tmpCurr;
          if (tmpLlu != null)
          {
            llc.GetBuildCode(oDocument.Name, tmpLlu, true);
          }
        }
      }

      EmitResult results;

      // If generating or emitting throws, Validate returns false without adding a message.
      lock (locker)
      {
        try
        {
          using (var assemblyStream = new MemoryStream())
          {
            results = llc.GenerateCode(code)
              .Emit(assemblyStream);
          }
        }
        catch (System.Exception)
        {
          return false;
        }
      }

      // On success, when saving, the unit is added to llc.Units so that the final compile in
      // CompileAll includes it.
      if (results.Success)
      {
        if (isSaving)
        {
          llc.Units.Add(expr);
        }
        return true;
      }


      MessageData messageData2 = null;

      foreach (var oDiagnostic in results
        .Diagnostics.Where(diagnostic => diagnostic.Severity ==
          Microsoft.CodeAnalysis.DiagnosticSeverity.Error || diagnostic.IsWarningAsError))
      {
        var lineNumber = llc.GetLine(oDiagnostic);
        var strMessage = oDiagnostic.GetMessage();
        // Diagnostics are mapped to the first document of the group whose key equals docName. The
        // current document's text is used when it has the same FullName.
        var oGroup =
        allDocs.FirstOrDefault(
          b => b.Key == doc);
        if (oGroup != null)
        {
          FunctionLibraryDocument oDocument = oGroup.FirstOrDefault() as FunctionLibraryDocument;
          if (oDocument.FullName.Equals(currentDocument.FullName))
          {
            oDocument = currentDocument;
          }
          if (oDocument != null)
          {
            // Generated lines are trimmed and compared with the comment-stripped, trimmed document
            // lines. The first match gives a 1-based line, and -1 means not found.
            string[] lines = Regex.Split(oDocument.SourceCode, "\r\n|\r|\n");
            string[] lineFrameworkCodes = Regex.Split(code, "\r\n|\r|\n").Select(item=> item.Trim()).ToArray();
            if (lineFrameworkCodes.Length > lineNumber - 1 && lineNumber > 0)
            {
              string text = lineFrameworkCodes[lineNumber - 1];
              int lineNumberInDocument = -1;
              int currentIndex = 0;
              foreach (string line in lines)
              {
                if (TagsValidationRules.TakeCommentsOut(line).Trim().Equals(text))
                {
                  lineNumberInDocument = currentIndex + 1;
                  break;
                }
                currentIndex++;
              }

              messageData2 = new MessageData(strMessage, oDocument.FullNameDocument, new FunctionLibraryEditorReference("", oDocument.FullNameDocument, lineNumberInDocument));


              if (!IsContains(messageData2))
              {
                messageLogStack.Add(messageData2);
              }
            }
          }
        }
      }

      // After any failed emit, a general error message is added once and the current document is
      // marked failed.
      messageData2 = new MessageData(StringTable.UserFunction_Error_ExternError, currentDocument.FullNameDocument);


      if (!IsContains(messageData2))
      {
        messageLogStack.Add(messageData2);
      }
      currentDocument.HasError = true;

      return false;



    }


    /// <summary>
    /// Parse all functions.
    /// </summary>
    /// <param name="oAssembly">The Assembly</param>
    /// <param name="llc">The compiler giving the library file name.</param>
    /// <returns></returns>
    public static List<string> ParseAllFunctions(Assembly oAssembly, LogicalLibraryCompiler llc)
    {
      // Returns the ToString form of each public method on the exported types whose module name or
      // scope name equals the library file name, for example "Int32 Add(Int32, Int32)". Inherited
      // methods such as ToString are declared in another module, so they are left out.
      List<string> oReturnSignatures = new List<string>();
      Type[] types = oAssembly.GetExportedTypes();
      foreach (Type type in types)
      {
        MethodInfo[] methodInfos = type.GetMethods();
        MemberInfo[] memberInfos = type.GetMembers();
        foreach (MethodInfo meth in methodInfos)
        {
          if (meth.Module.Name.CompareTo(llc.DllFilename) == 0
            || meth.Module.ScopeName.CompareTo(llc.DllFilename) == 0)
          {
            oReturnSignatures.Add(meth.ToString());
          }
        }
        methodInfos = null;
      }
      return oReturnSignatures;
    }

    /// <summary>
    /// Returns code with every "Unit.Method(args)" call replaced by a ProcessUserMethod call.
    /// Throws ExprException when parentheses are unbalanced, when no declaration has the call's
    /// argument count, or when the method cannot be found in the unit.
    /// </summary>
    public static string ParseUserFunctionCall(string code)
    {
      var editor = new FunctionLibraryEditor();
      LogicalLibraryFactory factory = new LogicalLibraryFactory();
      LogicalLibraryCompiler llc = (LogicalLibraryCompiler)factory.CreateLogicalLibraryCompiler();
      var codeTmp = code;
      // Splits on '\r' and '\n' separately and drops empty entries, so "\r\n" counts as a single
      // break.
      var lines = code.Split(Environment.NewLine.ToCharArray(),
                    StringSplitOptions.RemoveEmptyEntries);

      string separator = "//";

      Mutex mutex = null;
      List<string> firstLines = null;
      // Owns the named system mutex when it creates it, and otherwise waits for it. The mutex is
      // held only while the units are loaded.
      mutex = new Mutex(true, "FunctionLibraryLocker", out bool createdByMe);
      if (!createdByMe)
        createdByMe = mutex.WaitOne();

      #region loading units
      // Each document becomes a unit whose source is the FixToPublicStatic output with its header
      // lines in front. A document that throws is skipped.
      foreach (IDocument item in editor.LoadAllDocuments())
      {
        FunctionLibraryDocument oDocument = (FunctionLibraryDocument)item;
        try
        {
          ILogicalUnit llu = factory.CreateUnit(oDocument.Name, true);
          firstLines = new List<string>();
          var unitCode = LogicalLibraryCompiler.FixToPublicStatic(oDocument.SourceCode, ref firstLines);
          for (int i = firstLines.Count - 1; i >= 0; i--)
          {
            unitCode = firstLines[i] + "\r\n" + unitCode;
          }
          llu.SourceCode = unitCode;
          llc.Units.Add(llu);
        }
        catch (System.Exception) { }
        finally
        {
          if (firstLines != null)
          {
            firstLines.Clear();
            firstLines = null;
          }
        }
      }
      #endregion loading units
      mutex.ReleaseMutex();

      // Each line drives detection of calls in turn. The replacements themselves are made both in
      // the line and, further down, in the full code that is returned.
      for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
      {
        codeTmp = lines[lineIndex];
        foreach (ILogicalUnit unit in llc.Units)
        {
          // Each pass rewrites the first remaining "Unit.Method(...)" call. The inserted
          // dispatcher call writes the unit name inside quotes, and the required "." keeps the
          // pattern from matching that quoted name again, so the loop ends once every call of this
          // unit is replaced.
          while (new Regex("(^|\\b)" + unit.FunctionName + "\\.\\b").IsMatch(codeTmp))
          {
            // For "x = Math2.Add(1, f(2, 3))" with unit Math2, the method name starts at "A". The
            // arguments start after the "(", and argsEnd is the index of the final ")", which
            // gives args "1, f(2, 3)".
            int nameStart = codeTmp.IndexOf(".", codeTmp.IndexOf(unit.FunctionName + ".")) + 1;
            int argsStart = codeTmp.IndexOf("(", nameStart) + 1;
            int argsEnd = FindClosingParenthesis(codeTmp, argsStart);
            if (argsEnd < 0)
              throw new ExprException(0, StringTable.UserFunction_ErrorParenthesis);

            string args = codeTmp.Substring(argsStart, argsEnd - argsStart);

            #region counting parameters
            int parametersCount = 0;
            bool inBrackets = false;
            // Commas count only outside nested parentheses and brackets, so "1, f(2, 3)" gives 2.
            // A single character between the parentheses gives 1, and "()" gives 0.
            if (argsEnd - 1 > argsStart)
            {
              parametersCount = 1;
              int depth = 0;
              for (int position = argsStart; position < argsEnd; position++)
              {
                char current = codeTmp[position];
                if (current == '(')
                  depth++;
                else if (current == ')')
                  depth--;
                else if (current == '[')
                  inBrackets = true;
                else if (current == ']')
                  inBrackets = false;
                else if (current == ',' && !inBrackets && depth == 0)
                  parametersCount++;
              }
            }
            else if (argsEnd - 1 == argsStart)
              parametersCount = 1;
            #endregion counting parameters

            // The method name is the trimmed text between the dot and the opening parenthesis.
            string methodName = codeTmp.Substring(nameStart, argsStart - 1 - nameStart).Trim();

            #region removing comments
            // Removes "///", "//" and block comments from the unit's parsed code. "///" is checked
            // before "//". The kept line parts are appended without separators.
            StringBuilder declarations = new StringBuilder();
            bool inComment = false;
            foreach (string declarationLine in unit.ParsedCode.Split('\n'))
            {
              if (inComment)
              {
                if (declarationLine.Contains("*/"))
                {
                  declarations.Append(declarationLine.Substring(declarationLine.IndexOf("*/") + 2));
                  inComment = false;
                }
              }
              else if (declarationLine.Contains("///"))
                declarations.Append(declarationLine.Substring(0, declarationLine.IndexOf("///")));
              else if (declarationLine.Contains(separator))
                declarations.Append(declarationLine.Substring(0, declarationLine.IndexOf(separator)));
              else if (declarationLine.Contains("/*"))
              {
                declarations.Append(declarationLine.Substring(0, declarationLine.IndexOf("/*")));
                inComment = true;
                if (declarationLine.Contains("*/"))
                  inComment = false;
              }
              else
                declarations.Append(declarationLine);
            }
            #endregion removing comments

            string declarationCode = declarations.ToString();
            bool countMatches = false;
            bool nameFound = false;
            Regex methodRegex = new Regex(methodName + "[ ]*\\(");
            // Every occurrence of the name followed by "(" is checked, including calls inside
            // function bodies. The parameters run to the next ")", and their count is the number
            // of commas plus one, or 0 when empty. "int a, int b" gives 2. Any occurrence with a
            // matching count is accepted.
            foreach (Match match in methodRegex.Matches(declarationCode))
            {
              nameFound = true;
              int matchEnd = match.Index + match.Length;
              // The match ends just after its "(", so searching from two characters back finds
              // that same parenthesis.
              int paramsStart = declarationCode.IndexOf("(", matchEnd - 2) + 1;
              int paramsEnd = declarationCode.IndexOf(")", paramsStart);
              string declaredParams = declarationCode.Substring(paramsStart, paramsEnd - paramsStart);
              int declaredCount = declaredParams.Split(',').Length;
              if (declaredParams == "")
                declaredCount = 0;
              if (parametersCount == declaredCount)
                countMatches = true;
            }

            // A name found with no matching count raises a parameter error. A name that never
            // appears raises a missing-method error.
            if (!countMatches && nameFound)
              throw new ExprException(0, string.Format(StringTable.FunctionLibrary_ParametersError, methodName, parametersCount));
            if (!methodRegex.IsMatch(declarationCode))
              throw new ExprException(0, string.Format(StringTable.FunctionLibrary_MethodError, methodName, unit.FunctionName));

            // The arguments are wrapped as "new object[2] {1, f(2, 3)}".
            string arguments = string.Format("new object[{0}] {{{1}}}", parametersCount, args);
            // The call text leaves its last parenthesis open. The original ")" kept after argsEnd
            // closes it, producing ProcessUserMethod("<library>", "Math2", "Add", new object[2]
            // {1, f(2, 3)}).
            string call = string.Format("Kernel.Logic.LogicalHelper.ProcessUserMethod(\"{0}\", \"{1}\", \"{2}\", {3}",
              llc.DllFilename, unit.FunctionName, methodName, arguments);

            // Replacing the call in the working line removes this occurrence of "Math2.", which
            // lets the loop find the next call.
            int unitStart = codeTmp.IndexOf(unit.FunctionName + ".");
            codeTmp = codeTmp.Substring(0, unitStart) + call + codeTmp.Substring(argsEnd);

            // The same replacement is applied to the first "Unit." call in the full code. Its
            // closing parenthesis is found independently in that text.
            int codeNameStart = code.IndexOf(".", code.IndexOf(unit.FunctionName + ".")) + 1;
            int codeArgsStart = code.IndexOf("(", codeNameStart) + 1;
            int codeArgsEnd = FindClosingParenthesis(code, codeArgsStart);
            string before = code.Substring(0, code.IndexOf(unit.FunctionName + "."));
            string after = code.Substring(codeArgsEnd, code.Length - codeArgsEnd);
            code = before + call + after;
          }
        }
      }
      return code;
    }

    /// <summary>
    /// Searches from startIndex, which is just after an opening "(", for the ")" that closes it.
    /// Returns -1 for empty text or when none is found.
    /// </summary>
    private static int FindClosingParenthesis(object text, int startIndex)
    {
      string source = (string)text;
      if (string.IsNullOrEmpty(source))
        return -1;

      int depth = 0;
      int result = -1;
      bool thisIsAString = false;

      for (int i = startIndex; i < source.Length; i++)
      {
        // Each double quote flips the in-string state, so parentheses inside string literals are
        // ignored. "\")\", g(2))" returns the index of the last ")".
        if (source[i] == '"')
        {
          thisIsAString = !thisIsAString;
        }
        if (thisIsAString)
          continue;
        if (source[i] == '(')
        {
          depth++;
        }
        else if (source[i] == ')')
        {
          if (depth == 0)
          {
            result = i;
            break;
          }
          depth--;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns GoodOrder together with the cleaned code, or a mismatch result together with the
    /// line index to report.
    /// </summary>
    private static ParseResult NormalizeOrder(ref string sourceCode, ref int errorLine)
    {
      List<string> regions;
      regions = sourceCode.Split('\n').ToList();
      // Only the totals of #region and #endregion are compared, so their order within the file
      // does not affect the result.
      int numberOfRegionStarts = CountStringOccurrences(sourceCode, "#region");

      int numberOfRegionEnds = CountStringOccurrences(sourceCode, "#endregion");
      if (!numberOfRegionStarts.Equals(numberOfRegionEnds))
      {
        if (numberOfRegionStarts > numberOfRegionEnds)
        {
          // When #region markers outnumber #endregion markers, the reported line is the last line
          // index.
          errorLine = regions.Count - 1;
          return ParseResult.StartAfterEnd;
        }
        // The reported line is that of the last line containing #endregion. If an identical line
        // appears earlier, the first such line is used instead.
        var lastEnd = regions.IndexOf(regions.LastOrDefault(item => item.Contains("#endregion")));
        errorLine = lastEnd;
        return ParseResult.EndAfterStart;
      }

      StringBuilder newSCode = new StringBuilder();
      // Lines containing a region marker and blank lines are dropped. The others are trimmed,
      // stripped of '\r' and ended with Environment.NewLine.
      foreach (var region in regions)
      {
        var oRegion = region.Trim();
        if (oRegion.Contains("#region"))
          continue;
        else if (oRegion.Contains("#endregion"))
          continue;
        else if (!string.IsNullOrEmpty(oRegion.Replace("\r", "").Trim()))
          newSCode.AppendLine(oRegion.Replace("\r", ""));
      }
      sourceCode = newSCode.ToString();
      return ParseResult.GoodOrder;
    }

    /// <summary>
    /// Result of NormalizeOrder. StartAfterEnd means more #region than #endregion markers, and
    /// EndAfterStart means the reverse.
    /// </summary>
    private enum ParseResult
    {
      GoodOrder,
      StartAfterEnd,
      EndAfterStart
    }

    /// <summary>
    /// Counts occurrences that do not overlap, so "aaaa" with "aa" gives 2. Returns 0 when either
    /// argument is null or empty.
    /// </summary>
    public static int CountStringOccurrences(string text, string pattern)
    {
      int count = 0,
        i = 0;
      if (string.IsNullOrEmpty(text))
      {
        return 0;
      }
      if (string.IsNullOrEmpty(pattern))
      {
        return 0;
      }
      while ((i = text.IndexOf(pattern, i)) != -1)
      {
        i += pattern.Length;
        count++;
      }
      return count;
    }
  }
}
