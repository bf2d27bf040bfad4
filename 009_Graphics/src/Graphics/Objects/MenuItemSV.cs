using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Menu item that carries an extra brush for its selected state.
    /// </summary>
    public class MenuItemSV : MenuItem
    {
        /// <summary>
        /// Identifica la propiedad de dependencia ColorSeleccionado
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty;

        /// <summary>
        /// Establece o obtiene el Brush que se utilizará como ColorSeleccionado
        /// </summary>
        public Brush SelectedColor
        {
            get { return (Brush)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        static MenuItemSV()
        {
            // Registered once per type. Items that never set it use Transparent, so no selection
            // colour shows.
            SelectedColorProperty = DependencyProperty.Register("SelectedColor",
                typeof(Brush), typeof(MenuItemSV), new PropertyMetadata(Brushes.Transparent));
        }
    }
}
