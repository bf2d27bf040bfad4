/*
 * Registers rule-based system documents with the editing framework: the base class receives this
 * type's document and view factories, and the overrides supply the display name, the "rbs"
 * extension, the folder name and the icons. EditorIconUri depends on state set through
 * UpdateEditorIcon, so the type must be set before the icon is read. Helpers propose an unused
 * file name, load a folder's Fact.rbs and create a new document at a free path.
 */
using System;
using System.IO;
using System.Linq;
using Editors;
using Kernel.Helpers;
using WPFHelpers;

namespace RuleBasedSystemEditor
{
    public partial class RBSEditor : AbstractEditor
    {
        /// <summary>
        /// Selects the icon EditorIconUri returns; keeps its default value until UpdateEditorIcon
        /// sets it.
        /// </summary>
        private RbsTypes _rbsType;

        /// <summary>The studio's rule-based system editor (005 Main.InitializeProject.cs): its documents and their views.</summary>
        public RBSEditor()
            : base(new RBSDocumentFactory(), new RBSViewFactory())
        {
        }

        public override System.Windows.Media.Imaging.BitmapImage DocumentIcon
        {
            get
            {
                return Res.LoadBmpPackedImage(@"\images\RbsIconYellow.png", "RuleBasedSystemEditor");
            }
        }

        public override string Name
        {
            get { return "Rule Based System"; }
        }

        public override string Extention
        {
            get { return "rbs"; }
        }

        public override string DocDirectory
        {
            get
            {
                return "Rule Based System";
            }
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\images\RbsIconYellow.png", "RuleBasedSystemEditor"); }
        }

        public override Uri EditorIconUri
        {
            get {

                switch (_rbsType)
                {
                    case RbsTypes.RULESET:
                        return Res.GetBmpPackedImageUri(@"\images\Icon_RuleSets.png", "RuleBasedSystemEditor");
                    case RbsTypes.RULE:
                        return Res.GetBmpPackedImageUri(@"\images\Icon_Rule.png", "RuleBasedSystemEditor");
                    case RbsTypes.FACT:
                        return Res.GetBmpPackedImageUri(@"\images\Icon_Facts.png", "RuleBasedSystemEditor");
                    // Any type other than these three yields no icon.
                    default:
                        return null;
                }
                
            }
        }

        //Daje se predlog imena novog fajla
        public string GetNextDocumentName(string path, bool isFlowchart)
        {
            //sva imena otvorenih fajlova
            var usedNames = OnGetOpenedDocuments();
            string name = (isFlowchart) ? "Flowchart" : "Rule";
            // The path is joined without a separator, so it must end with one; if the cleaned name
            // is Rule and the counter is 1, the candidate is path + Rule1.rbs.
            var nextDocName = path + Paths.RemoveDiacritics(Paths.getValidEditorName(name)) + _unnamedIndex + "." + Extention;

            // Advances the counter until the candidate is neither on disk nor among open
            // documents, which are matched by the full path string.
            while (System.IO.File.Exists(nextDocName) || (usedNames != null && usedNames.Contains(nextDocName)))
            {
                _unnamedIndex++;
                nextDocName = path + Paths.RemoveDiacritics(Paths.getValidEditorName(name)) + _unnamedIndex + "." + Extention;
            }

            // The counter goes back to 1, so every call searches from 1 again.
            _unnamedIndex = 1;
            return System.IO.Path.GetFileNameWithoutExtension(nextDocName);
        }

        public RBSDocument GetFactDocument(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                return null;

            // The fact file name is fixed, and a missing folder or file gives null.
            var filename = System.IO.Path.Combine(folderPath, "Fact.rbs");
            if (!File.Exists(filename))
                return null;

            // The as cast gives null if CreateDocument returns another document type.
            return CreateDocument(filename) as RBSDocument;
        }

        public void UpdateEditorIcon(RbsTypes type)
        {
            _rbsType = type;
        }

        public void CreateRbsDocument(string path, int type, int status, int modeView = 1, bool isAdvancedRuleSet = false, int rulesetDataType = 0)
        {
            //proverava se da li fajl postoji
            if (File.Exists(path))
                return;
            RBSDocument doc = new RBSDocument();
            doc.Type = type;

            // Only type 1 uses modeView; other types ignore it.
            if (doc.Type == 1)
                doc.RulesConfig.ModeView = modeView;

            doc.IsAdvancedRuleSet = isAdvancedRuleSet;

            doc.RuleSetDataType = rulesetDataType;

            doc.Status = status;
            doc.Editor = new RBSEditor();
            doc.Path = path;

            // Path is set first because this save uses it.
            doc.SaveForced();
        }
    }
}
