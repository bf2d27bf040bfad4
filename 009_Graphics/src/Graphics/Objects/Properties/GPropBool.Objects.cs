using System.ComponentModel;
using System.Windows;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// GPropBool members the button's action settings call: whether its row in the property
    /// grid can be edited, and the margin of that row, set when the action's type changes.
    /// </summary>
    public partial class GPropBool
    {
        private bool isEnable = true;
        private Thickness margin;

        [Browsable(false)]
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                if (isEnable != value)
                {
                    isEnable = value;
                    SetChanged(nameof(IsEnable));
                }
            }
        }

        [Browsable(false)]
        public Thickness Margin
        {
            get { return margin; }
            set
            {
                if (margin != value)
                {
                    margin = value;
                    SetChanged(nameof(Margin));
                }
            }
        }
    }
}
