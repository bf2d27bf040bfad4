using System.Text.RegularExpressions;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    /// <summary>
    /// What GUserObject's pieces name and no piece declares: the fields the second version (and its
    /// scrambled names) call otherwise, as refs over the fields GUserObject.11.cs declares (the saved
    /// screen holds each under one data member name), and the two tests its tag bindings and web export
    /// use.
    /// </summary>
    public partial class GUserObject
    {
        private static readonly Regex singleTagReference = new Regex(@"^[@#][\w.\[\],@ ]+$");

        private ref GTemplateParent templateParentInfo => ref templateParent;
        private ref GPropCombo stretchCombo => ref stretch;
        private ref GPropBool runOnTagChangedScript => ref _RunOnTagChangedScriptOnBeggining;
        private ref PHIObservableCollectionWpf<IGraphicObject> childItems => ref childObjects;
        private ref GSize cachedSize => ref size;

        /// <summary>
        /// True when a tag value of the user object is an expression over tags ("@Tank.Level * 2"), to be
        /// evaluated with the tags' values, rather than one tag ("@Tank.Level", "@Pump[@Sel]"), a screen
        /// tag or a constant.
        /// </summary>
        private static bool IsExpr(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            value = value.Trim();
            return TagManager.GetTagsFromString(value).Count > 0 && !singleTagReference.IsMatch(value);
        }

        /// <summary>
        /// True when the user object stands on the screen of another user object (a template), whose web
        /// page places it by its frame's margin.
        /// </summary>
        private bool IsUserObject
        {
            get { return ParentDocument != null && ParentDocument.IsUserObject; }
        }
    }
}
