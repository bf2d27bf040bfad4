// Stands in for the AutoCompleteBox assembly (WPF Toolkit kind): the arguments of the Populating
// event, raised when the box is about to look for suggestions.
namespace System.Windows.Controls
{
    public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);

    public class PopulatingEventArgs : RoutedEventArgs
    {
        public PopulatingEventArgs(string parameter)
        {
            Parameter = parameter;
        }

        public PopulatingEventArgs(string parameter, RoutedEvent routedEvent) : base(routedEvent)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// The text the suggestions are looked for.
        /// </summary>
        public string Parameter { get; private set; }

        /// <summary>
        /// Set by a handler that fills ItemsSource itself and then calls PopulateComplete.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
