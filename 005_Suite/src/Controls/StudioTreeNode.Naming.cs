using ConfigSuite.Internationalization;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Kernel.Helpers;
using DocumentRenaming;

namespace Suite.Controls
{
  public partial class StudioTreeNode : TreeViewItem, INotifyPropertyChanged, IDataErrorInfo
  {
    #region Properties

#if false // repeat of StudioTreeNode.Core.cs
    /// <summary>
    /// Exists the document.
    /// </summary>
    /// <param name="NewName">The new name.</param>
    /// <returns>System.Boolean.</returns>
    public bool ExistDocument(string NewName)
    {
      bool Exist = false;

      try
      {
        // Script nodes are checked against the function library files and the members of its
        // assembly, and all other nodes against the service folder.
        if (Path.EndsWith(".script"))
        {
          for (int i = 0; i < Paths.GetFiles(Paths.FunctionLibraryPath, "*").Length; i++)
          {
            var FileInfo = new FileInfo(Paths.GetFiles(Paths.FunctionLibraryPath,"*")[i]);
            // Only the part before the first dot is compared, ignoring case, so "Calc.script"
            // blocks "calc". A file name without a dot is compared whole.
            if ((FileInfo.Name.IndexOf(".") < 0 ? FileInfo.Name : FileInfo.Name.Substring(0, FileInfo.Name.IndexOf("."))).ToUpper() == NewName.ToUpper())
              Exist = true;
          }

          var enumerator = AssemblyHelper.GetAssemblyMembersName(Paths.FunctionLibraryPath + "SmartView.CustomLogic.UserFunction.dll").GetEnumerator();

          try
          {
            while (enumerator.MoveNext())
            {
              // Assembly member names must match exactly, unlike the file names above.
              if (enumerator.Current == NewName)
                Exist = true;
            }
          }
          finally
          {
            enumerator.Dispose();
          }
        }
        else
        {
          for (int i = 0; i < Paths.GetFiles(Paths.ServicePath, "*").Length; i++)
          {
            var fi = new FileInfo(Paths.GetFiles(Paths.ServicePath, "*")[i]);
            if ((fi.Name.IndexOf(".") < 0 ? fi.Name : fi.Name.Substring(0, fi.Name.IndexOf("."))).ToUpper() == NewName.ToUpper())
              Exist = true;
          }
        }
      }
      catch
      {
        return Exist;
      }
      return Exist;
    }
#endif

    /// <summary>
    /// Gets the name of the display.
    /// </summary>
    /// <value>The name of the display.</value>
    public string DisplayName
    {
      get
      {
        // Only document nodes with an editor get a localized caption, chosen by the editor type or
        // the stored raw name.
        if (!isDocumentNode || editor == null)
          return nodeName;

        if (editor is ReportEditor.RepEditor || nodeName == "Reports")
          return StringTable.Main_Reports_Label;
        if (editor is TunnelingEditor.TunEditor || nodeName == "Tunneling")
          return StringTable.Main_Tunneling_Label;
        if (editor is RuleBasedSystemEditor.RBSEditor
            || nodeName == "Rule Based System"
            || nodeName == "RuleBasedSystem")
          return StringTable.DisplayName_RuleBasedSystem;
#if false // MachineLearningEditor: declared by no part, and the studio registers no machine learning editor (Main.InitializeProject.cs AddEditor), so no node has one
        if (editor is MachineLearningEditor.MLEditor || nodeName == "Machine Learning")
          return StringTable.DisplayName_MachineLearningDocument;
#endif
        return nodeName;
      }
      set
      {
        // Assigning goes through NodeName, so it follows the same rename rules.
        NodeName = value;
      }
    }

    internal bool TryResolveName(string name, out string message)
    {
      return DocumentRenamer.TryRenameNode(this, name, true, out message);
    }

    internal void RenameSafely(string newName, bool retry)
    {
      // While this is set, the NodeName setter calls RenameNode directly instead of going back
      // through DocumentRenamer.
      isRenamePending = true;
      isRetrying = retry;
      if (retry)
      {
        InvalidName = false;
        SameName = false;
      }

      // The finally resets every flag even if RenameNode throws, and clears activeNode only when
      // it points at this node.
      try
      {
        RenameNode(newName);
      }
      finally
      {
        isRetrying = false;
        isRenamePending = false;
        isSafeRenaming = false;
        if (activeNode == this)
          activeNode = null;
      }
    }

    /// <summary>
    /// Gets the name of the node.
    /// </summary>
    /// <value>The name of the node.</value>
    public string NodeName
    {
      get => nodeName;
      set
      {
        if (!isRenamePending)
        {
          // The result and message are dropped here, while TryResolveName passes true and returns
          // the message.
          DocumentRenamer.TryRenameNode(this, value, false, out string msg);
          return;
        }
        RenameNode(value);
      }
    }
    #endregion
  }
}
