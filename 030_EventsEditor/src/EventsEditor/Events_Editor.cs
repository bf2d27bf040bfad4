/*
 * Plugs the events editor into the editor framework by giving the base class a document factory
 * and a view factory, plus icons, display name, the "events" extension, the "Events" folder and
 * settings for the logical tree. CheckVersion compares the stored configuration version with this
 * assembly's file version. UpgradeVersion runs the base upgrade first, then rebuilds documents
 * when the stored version compares below "0.16".
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows.Media.Imaging;
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Editors;
using WPFHelpers;

namespace EventsEditor
{
  public class Events_Editor : AbstractEditor
  {
    public Events_Editor() : base(new EventsDocumentFactory(), new EventsFactories.EventsViewFactory())
    {
    }

    public override BitmapImage DocumentIcon =>
      Res.LoadBmpPackedImage(@"\Icons\docEvent.ico", "EventsEditor");

    public override BitmapImage EditorIcon =>
      Res.LoadBmpPackedImage(@"\Icons\EventEditor.ico", "EventsEditor");

    public override string Name => StringTable.EventsEditor_Name;

    public override string Extention => @"events";

    public override string DocDirectory => "Events";

    public override bool IncludeInLogicalTree => true;

    public override ELogicalTreeOrder getLogicalTreeOrder => ELogicalTreeOrder.DocsBeforeDir;

    public override bool IncludeDocsInLogicalTree => true;

    public override System.Uri DocumentIconUri
    {
      get { return Res.GetBmpPackedImageUri(@"\Icons\docEvent.ico", "EventsEditor"); }
    }

    public override System.Uri EditorIconUri
    {
      get { return Res.GetBmpPackedImageUri(@"\Icons\EventEditor.ico", "EventsEditor"); }
    }

    public override bool CheckVersion()
    {
      // The file version is read from the executing assembly's file on disk, so it follows that
      // file's version resource.
      return Configuration.Version.CompareVersion(FileVersionInfo
        .GetVersionInfo(Assembly.GetExecutingAssembly().Location)
        .FileVersion) < 0;
    }

    public override void UpgradeVersion()
    {
      base.UpgradeVersion();

      // Only configurations comparing below "0.16" rebuild their event documents; newer ones stop
      // after the base upgrade.
      if (Configuration.Version.CompareVersion("0.16") < 0)
      {
        try
        {
          var listDocs=LoadAllDocuments();
          // When LoadAllDocuments returns null, nothing is rebuilt and no migration is reported.
          if (listDocs != null)
          {
            foreach (IDocument document in listDocs)
            {
              document.BuildDll(false);
              // Each document is reported by full name right after its own build, so one
              // notification is raised per document.
              base.OnUpdateMigratingDocument(document.FullNameDocument);
            }
          }
        }
        catch (System.Exception)
        {
          throw;
        }
      }
    }
  }
}
