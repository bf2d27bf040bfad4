using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// A dynamic colour row a brush can mark as the chosen one (GPropBrush falls back on the Selected row
    /// when no value matches); declared nowhere in the first commit, written from that caller.
    /// </summary>
    public class GColColumns : DynamicColorColumns
    {
        public bool Selected { get; set; }
    }
}
