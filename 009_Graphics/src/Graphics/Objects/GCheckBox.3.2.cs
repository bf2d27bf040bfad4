/*
 * Part of a checkbox graphic object. It clones the object together with its sub-properties, turns
 * change notices from those sub-properties into named change keys, wires their event
 * subscriptions, returns the WPF CheckBox used for preview, and emits the CSS block for the web
 * page. SetNotificationChange connects the sub-properties to ProcessPropertyChanging and
 * ProcessPropertyChanged. Because of that, changes raised by a sub-property reach the mapping in
 * ProcessPropertyChanging only after SetNotificationChange has run outside the subscribed or
 * runtime case. The generated CSS depends on the object's Name and on SelectionBorder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Runtime.CompilerServices;
using Kernel.Logic;

namespace Graphics.Objects
{
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        /// <summary>
        /// Starts from the base clone, then replaces each sub-property on the copy with the result
        /// of that sub-property's own Clone, cast to its expected type; a cast that does not match
        /// leaves null on the copy. Only SelectionBorder uses a null-conditional call, so a source
        /// without a border gives a copy without one, while every other property is dereferenced
        /// directly.
        /// </summary>
        public override object Clone()
        {
            var r = (GCheckBox)base.Clone();
            r.Expression = this.Expression.Clone() as GExpr;
            r.Format = this.Format.Clone() as GFont;
            r.Tag = this.Tag.Clone() as GPropEditTag;
            r.IsThreeState = this.IsThreeState.Clone() as GPropBool;
            r.Esign = this.Esign.Clone() as GEsignConfig;
            r.Background = this.Background.Clone() as GPropBrush;
            r.Foreground = this.Foreground.Clone() as GPropBrush;
            r.SelectionBorder = this.SelectionBorder?.Clone() as GPropBrush;
            r.NumberOfDecimals = this.NumberOfDecimals.Clone() as GNumberOfDecimals;
            
            return r;
        }

        #region Protected methods

        /// <summary>
        /// Maps the object raising the change to a named change key and stops at the first match,
        /// so each notice reports one key. For a brush, a change on the brush itself or on its
        /// Expression yields the same key; for example, a change from foregroundBrush.Expression
        /// reports CBForeground. Anything not listed falls through to the base handler.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == this.foregroundBrush || obj == this.foregroundBrush.Expression)
            {
                //Se cambia una propiedad cualquiera del objeto.
                SetChanging("CBForeground");
                return;
            }

            if (obj == expressionTag)
            {
                SetChanging("CBTag");
                return;
            }

            if (obj == fontFormat)
            {
                SetChanging("CBFormat");
                return;
            }

            if (obj == textExpression)
            {
                SetChanging("CBText");
                return;
            }

            if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("CBBackground");
                return;
            }

            // The selection border is optional, so it is tested for null before its Expression is
            // read.
            if (selectionBorderBrush != null && (obj == selectionBorderBrush || obj == selectionBorderBrush.Expression))
            {
                SetChanging("CBSelectionBorder");
                return;
            }
            if (obj == NumberOfDecimals2)
            {
                SetChanging("INumberOfDecimals");
                return;
            }

            if (obj == ThreeState)
            {
                SetChanging("IsThreeState");
                return;
            }

            if (obj == esignConfig)
            {
                SetChanging("CBEsign");
                return;
            }

            base.ProcessPropertyChanging(obj, e);
        }

        /// <summary>
        /// Calls the base first, then hooks the brushes, text expression, tag, font, three-state
        /// flag, e-sign configuration and decimals to this object's handlers. Property-changed
        /// handlers are added only while LogicalCompiler is not validating the application. Returns
        /// true on every path.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            foregroundBrush.SetNotificationChanges(IsSubscribed);
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

            if (selectionBorderBrush != null)
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    selectionBorderBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    selectionBorderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }

                selectionBorderBrush.SetNotificationChanges(IsSubscribed);
                selectionBorderBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            if (!LogicalCompiler.ValidatingApplication)
            {
                foregroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foregroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                textExpression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                expressionTag.RegisterOnPropertyChanged(ProcessPropertyChanged);
                fontFormat.RegisterOnPropertyChanged(ProcessPropertyChanged);
                ThreeState.RegisterOnPropertyChanged(ProcessPropertyChanged);
                esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
                NumberOfDecimals2.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            // When subscribed or at runtime, the text expression's accept handler is removed and
            // no changing handlers are added. Otherwise the changing handlers are attached
            // (outside validation) and the text accept handler is registered.
            if (IsSubscribed || RuntimeConfiguration.Program.IsRuntime)
            {
                textExpression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    foregroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    foregroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectionBorderBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectionBorderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    textExpression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    expressionTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    fontFormat.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    ThreeState.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    NumberOfDecimals2.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                textExpression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            // The tag expression resolves screen tags through GetScreenTags, so it reads the
            // parent document's dictionary at the time of the call.
            expressionTag.RegisterScreenTag(GetScreenTags);
            return true;
        }

        #endregion

        /// <summary>
        /// With no parent document, a new empty dictionary is returned instead of null.
        /// </summary>
        private DictionaryOfScreenTags GetScreenTags()
        {
            return ParentDocument != null ? ParentDocument.ScreenTags : new DictionaryOfScreenTags();
        }

        public override string getIndex()
        {
            return "checkbox";
        }

        /// <summary>
        /// The Component getter is read and its value discarded before ContentControlComponent is
        /// cast to Grid. The preview is that Grid's first child, or null when that child is not a
        /// CheckBox.
        /// </summary>
        public CheckBox GetPreviewObject()
        {
            _ = Component;
            return (this.ContentControlComponent as Grid).Children[0] as CheckBox;
        }

        /// <summary>
        /// Gets a value indicating whether this instance needs check decimals.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance needs check decimals; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            get
            {
                // True only when the expression text begins with '#' or '@'; for example, "#Level"
                // gives true and "Level" gives false. An empty expression gives false.
                return Expression.Expr.StartsWith('#') ? true : Expression.Expr.StartsWith('@') ? true : false;
            }
        }

        #region  Web Members
        /// <summary>
        /// Builds a style element whose selectors are all prefixed with the object's name; with
        /// Name.Text "cb1" the rules target .cb1, .cb1 input and .cb1_indicator. The native input
        /// is made transparent and pushed behind, so the drawn indicator is what shows.
        /// </summary>
        public override string HTMLHeadCode
        {
            get
            {
                string HTMLHeadCode = "\n\t\t<style>\n";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + " {\n" +
				"\t\t\t\tdisplay: block;\n" +
				"\t\t\t\tposition: relative;\n" +
				"\t\t\t\tpadding-left: 30px;\n" +
				"\t\t\t\tmargin-bottom: 5px;\n" +
				"\t\t\t\tcursor: pointer;\n" +
				"\t\t\t\tfont-size: 16px;\n" +
				"\t\t\t}\n";

				HTMLHeadCode += "\t\t\t\t." + this.Name.Text + " input {\n" +
				"\t\t\t\t\tposition: absolute;\n" +
				"\t\t\t\t\tz-index: -1;\n" +
				"\t\t\t\t\topacity: 0;\n" +
				"\t\t\t\t}\n ";

				// The indicator box takes its background from SelectionBorder rendered at 12 by
				// 12. The web path passed in is null when there is no parent document.
				HTMLHeadCode += "\t\t\t." + this.Name.Text + "_indicator {\n" +
				"\t\t\t\tposition: absolute;\n" +
				"\t\t\t\ttop: 2px;\n" +
				"\t\t\t\tleft: 0;\n" +
				"\t\t\t\theight: 11px;\n" +
				"\t\t\t\twidth: 11px;\n" +
				"\t\t\t\t" + SelectionBorder.GetHTML("background", 12, 12, ParentDocument?.WebRelativePath) + ";\n" +
				"\t\t\t\tborder: 1px solid #000000;\n" +
				"\t\t\t\tborder-radius: 3px;\n" +
				"\t\t\t\tmargin-top: 3px;\n" +
				"\t\t\t\tmargin-bottom: 3px;\n" +
				"\t\t\t\tmargin-left: 4px;\n" +
				"\t\t\t\tmargin-right: 3px;\n" +
				"\t\t\t\ttop: 0px;\n" +
				"\t\t\t}\n";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + ":hover input ~ ." + this.Name.Text + "_indicator{\n" +
				"\t\t\t\t background: #ffffff;\n" +
				"\t\t\t\tborder: 1px solid #337aff;\n" +
				"\t\t\t\tborder-radius: 3px;\n" +
				"\t\t\t}\n";

				// The checked state reuses the same SelectionBorder background as the unchecked
				// indicator.
				HTMLHeadCode += "\t\t\t." + this.Name.Text + " input:checked ~ ." + this.Name.Text + "_indicator {\n" +
				"\t\t\t\t" + SelectionBorder.GetHTML("background", 12, 12, ParentDocument?.WebRelativePath) + ";\n" +
				"\t\t\t}\n";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + ":hover input:not([disabled]):checked ~ ." + this.Name.Text + "_indicator{\n" +
				"\t\t\t\tbackground: #0e6647d;\n" +
				"\t\t\t\tbackground: #ffffff;\n" +
				"\t\t\t}\n ";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + " input:disabled ~ ." + this.Name.Text + "_indicator {\n" +
				"\t\t\t\tbackground: #e6e6e6;\n" +
				"\t\t\t\topacity: 1;\n" +
				"\t\t\t\tpointer-events: none;\n" +
				"\t\t\t}\n ";

				// The :after pseudo-element draws the check mark. It stays hidden until the input
				// is checked, and the -checkbox rule then shapes it as a rotated corner made of
				// two borders.
				HTMLHeadCode += "\t\t\t." + this.Name.Text + "_indicator:after {\n" +
				"\t\t\t\tbox-sizing: unset;\n" +
				"\t\t\t\tcontent: '';\n" +
				"\t\t\t\tposition: absolute;\n" +
				"\t\t\t\tdisplay: none;\n" +
				"\t\t\t}\n ";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + " input:checked ~ ." + this.Name.Text + "_indicator:after {\n" +
				"\t\t\t\tdisplay: block;\n" +
				"\t\t\t}\n ";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + "-checkbox ." + this.Name.Text + "_indicator:after {\n" +
				"\t\t\t\tleft: 3px;\n" +
				"\t\t\t\ttop: 0px;\n" +
				"\t\t\t\twidth: 3px;\n" +
				"\t\t\t\theight: 6px;\n" +
				"\t\t\t\tborder: solid #000000;\n" +
				"\t\t\t\tborder-width: 0 2px 2px 0;\n" +
				"\t\t\t\ttransform: rotate(45deg);\n" +
				"\t\t\t}\n ";

				HTMLHeadCode += "\t\t\t." + this.Name.Text + "-checkbox input:disabled ~ ." + this.Name.Text + "_indicator:after {\n" +
				"\t\t\t\tborder-color: #7b7b7b;\n" +
				"\t\t\t}\n";

				// The indeterminate state shows a small filled square in place of the check mark.
				HTMLHeadCode += "\t\t\t." + this.Name.Text + "-checkbox input:indeterminate ~ ." + this.Name.Text + "indicatorIndeterminate {\n" +
				"\t\t\t\tposition: absolute;\n" +
				"\t\t\t\ttop: 6px;\n" +
				"\t\t\t\tleft: 7px;\n" +
				"\t\t\t\twidth: 7px;\n" +
				"\t\t\t\theight: 7px;\n" +
				"\t\t\t\tbackground:#000000;\n" +
				"\t\t\t\tborder-radius:1px;\n" +
				"\t\t\t}\n";
				
				// Closes the style element; the caller receives the whole block as one string.
				HTMLHeadCode += "\t\t</style>\n\t";

				return HTMLHeadCode;
            }
        }
        #endregion
    }
}
