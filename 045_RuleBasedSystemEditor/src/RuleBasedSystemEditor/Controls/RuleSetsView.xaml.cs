using RuleBasedSystemEditor.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaction logic for RuleSetsView.xaml
    /// </summary>
    public partial class RuleSetsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleSetsView"/> class.
        /// </summary>
        public RuleSetsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rule sets configuration dependency property. 
        /// </summary>
        public static readonly DependencyProperty RuleSetsConfigProperty = DependencyProperty.Register(
            "RuleSetsConfiguration", typeof(RuleSetsConfig), typeof(RuleSetsView), new PropertyMetadata(new RuleSetsConfig())
            );

        /// <summary>
        /// Rule sets configuration shown by the view.
        /// </summary>
        public RuleSetsConfig RuleSetsConfiguration
        {
            get
            {
                // Every view that never sets this property shares the one default RuleSetsConfig
                // created at registration, so changes made to that default show up in all such
                // views.
                return (RuleSetsConfig)GetValue(RuleSetsConfigProperty);
            }
            set
            {
                // Bindings and XAML call SetValue directly and skip this wrapper, so any logic
                // added here will not run for them. The wrapper's name must stay equal to the
                // registered name.
                SetValue(RuleSetsConfigProperty, value);
            }
        }
    }
}
