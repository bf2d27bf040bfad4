/*
 * Adds script documents to the editor framework by giving the base editor its document and view
 * factories, the "script" extension and the "Service" folder. When the service folder is set up,
 * it seeds a Startup script, and that document cannot be deleted. New documents get a numbered
 * name that no file, open document or existing script already uses. A version upgrade reloads and
 * rebuilds every document.
 */
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using ConfigSuite.Configuration;
using System.Collections.Generic;
using System.IO;
using Editors;
using System;
using System.Diagnostics;
using System.Reflection;
using WPFHelpers;

namespace ScriptEditor
{ public class SEditor : AbstractEditor
  { public override BitmapImage DocumentIcon => Res.LoadBmpPackedImage("\\Icons\\docService.ico", "ScriptEditor");

    public SEditor() : base(new SDocumentFactory(), new SViewFactory())
    { }

    public override BitmapImage EditorIcon => Res.LoadBmpPackedImage("\\Icons\\serviceEditor.ico", "ScriptEditor");

    public override string Name => StringTable.DisplayName_Service;

    public override string Extention => "script";

    public override string DocDirectory => "Service";

    public override bool IncludeInLogicalTree => true;

    public override void InitializeFolder(string path)
    { base.InitializeFolder(path);

      // Appending the separator first lets the comparison below match ServicePath only when it
      // also ends with a backslash.
      if (!path.EndsWith("\\"))
        path += "\\";

      // This continues only when removing ServicePath from the path leaves nothing, so other
      // folders get no seeded document.
      if (!path.Replace(Paths.ServicePath,"").Equals(""))
        return;

      if (Directory.GetFiles(path, Extention).GetLength(0) == 0)
      { string file = "Startup";

        path += file + "." + Extention;

        if (File.Exists(path))
          return;

        // The new document needs its editor and path set before Save.
        IDocument doc = new SDocument();

        doc.Editor = this;
        doc.Path = path;
        doc.Save();
      }
    }

    public override ELogicalTreeOrder getLogicalTreeOrder => ELogicalTreeOrder.Root;

    public override bool IsDeletable(string docName)
    { if (docName.Equals("Startup"))
        return false;

      return CanDeleteDocument;
    }

    public override IDocument CreateDocument(string path)
    { IDocument newDocument;

      newDocument = base.CreateDocument(path);

      // If the path already names a file, or names one once the extension is added, the base
      // document is returned unchanged.
      if (File.Exists(path))
        return newDocument;

      if (File.Exists(path + "." + this.Extention))
        return newDocument;

      List<string> openedNames = OnGetOpenedDocuments();

      List<string> servicesName = new List<string>();
      Paths.GetDocuments(Path, servicesName, "*." + this.Extention);

      // Here the path is used as a folder prefix. If the cleaned name is N and N1.script is taken,
      // the loop tries N2.script, and so on.
      string newDocumentFilename = path + Paths.RemoveDiacritics(Paths.getValidEditorName(Name)) + _unnamedIndex + "." + Extention;

      while (File.Exists(newDocumentFilename)
             || (openedNames != null && openedNames.Contains(Paths.GetNameFromPath(newDocumentFilename)))
             || (servicesName.Contains(Paths.GetNameFromPath(newDocumentFilename))))
      { _unnamedIndex++;

        newDocumentFilename = path + Paths.RemoveDiacritics(Paths.getValidEditorName(Name)) + _unnamedIndex + "." + Extention;
      }

      newDocument.Path = newDocumentFilename;
      // The counter is reset so the next call starts again at 1.
      _unnamedIndex = 1;

      return newDocument;
    }

    public override System.Uri DocumentIconUri => Res.GetBmpPackedImageUri("\\Icons\\docService.ico", "ScriptEditor");

    public override System.Uri EditorIconUri => Res.GetBmpPackedImageUri("\\Icons\\serviceEditor.ico", "ScriptEditor");

    /// <summary>
    /// This is true when CompareVersion on the executing assembly's file version returns a negative
    /// value.
    /// </summary>
    public override bool CheckVersion() => ConfigSuite.Configuration.Version.CompareVersion(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion) < 0;

    public override void UpgradeVersion()
    { base.UpgradeVersion();

      // Migration runs only when CompareVersion against "0.16" is negative.
      int currentVersion = ConfigSuite.Configuration.Version.CompareVersion("0.16");

      try
      { if (currentVersion < 0)
        { IList<IDocument> allDocument = LoadAllDocuments();

          if (allDocument != null && allDocument.Count > 0)
          { foreach (IDocument doc in allDocument)
            { OnUpdateMigratingDocument(doc.FullNameDocument);

              // Each document is announced by its full name before its DLL is rebuilt.
              doc.BuildDll(false);
            }
          }
        }
      }
      catch (Exception )
      { throw;
      }
    }
  }
}
