/*
 * Deep copies a list box, checks it for errors and names its help page and audit message. Clone
 * copies each property, then rebuilds the display items from the copied item list. HasError and
 * Validate both check the base object, the brushes, the selected index and text expressions, the
 * optional selection-changed logic and every item. Validate also records a message for each
 * problem it finds.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {

        //-----------------------------------------------------------------------------------
        //
        // Serialization
        //
        //-----------------------------------------------------------------------------------
        #region Serialization

        /// <summary>
        ///		Creates a deep copy of this instance.
        /// </summary>
        public override object Clone()
        {
            // The base copy is a starting point whose reference-type properties are then replaced
            // one by one with their own clones.
            GListBox lb = (GListBox)base.Clone();

            // The logic is cloned against the new list box, and stays null when the source has no
            // handler.
            lb.SelectionChanged = this.SelectionChanged?.Clone(lb) as GLogic;
            lb.ItemsList = this.ItemsList.Clone() as Properties.GItemList;
            foreach (Properties.GItem gitem in lb.ItemsList.Items)
            {
                // Items whose header expression has no error take that expression as both their
                // last valid value and their text. Items with an error keep whatever was copied.
                if (string.IsNullOrEmpty(gitem.Header.Error))
                {
                    //To show Defualt value
                    gitem.LastValidItem = gitem.Header.Expression;
                    gitem.Text = gitem.Header.Expression;
                }

                // Each display item is attached to the new list box as its container, not to the
                // source.
                Properties.GText lbItem = new Properties.GText();
                lbItem.LoadContainer(lb);
                // A null last valid value becomes an empty display text, while the last valid text
                // is left unset.
                lbItem.Text.Expression = gitem.LastValidItem?.Trim() ?? "";

                if (gitem.LastValidItem != null)
                {
                    lbItem.LastValidText.Expression = gitem.LastValidItem.Trim();
                }
                lb.LBItems.Add(lbItem);
            }
            lb.SelectedIndex = this.SelectedIndex!.Clone() as GExpr;
            lb.SelectedText = this.SelectedText!.Clone() as GExpr;
            lb.CornerRadius = this.CornerRadius!.Clone() as Properties.GCornerRadius;
            lb.Foreground = this.Foreground!.Clone() as Properties.GPropBrush;
            lb.Background = this.Background!.Clone() as Properties.GPropBrush;
            lb.HighlightItem = this.HighlightItem!.Clone() as Properties.GPropBrush;
            lb.NumberOfDecimals = this.NumberOfDecimals.Clone() as Properties.GNumberOfDecimals;
            lb.Esign = this.Esign!.Clone() as Properties.GEsignConfig;
            return lb;
        }

        //--------------------------------------------------------------------------
        // 
        //  Public Methods
        //
        //--------------------------------------------------------------------------
        #region Public Methods

        public override void ResetFunctionNames()
        {
            base.ResetFunctionNames();
            if (_selectionChanged == null)
                return;
            // The handler is renamed to the control name, an underscore and the suffix. For
            // example, a control named List1 gives "List1_" followed by SelectionChangedSuffix.
            SelectionChanged!.ResetFunctionName(String.Format("{0}_{1}", Name!.Text, SelectionChangedSuffix));
        }

        #endregion
        #endregion

        #region Validation
        #region Properties
        public override bool HasError
        {
            get
            {
                // The selection-changed logic counts only when present. The final term is true
                // when at least one item reports an error.
                return base.HasError ||
                    _foreground!.HasError ||
                    _background!.HasError ||
                    _highlightItem!.HasError ||
                    this.m_exprSelectedText!.HasError ||
                    this.m_exprSelectedIndex!.HasError ||
                    _selectionChanged != null && _selectionChanged.HasError ||
                    !_items.TrueForAll((t) => !t.HasError);
            }
        }
        #endregion

        #region Public Methods
        public override bool Validate
            (
            ref List<Kernel.Messages.MessageData> errors,
            String fileName = "",
            String filePath = ""
            )
        {
            // Every check is combined with &=, so each later validation still runs and adds its
            // messages after an earlier one fails.
            bool ret = base.Validate(ref errors, fileName, filePath);
            ret &= (_selectionChanged != null) ?
                        _selectionChanged.Validate(_selectionChanged.Code, ref errors, "Selection Changed", this.Name!.Text, fileName) : true;
            ret &=
                m_exprSelectedIndex.Validate(
                    m_exprSelectedIndex.Expression,
                    ref errors,
                    "Selected Index",
                    this.Name!.Text,
                    fileName);
            ret &=
                m_exprSelectedText.Validate(
                    m_exprSelectedText.Expression,
                    ref errors,
                    "Selected Text",
                    this.Name!.Text,
                    fileName);
            // Foreground and background are joined with &&, so the background is validated only
            // when the foreground passes. Brushes are validated with an empty code string.
            ret &= _foreground.Validate("", ref errors, "Foreground", this.Name!.Text, fileName) &&
                    _background.Validate("", ref errors, "Background", this.Name!.Text, fileName);
            ret &= _highlightItem.Validate(
                "",
                ref errors,
                "HighlightItem",
                this.Name!.Text,
                fileName);
            // Each item is validated separately, and every item's messages are labelled "Items".
            foreach (Properties.GText t in _items)
                ret &= t.Validate("", ref errors, "Items", this.Name!.Text, fileName);
            return ret;
        }
        #endregion
        #endregion
        #region Custom ToolBox
        public override string getIndex()
        {
            // Returns a fixed page name for the toolbox.
            return "listbox.html";
        }
        #endregion
        public override string GetAuditMessage()
        {
            // Without an e-signature configuration the audit message is an empty string.
            return _esign == null ? "" : _esign.GetMessage();
        }
    }
}
