namespace Graphics.Objects.Properties
{
    /// <summary>
    /// GPropEditTag members the objects' web export calls (GCheckBox) and no piece declares.
    /// </summary>
    public partial class GPropEditTag
    {
        /// <summary>
        /// True when no tag is set.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Expr); }
        }
    }
}
