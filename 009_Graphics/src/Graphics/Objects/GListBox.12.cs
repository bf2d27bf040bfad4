using Graphics.Objects.Properties;
using Kernel;
using Kernel.Security;
using System;
using System.Windows.Controls;
using System.Windows.Data;
namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
#if false // repeat of GListBox.12.2.cs
        private void ExecuteSelecionChanged()
        {
            if (_selectionChanged == null)
                return;
            if (_selectionChanged.LogicalUnit == null)
                return;
            if (!PermissionHandler.CanEditDoAction(this))
                return;
            // UpdateSelectedText and UpdateSelectedIndex set InUndoRedo while they write back, so
            // this keeps their own writes from running the selection logic again.
            if (m_exprSelectedText.InUndoRedo)
                return;
            if (m_exprSelectedIndex.InUndoRedo)
                return;

            // The logic unit is subscribed on first use, just before its first run.
            if (!_selectionChanged.LogicalUnit.IsSubscribed)
                _selectionChanged.LogicalUnit.Subscribe(_engine, this, GetLogicID(_selectionChanged.LogicalUnit), true);

            _selectionChanged.LogicalUnit.Execute(new object[] { _selectionChanged.LogicalUnit });
        }
        public bool HasEsign()
        {
            if (_esign != null)
            {
                return _esign.HasEsign;
            }
            return false;
        }
#endif
        private void UpdateSelectedText(ListBoxItem lbi)
        {
            string s;

            if (lbi == null)
                return;
            // An empty expression means the text is not bound, so nothing is written.
            if (SelectedText.Expr == "")
                return;

            s = (lbi.Content != null) ? lbi.Content.ToString() : "";

            // Skip the write when the text already matches.
            if (m_exprSelectedText.Expression == s)
                return;

            // The flag stays set only for this write, so ExecuteSelecionChanged ignores the change
            // it causes.
            m_exprSelectedText.InUndoRedo = true;

            m_exprSelectedText.Expression = s;

            m_exprSelectedText.InUndoRedo = false;
            return;
        }

        private void UpdateSelectedIndex(ListBoxItem lbi)
        {
            string s = "";

            // A null item writes "-1". An empty s means the expression already matches, so nothing
            // is written.
            if (lbi != null)
            {
                if (!string.IsNullOrEmpty(SelectedIndex.Expr))
                {
                    // The position in the list's items, e.g. the third item gives "2".
                    if (m_exprSelectedIndex.Expression != m_oListBox.Items.IndexOf(lbi).ToString())
                        s = m_oListBox.Items.IndexOf(lbi).ToString();
                }
            }
            else if (m_exprSelectedIndex.Expression != "-1")
                s = "-1";

            if (string.IsNullOrEmpty(s))
                return;

            m_exprSelectedIndex.InUndoRedo = true;

            m_exprSelectedIndex.Expression = s;

            m_exprSelectedIndex.InUndoRedo = false;

            return;
        }

        private void UpdateListStyle(ListBoxItem lbi)
        {
            if (lbi == null)
                return;

            // Each font property is copied only when it differs, which avoids needless property
            // sets.
            if (m_oListBox.FontFamily != lbi.FontFamily)
                m_oListBox.FontFamily = lbi.FontFamily;

            if (m_oListBox.FontSize != lbi.FontSize)
                m_oListBox.FontSize = lbi.FontSize;

            if (m_oListBox.FontStyle != lbi.FontStyle)
                m_oListBox.FontStyle = lbi.FontStyle;

            if (m_oListBox.FontStretch != lbi.FontStretch)
                m_oListBox.FontStretch = lbi.FontStretch;

            if (m_oListBox.FontWeight != lbi.FontWeight)
                m_oListBox.FontWeight = lbi.FontWeight;
            return;
        }

        public string GetScreenTagName(string sTemp, bool needHookEvent)
        {
            string str = "";
            // "Speed" becomes "#Speed._Name". An existing suffix or leading '#' is not added
            // twice.
            string tagName = sTemp.EndsWith("._Name") ? sTemp : sTemp + "._Name";

            char ch = '#';
            if (!tagName.StartsWith(ch.ToString()))
                tagName = "#" + tagName;

            // Without a compiled object, return "" and hook nothing.
            if (this.CompiledObject == null)
                return str;

            if (needHookEvent)
            {
                // Use the Register method when the compiled type has one, else attach to the event
                // directly.
                if (this.CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanged") != null)
                    this.CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(this.CompiledObject_ScreenTagChanged));
                else if (this.CompiledObject.GetType().GetEvent("ScreenTagChanged") != null)
                    this.CompiledObject.ScreenTagChanged += new ScreenTagChangedHandler(this.CompiledObject_ScreenTagChanged);

                if (this.CompiledObject.GetType().GetMethod("RegisterOnScreenTagChanging") != null)
                    this.CompiledObject.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(this.CompiledObject_ScreenTagChanging));
                else if (this.CompiledObject.GetType().GetEvent("ScreenTagChanging") != null)
                    this.CompiledObject.ScreenTagChanging += new ScreenTagChangingHandler(this.CompiledObject_ScreenTagChanging);
            }

            object local = this.CompiledObject.getScreenTagValue(tagName);
            // A missing value is returned as "".
            if (local == null)
                local = "";

            str = local.ToString();
            return str;
        }
    }
}
