namespace Graphics.Objects
{
    using ConfigSuite;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // At runtime the change is posted to the UI thread and handled later. If there is no
            // dispatcher, the change is dropped.
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                var dispatcher = DispatcherObject;
                if (dispatcher == null)
                    return;

                dispatcher.BeginInvoke(new Action(() =>
                {
                    ApplyChildSizing(obj, e);
                }));
            }
            else
                ApplyChildSizing(obj, e);
        }

        private void ApplyChildSizing(object obj, PropertyChangedEventArgs e)
        {
            if (_component == null)
                return;

            // These notifications never cause a redraw or an undo mark.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (e.PropertyName == "Error")
                return;

            // The branches are tested in order, and only the first match runs. Any other source
            // that raises "SelectedIndex" falls through to the stretch branch.
            if (obj.Equals(symbolConfig))
            {
                ((Viewbox)symbolViewbox).Child = getChild();

                SetChanged("Config");
            }
            else if (obj.Equals(fillBrush))
            {
                ((Viewbox)symbolViewbox).Child = getChild();

                SetChanged("FillColor");
            }
            else if (obj.Equals(backgroundBrush))
            {
                ((Viewbox)symbolViewbox).Child = getChild();

                SetChanged("BackgroundColor");
            }
            else if (obj == colorMode)
            {
                ((Viewbox)symbolViewbox).Child = getChild();

                // Index 0 disables the brush controls, and any other index enables them.
                if (colorMode.SelectedIndex == 0)
                    _Brushes.IsEnabled = false;
                else
                    _Brushes.IsEnabled = true;

                SetChanged("ColorMode");
            }
            else if (obj == flipCombo)
            {
                ((Viewbox)symbolViewbox).Child = getChild();

                SetChanged("Flip");
            }
            else if (e.PropertyName == "SelectedIndex")
            {
                ((Viewbox)symbolViewbox).Stretch = GetStretchFromIndex(stretchSymbolCombo.SelectedIndex);

                // Index 1 keeps the proportions. The shorter side is rebuilt from the longer one.
                // For example, a width of 300 with a child of 400x100 gives a height of 75.
                if (stretchSymbolCombo.SelectedIndex == 1 && ((Viewbox)symbolViewbox).Child is FrameworkElement child)
                {
                    IsResizingByMouse = true;

                    // With equal sides, the width is rebuilt from the height.
                    if (child.ActualWidth > child.ActualHeight)
                    {
                        double height = Size._Width * (child.ActualHeight / child.ActualWidth);

                        Size.Height.Value = Math.Round(height, 0);
                    }
                    else if (child.ActualHeight > 0)
                    {
                        double width = Size._Height * (child.ActualWidth / child.ActualHeight);

                        Size.Width.Value = Math.Round(width, 0);
                    }

                    IsResizingByMouse = false;
                    base.ProcessPropertyChanged(obj, e);
                }

                SetChanged("StretchSymbol");
            }
            else if (obj == fillBrush.Expression)
            {
                // The redraw happens only for dynamic brushes, but the undo mark is always set.
                if (fillBrush.IsDynamic)
                    ((Viewbox)symbolViewbox).Child = getChild();

                SetChanged("FillColor.Expression");
            }
            else if (obj == backgroundBrush.Expression)
            {
                if (backgroundBrush.IsDynamic)
                    ((Viewbox)symbolViewbox).Child = getChild();

                SetChanged("Background.Expression");
            }
            else if (obj == Size && stretchSymbolCombo.SelectedIndex == 1)
            {
                if (e.PropertyName == "Width")
                {
                    ReajustResize(true);
                }
                else if (e.PropertyName == "Height")
                {
                    ReajustResize(false);
                }

                base.ProcessPropertyChanged(obj, e);
            }
            else 
                base.ProcessPropertyChanged(obj, e);

            // This runs after the branches above. A newly chosen symbol gets 200 on its longer
            // side, and the other side keeps the ratio. For example, 400x100 becomes 200x50.
            if (e.PropertyName == "SelectedSymbolPath" && ((Viewbox)symbolViewbox).Child is FrameworkElement symbol)
            {
                IsResizingByMouse = true;

                if (symbol.Width > symbol.Height)
                {
                    Size.Width.Value = 200;

                    double height = Size._Width * (symbol.Height / symbol.Width);

                    Size.Height.Value = Math.Round(height, 0);
                }
                else
                {
                    Size.Height.Value = 200;

                    double width = Size._Height * (symbol.Width / symbol.Height);

                    Size.Width.Value = Math.Round(width, 0);
                }

                IsResizingByMouse = false;
            }
        }

#if false // repeat of GSymbol.9.cs
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // Expression changes share the undo key of their brush.
            if (obj == (object)flipCombo)
                base.SetChanging("Flip");
            else if (obj.Equals(symbolConfig))
                base.SetChanging("SymbolFile");
            else if (obj == (object)fillBrush)
                base.SetChanging("SymbolFillColor");
            else if (obj == (object)fillBrush.Expression)
                base.SetChanging("SymbolFillColor");
            else if (obj == (object)backgroundBrush)
                base.SetChanging("SymbolBackground");
            else if (obj == (object)backgroundBrush.Expression)
                base.SetChanging("SymbolBackground");
            else if (obj == (object)colorMode)
                base.SetChanging("ColorMode");
            else if (e.PropertyName == "SelectedIndex")
                base.SetChanging("StretchSymbol");
            else
                base.ProcessPropertyChanging(obj, e);
        }
#endif
    }
}
