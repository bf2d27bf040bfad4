/*
 * Maps change events from the check box's sub-properties (foreground, background and optional
 * selection-border brushes, tag, font, text expression, e-sign settings, decimals, three-state
 * flag) to named changing keys. SetNotificationChange registers the same pair of handlers on each
 * sub-property, and ProcessPropertyChanging then finds the source by reference. Expression-level
 * hooks are added only while LogicalCompiler.ValidatingApplication is true. Clone deep-copies each
 * sub-property, and GetPreviewObject reaches into the rendered WPF content.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Constants;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Types;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable,
            INumberOfDecimals, IEventHandler, IScriptSetText
    {
        /// <summary>
        /// Tests the sender against each field in order, and the first match sets its key. A sender
        /// that matches no field goes to the base class, which handles the shared properties.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // A change inside a brush's Expression reports the same key as the brush itself.
            // Expression handlers are registered only while validating the application.
            if (obj == foregroundBrush || obj == foregroundBrush.Expression)
            {
                SetChanging("CBForeground");
            }
            else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("CBBackground");
            }
            else if (selectionBorderBrush != null && (obj == selectionBorderBrush || obj == selectionBorderBrush.Expression))
            {
                SetChanging("CBSelectionBorder");
            }
            else if (obj == expressionTag)
            {
                SetChanging("CBTag");
            }
            else if (obj == formatFont)
            {
                SetChanging("CBFormat");
            }
            else if (obj == textExpression)
            {
                SetChanging("CBText");
            }
            else if (obj == esignConfig)
            {
                SetChanging("CBEsign");
            }
            else if (obj == numberOfDecimals)
                SetChanging("INumberOfDecimals");
            else if (obj == threeStateFlag)
            {
                SetChanging("IsThreeState");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }

        /// <summary>
        /// The base registration runs first. Each brush then gets the current IsSubscribed state
        /// before the handlers are attached to it.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            foregroundBrush.SetNotificationChanges(IsSubscribed);
            backgroundBrush.SetNotificationChanges(IsSubscribed);

            if(selectionBorderBrush != null)
            {
                selectionBorderBrush.SetNotificationChanges(IsSubscribed);

                selectionBorderBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                selectionBorderBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // Expression handlers are only attached in validation mode, so outside it a change
                // inside a brush expression never reaches ProcessPropertyChanging.
                if (LogicalCompiler.ValidatingApplication)
                {
                    selectionBorderBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectionBorderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectionBorderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }
            }

            foregroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
            foregroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);

            if (LogicalCompiler.ValidatingApplication)
            {
                foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                foregroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                foregroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
            backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);

            if (LogicalCompiler.ValidatingApplication)
            {
                backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            expressionTag.RegisterOnPropertyChanging(ProcessPropertyChanging);
            expressionTag.RegisterOnPropertyChanged(ProcessPropertyChanged);

            textExpression.RegisterOnPropertyChanging(ProcessPropertyChanging);
            textExpression.RegisterOnPropertyChanged(ProcessPropertyChanged);

            if (LogicalCompiler.ValidatingApplication)
            {
                textExpression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            formatFont.RegisterOnPropertyChanging(ProcessPropertyChanging);
            formatFont.RegisterOnPropertyChanged(ProcessPropertyChanged);

            threeStateFlag.RegisterOnPropertyChanging(ProcessPropertyChanging);
            threeStateFlag.RegisterOnPropertyChanged(ProcessPropertyChanged);

            esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
            esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);

            numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
            numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);

            // In the editor, as opposed to runtime, the text expression's accept handler added
            // above is removed again. In validation mode that handler therefore stays only at
            // runtime, and here the tag gets a source for the screen's tag list.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                if (LogicalCompiler.ValidatingApplication)
                {
                    textExpression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                }

                expressionTag.RegisterScreenTag(GetScreenTags);
            }

            return true;
        }

        private DictionaryOfScreenTags GetScreenTags()
        {
            // A check box outside any document gets an empty dictionary, so the tag never receives
            // null.
            return (ParentDocument != null) ? ParentDocument.ScreenTags : new DictionaryOfScreenTags();
        }

        /// <summary>
        /// Each sub-property is cloned so the copy shares no editable state with the original. A
        /// null SelectionBorder stays null through ?.
        /// </summary>
        public override object Clone()
        {
            GCheckBox p = (GCheckBox)base.Clone();
            p.Expression = Expression.Clone() as GExpr;
            p.Format = Format.Clone() as GFont;
            p.Tag = Tag.Clone() as GPropEditTag;
            p.IsThreeState = IsThreeState.Clone() as GPropBool;
            p.Esign = Esign.Clone() as GEsignConfig;
            p.Background = Background.Clone() as GPropBrush;
            p.Foreground = Foreground.Clone() as GPropBrush;
            p.SelectionBorder = SelectionBorder?.Clone() as GPropBrush;
            p.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
            return p;
        }
        /// <summary>
        /// Fixed key identifying this object type.
        /// </summary>
        public override string getIndex()
        {
            return "checkbox";
        }

        public CheckBox GetPreviewObject()
        {
            // Expects the content component to be a Panel whose first child is the preview
            // CheckBox. The result is null when the component is null or that child is not a
            // CheckBox.
            return (((Panel)ContentControlComponent)?.Children[0]) as CheckBox;
        }

        [Browsable(false)]
        public bool NeedCheckDecimals
        {
            // The only false case is an expression that starts with the tag prefix. Both the
            // dynamic-prefix branch and the fall-through return true, so every other expression
            // needs its decimals checked.
            get 
            {
                if (Expression.Expr.StartsWith(GraphicsConstants.getEXPRSTART()[GraphicsConstants.TAG.ToString()]))
                {
                    return false;
                }

                if (Expression.Expr.StartsWith(GraphicsConstants.getEXPRSTART()[GraphicsConstants.DYNAMIC.ToString()]))
                {
                    return true;
                }

                return true;
            }
        }
    }
}
