/*
 * A WPF control that shows one rules configuration, held in the RulesConfiguration dependency
 * property, inside the view of an RBSDocument taken from its DataContext. On its first Loaded
 * event it adjusts layout and rule status: advanced rule sets hide the mode controls and get a
 * fixed status for flowcharts, and other rule sets recompute their status. It then calls
 * SwitchMode with the stored view mode. It also exposes an instance compound-do event and a static
 * switch-mode event. Their Register methods first drop any subscriber with the same target method,
 * so re-registering the same method does not stack calls.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using RuleBasedSystemEditor.Properties;
using Kernel.Helpers;
using RuleBasedSystemEditor.Dialogs;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Markup;
using Kernel;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaction logic for RulesView.xaml
    /// </summary>
    public partial class RulesView : UserControl
    {

        #region Fields (8) 

        // ====================================================================================

        SolidColorBrush labelBrush;
        /// <summary>
        /// Taken from the "OperatorColor" resource; the as-cast leaves it null if that key is
        /// missing or is not a SolidColorBrush.
        /// </summary>
        SolidColorBrush HeaderBrush;
        Dictionary<string, IFact> factCache;
        BooleanToVisibilityConverter visibilityConverter;

        /// <summary>
        /// Backing delegate for CompoundDoEvent. It is per instance, so each RulesView keeps its
        /// own subscribers.
        /// </summary>
        private RulesView.CompoundDoHandler compoundDoHandler;
        /// <summary>
        /// Static backing delegate, shared by every RulesView instance. A handler registered
        /// through any view stays until it is explicitly unregistered.
        /// </summary>
        private static RulesView.RbsRuleViewSwitchModeHandler SwitchModeHandler;

        //-------------------------------------
        //  Events
        //-------------------------------------
        public event CompoundDoHandler CompoundDoEvent
        {
            // Custom accessors write straight to the private delegate, so OnCompoundDoEvent and
            // UnregisterCompoundDo can read its invocation list.
            add { compoundDoHandler += value; }
            remove { compoundDoHandler -= value; }
        }

        /// <summary>
        /// Static event: subscribing here does not tie the handler to any particular control
        /// instance.
        /// </summary>
        public static event RbsRuleViewSwitchModeHandler RbsRuleViewSwitchModeEvent
        {
            add { SwitchModeHandler += value; }
            remove { SwitchModeHandler -= value; }
        }
        // -------------------------------------

        /// <summary>
        /// The _rules config dp.
        /// </summary>
        public static readonly DependencyProperty RulesConfigProperty =
            DependencyProperty.Register(
            "RulesConfiguration",
            typeof(RuleBasedSystemEditor.Properties.RulesConfig),
            typeof(RulesView));

        /// <summary>
        /// Fully opaque (alpha 255) brush built in code rather than looked up from resources.
        /// </summary>
        private Brush DefaultBrush;

        /// <summary>
        /// Edit operator dialog window
        /// </summary>
        private EditOperatorDlg editOperatorDialog = null;

        private object sharedState;

        private bool isBusy;

        // ====================================================================================
        #endregion Fields 



        #region Constructors (1) 

        public RulesView()
        {
            DefaultBrush = new SolidColorBrush(Color.FromArgb(255, 10, 38, 71));

            // Must run before the Resources lookups below, because the XAML-defined resources only
            // exist after InitializeComponent.
            this.InitializeComponent();
            Loaded += new RoutedEventHandler(HandleLoaded);

            //---------------------------------
            labelBrush = this.Resources["WhenColor"] as SolidColorBrush;
            //---------------------------------
            HeaderBrush = this.Resources["OperatorColor"] as SolidColorBrush;
            //---------------------------------
        }

        #endregion Constructors 
        #region Properties (1) 

        // ====================================================================================
        /// <summary>
        /// Get or set the rules configuration.
        /// </summary>
        public Properties.RulesConfig RulesConfiguration
        {
            get { return (Properties.RulesConfig) GetValue(RulesConfigProperty); }
            set { SetValue(RulesConfigProperty, value); }
        }

        // ====================================================================================
        #endregion Properties 

        #region Methods (6) 

        // ====================================================================================
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching on the first call makes this setup run once, even though Loaded fires
            // again each time the control is re-added to the visual tree.
            this.Loaded -= HandleLoaded;

            // If DataContext is not an RBSView, all the status and layout work is skipped, but
            // SwitchMode below still runs.
            RBSView rbsView = this.DataContext as RBSView;
            
            if (rbsView != null)
            {
                RBSDocument doc = rbsView.Document as RBSDocument;

                if (doc != null)
                {
                    if (doc.IsAdvancedRuleSet == true)
                    {
                        bModeView.Visibility = Visibility.Collapsed;
                        lStatus.Visibility = Visibility.Collapsed;

                        // The guard avoids an out-of-range index when the grid defines only one
                        // row. Row 1 is replaced with an Auto-height row so it sizes to its
                        // content.
                        if (gRules.RowDefinitions.Count > 1)
                        {
                            gRules.RowDefinitions[1] = new RowDefinition { Height = GridLength.Auto };
                        }

                        // Status codes for a flowchart: 9 when the configuration is disabled, 8
                        // when it is enabled. Each is assigned only if the current value differs.
                        if (RulesConfiguration != null && RulesConfiguration.IsFlowchart() == true)
                        {
                            if (RulesConfiguration.IsEnabled == false)
                            {
                                if (RulesConfiguration.RuleStatus != 9)
                                    RulesConfiguration.RuleStatus = 9;
                            }
                            else if (RulesConfiguration.RuleStatus != 8)
                            {
                                RulesConfiguration.RuleStatus = 8;
                            }
                        }
                    }
                    else
                    {
                        // For non-advanced rule sets the configuration computes its own status
                        // instead of receiving a fixed code.
                        if (RulesConfiguration != null)
                        {
                            RulesConfiguration.UpdateRuleStatus();
                        }
                    }
                }
            }

            // A null configuration, or any ModeView other than 1, passes false.
            SwitchMode(RulesConfiguration != null && RulesConfiguration.ModeView == 1);
        }

        /// <summary>
        /// Updates the rule status.
        /// </summary>
        public void UpdateRuleStatus()
        {
            ///   Update rule status
            if (RulesConfiguration != null)
            {
                RulesConfiguration.UpdateRuleStatus();
            }
        }

        /// <summary>
        /// Updates the rule description.
        /// </summary>
        public void UpdateRuleDescription()
        {
            if (RulesConfiguration != null)
            {
                // The text comes from the configuration's Description, so call this after changing
                // it. Nothing happens while no configuration is set.
                blockView.UpdateRuleDescription(RulesConfiguration.Description);
            }
        }

        // ====================================================================================
        #endregion Methods 

        public void RegisterCompoundDo(CompoundDoHandler handler)
        {
            // The else branch first removes earlier subscriptions of the same method. Calling this
            // twice with one handler therefore leaves a single subscription.
            if (compoundDoHandler == null)
                CompoundDoEvent += handler;
            else
            {
                UnregisterCompoundDo(handler);
                CompoundDoEvent += handler;
            }
        }

        public void UnregisterCompoundDo(CompoundDoHandler handler)
        {
            if (compoundDoHandler != null)
            {
                // Matching is by the handler's Method alone. The loop runs once per list entry
                // whose method matches, and each match removes one occurrence of the passed
                // handler.
                var invocationList = compoundDoHandler.GetInvocationList();

                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (((CompoundDoHandler)invocationList[i]).Method == handler.Method)
                        CompoundDoEvent -= handler;
                }
            }
        }

        public void OnCompoundDoEvent(bool begin)
        {
            // The delegate is copied to a local so that a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            CompoundDoHandler handler = compoundDoHandler;

            if (handler == null)
                return;

            handler(begin);
        }

        public static void RegisterRbsRuleViewSwitchMode(RbsRuleViewSwitchModeHandler handler)
        {
            // Same replace-then-add pattern as RegisterCompoundDo, but on the static event shared
            // by all instances.
            if (SwitchModeHandler == null)
                RbsRuleViewSwitchModeEvent += handler;
            else
            {
                UnregisterRbsRuleViewSwitchMode(handler);
                RbsRuleViewSwitchModeEvent += handler;
            }
        }

        public static void UnregisterRbsRuleViewSwitchMode(RbsRuleViewSwitchModeHandler handler)
        {
            if (SwitchModeHandler != null)
            {
                var invocationList = SwitchModeHandler.GetInvocationList();

                for (int i = 0; i < invocationList.Length; i++)
                {
                    // Compares only the Method of each entry, just as UnregisterCompoundDo does,
                    // then removes the passed handler once per match.
                    if (((RbsRuleViewSwitchModeHandler)invocationList[i]).Method == handler.Method)
                        RbsRuleViewSwitchModeEvent -= handler;
                }
            }
        }
    }
}
