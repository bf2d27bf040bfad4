// Stand-in for the studio's simulation editor, of which the repository holds only the name: the studio adds it to
// the sources of the tunneling view (005 Main.InitializeProject.cs, TunEditor.SupportedEditors), which lists it by name and
// keeps the links whose tags are on its server (TunDocument.Filter). No part holds simulation documents, so, like
// the tunneling view's other entries without documents (059 FakeEditors), it has no documents and no groups.
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Editors;
using Kernel.Helpers;

namespace SimulationEngine
{
    public class SimulationEditor : AbstractEditor
    {
        public SimulationEditor()
            : base(null, null)
        {
        }

        public override string Name
        {
            get { return "Simulation"; }
        }

        public override string Server
        {
            get { return ServerType.Simulation.ToString(); }
        }

        public override BitmapImage DocumentIcon
        {
            get { return null; }
        }

        public override Uri DocumentIconUri
        {
            get { return null; }
        }

        public override string Extention
        {
            get { return ""; }
        }

        public override string DocDirectory
        {
            get { return ""; }
        }

        public override IList<string> Groups
        {
            get { return new List<string>(); }
        }
    }
}
