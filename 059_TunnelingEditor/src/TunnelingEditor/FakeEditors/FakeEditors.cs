using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;

namespace TunnelingEditor.FakeEditors
{
    /// <summary>
    /// The entries of the tunneling view's source lists (TunEditor.SupportedEditors) that are no
    /// editor of documents: "All" (no filter on that side) and "None". They have no documents and
    /// no groups.
    /// </summary>
    public abstract class FakeEditor : AbstractEditor
    {
        protected FakeEditor()
            : base(null, null)
        {
        }

        public override BitmapImage DocumentIcon { get { return null; } }

        public override Uri DocumentIconUri { get { return null; } }

        public override string Extention { get { return ""; } }

        public override string DocDirectory { get { return ""; } }

        public override IList<string> Groups { get { return new List<string>(); } }
    }

    /// <summary>
    /// Every source: TunDocument.Filter keeps all items on that side.
    /// </summary>
    public class AllEditor : FakeEditor
    {
        public override string Name { get { return StringTable.AllEditor_Name; } }
    }

    /// <summary>
    /// No source: the items whose tags have no communication server (ServerType.None).
    /// </summary>
    public class NoneEditor : FakeEditor
    {
        public override string Name { get { return StringTable.NoneEditor_Name; } }

        public override string Server { get { return ServerType.None.ToString(); } }
    }
}
