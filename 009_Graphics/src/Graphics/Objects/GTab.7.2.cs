/*
 * Wires the tab's sub-properties (three brushes with their expressions, tab configuration,
 * orientation, scroll flags, corner radius, format, spacing and cache) into the control's change
 * notifications, and maps each changing object to a property name. SetNotificationChange registers
 * ProcessPropertyChanged on them unless the application is being validated. It registers
 * ProcessPropertyChanging on only spacing and format when subscribed or at runtime, and on all of
 * them otherwise. ProcessPropertyChanging translates the sender into a name passed to SetChanging,
 * falling back to the base class. UpdateLanguageExpression adds column header texts to the
 * language dictionary before the base update runs.
 */
using System.ComponentModel;
using ConfigSuite;
using Kernel.Helpers;
using Kernel.Logic;

namespace Graphics.Objects
{
    public partial class GTab
    {
        #region Replacement Helper

        /// <summary>
        /// The senders are compared as objects, so each test is a reference match. The brush tests
        /// come before the generic GExpr test, so a brush's own Expression reports the brush name
        /// rather than TItemExpression. IsVisible and IsEnabled are excluded from the GExpr test
        /// and fall through to the base handler.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == TabConfig)
                SetChanging("TabConfig");
            else if (obj == orientationCombo)
                SetChanging("TOrientation");
            else if (obj == m_bHorizontalScroll)
                SetChanging("THorizontalScroll");
            else if (obj == m_bVerticalScroll)
                SetChanging("TVerticalScroll");
            else if (obj == foregroundBrush || obj == foregroundBrush.Expression)
                SetChanging("GTabForeground");
            else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
                SetChanging("GTabBackground");
            else if (obj == backgroundHeaderBrush || obj == backgroundHeaderBrush.Expression)
                SetChanging("GTabBackgroundHeader");
            else if (obj is GExpr && obj != IsVisible && obj != IsEnabled)
                SetChanging("TItemExpression");
            else if (obj == cornerRadius)
                SetChanging("GTabCornerRadius");
            else if (obj == format)
                SetChanging("GTabFormat");
            else if (obj == Spacing2)
                SetChanging("GTabSpacing");
            else if (obj == cacheProp)
                SetChanging("GTabCache");
            else 
                base.ProcessPropertyChanging(obj, e);
        }

        #endregion 

        #region Notifications

        public override bool SetNotificationChange()
        {
            // The base registrations run first, and the result of the base call is ignored.
            base.SetNotificationChange();

            if (!LogicalCompiler.ValidatingApplication)
            {
                foregroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foregroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundHeaderBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundHeaderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // The cache property's notifications are enabled unconditionally, unlike the
                // brushes and tab configuration below, which follow IsSubscribed.
                cacheProp.SetNotificationChanges(true);

                cacheProp.RegisterOnPropertyChanged(ProcessPropertyChanged);
                tabConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
                orientationCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_bHorizontalScroll.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_bVerticalScroll.RegisterOnPropertyChanged(ProcessPropertyChanged);
                cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);
                Spacing2.RegisterOnPropertyChanged(ProcessPropertyChanged);
                format.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            // These four calls run in every mode, including validation.
            foregroundBrush.SetNotificationChanges(IsSubscribed);
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            backgroundHeaderBrush.SetNotificationChanges(IsSubscribed);
            tabConfig.SetNotificationChanges(IsSubscribed);

            // In this branch only Spacing2 and format get the changing handler. The foreground and
            // background AcceptExpression handlers are removed before the unconditional
            // registration further down.
            if (base.IsSubscribed || RuntimeConfiguration.Program.IsRuntime)
            {
                foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);

                Spacing2.RegisterOnPropertyChanging(ProcessPropertyChanging);
                format.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
            else if (!LogicalCompiler.ValidatingApplication)
            {
                foregroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                foregroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                backgroundHeaderBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                backgroundHeaderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                cacheProp.RegisterOnPropertyChanging(ProcessPropertyChanging);
                tabConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                orientationCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bHorizontalScroll.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bVerticalScroll.RegisterOnPropertyChanging(ProcessPropertyChanging);
                cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Spacing2.RegisterOnPropertyChanging(ProcessPropertyChanging);
                format.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // This runs in every branch, so both expressions end with AcceptExpression registered.
            // The header brush's expression is never given this handler.
            foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

            // The method returns true on every path.
            return true;
        }

        public override void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                 // Headers whose PHeader is null are skipped, so only existing header texts enter
                 // the dictionary.
                 foreach (var item in tabConfig.ColumnsFields)
                 {
                     if (item.PHeader != null)
                        LanguageHelper.UpdateLanguageDictionary(item.PHeader.Text);
                 }
            }
            // The base update runs whether or not language support is enabled.
            base.UpdateLanguageExpression();
        }

        #endregion 
     
    }
}
