using ConfigSuite;
using Graphics.Objects.Properties;
using ServiceCommonTypes;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using Path = System.IO.Path;


namespace Graphics.Objects
{
    /// <summary>
    /// Objet graphique symbole
    /// </summary>
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
#if false // repeat of GSymbol.cs (its ApplyChildSizing under other field names; nothing calls this one)
        //
        // Evenements internes.
        //

        private void OnChildPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            double h, w, x, y;

            if (_component == null) return;
            // These notifications carry no change to the symbol, so they neither redraw it nor
            // report a change.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            if (e.PropertyName == "Error")
            {
                return;
            }

            // Each source that affects the drawing replaces the Viewbox child with a freshly built
            // one, because the child is not updated in place.
            if (obj.Equals(symbolConfig))
            {
                ((Viewbox)contentHost).Child = getChild();
                SetChanged("Config");
            }
            else if (obj.Equals(fillBrush))
            {
                ((Viewbox)contentHost).Child = getChild();
                SetChanged("FillColor");
            }
            else if (obj.Equals(backgroundBrush))
            {
                ((Viewbox)contentHost).Child = getChild();
                SetChanged("BackgroundColor");
            }
            else if (obj == colorModeCombo)
            {
                ((Viewbox)contentHost).Child = getChild();
                // Colour mode index 0 leaves the brushes unused, so their editors are disabled.
                if (colorModeCombo.SelectedIndex == 0)
                {
                    _Brushes.IsEnabled = false;
                }
                else
                {
                    _Brushes.IsEnabled = true;
                }
                SetChanged("ColorMode");
            }
            else if (obj == flipCombo)
            {
                ((Viewbox)contentHost).Child = getChild();
                SetChanged("Flip");
            }
            else if (e.PropertyName == "SelectedIndex")
            {
                ((Viewbox)contentHost).Stretch = ToWpfStretch(stretchCombo.SelectedIndex);
                // With stretch index 1 the symbol keeps its proportions, so the size is rescaled
                // from the child's rendered size and the longer side is kept. Example: a 300x150
                // child with width 100 gives height 100*150/300 = 50.
                if (stretchCombo.SelectedIndex == 1 && ((Viewbox)contentHost).Child is FrameworkElement)
                {
                    // The flag stays set while Size is written here so these writes are treated as
                    // resizing, and it is cleared before the change is passed on.
                    IsResizingByMouse = true;
                    if (((FrameworkElement)((Viewbox)contentHost).Child).ActualWidth > ((FrameworkElement)((Viewbox)contentHost).Child).ActualHeight)
                    {
                        x = Size._Width * ((((FrameworkElement)((Viewbox)contentHost).Child).ActualHeight / ((FrameworkElement)((Viewbox)contentHost).Child).ActualWidth));
                        Size.Height.Value = Math.Round(x, 0);
                    }
                    // A child not laid out yet (both sides zero) leaves the size as it is.
                    else if (((FrameworkElement)((Viewbox)contentHost).Child).ActualHeight > 0)
                    {
                        y = Size._Height * ((((FrameworkElement)((Viewbox)contentHost).Child).ActualWidth / ((FrameworkElement)((Viewbox)contentHost).Child).ActualHeight));
                        Size.Width.Value = Math.Round(y, 0);
                    }
                    IsResizingByMouse = false;
                    base.ProcessPropertyChanged(obj, e);
                }
                SetChanged("StretchSymbol");
            }
            else if (obj == fillBrush.Expression)
            {
                // A static colour does not change the drawing when its expression changes, so the
                // child is rebuilt only for a dynamic brush.
                if (fillBrush.IsDynamic)
                {
                    ((Viewbox)contentHost).Child = getChild();
                }
                SetChanged("FillColor.Expression");
            }
            else if (obj == backgroundBrush.Expression)
            {
                if (backgroundBrush.IsDynamic)
                {
                    ((Viewbox)contentHost).Child = getChild();
                }
                SetChanged("Background.Expression");
            }
            else if (obj == Size)
            {
                // Only stretch index 1 ties width and height together, so an edit to one side
                // readjusts the other through ReajustResize.
                if (stretchCombo.SelectedIndex == 1)
                {
                    if (e.PropertyName == "Width")
                    {
                        ReajustResize(true);
                    }
                    else if (e.PropertyName == "Height")
                    {
                        ReajustResize(false);
                    }
                }
                base.ProcessPropertyChanged(obj, e);
            }
            else
            {
                base.ProcessPropertyChanged(obj, e);
            }

            // Apart from the stretch-dependent ratios above, only a new symbol file resets the
            // size.
            if (e.PropertyName != "SelectedSymbolPath") return;
            if (((Viewbox)contentHost).Child == null) return;
            if (((Viewbox)contentHost).Child is FrameworkElement)
            {
                IsResizingByMouse = true;
                // A new symbol fixes its longer side at 200 and scales the shorter one from the
                // child's declared Width and Height. Example: an 80x40 child gives 200x100.
                if (((FrameworkElement)((Viewbox)contentHost).Child).Width > ((FrameworkElement)((Viewbox)contentHost).Child).Height)
                {
                    Size.Width.Value = 200;
                    // This uses Width and Height, not ActualWidth and ActualHeight, which may
                    // still be zero for a child that has not been laid out.
                    h = Size._Width * ((((FrameworkElement)((Viewbox)contentHost).Child).Height / ((FrameworkElement)((Viewbox)contentHost).Child).Width));

                    Size.Height.Value = Math.Round(h, 0);
                }
                else
                {
                    Size.Height.Value = 200;
                    w = Size._Height * ((((FrameworkElement)((Viewbox)contentHost).Child).Width / ((FrameworkElement)((Viewbox)contentHost).Child).Height));

                    Size.Width.Value = Math.Round(w, 0);
                }
                IsResizingByMouse = false;
            }
        }
#endif

        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj.Equals(symbolConfig))
            {
                SetChanging("SymbolFile");
            }
            else if (obj == colorModeCombo)
            {
                SetChanging("ColorMode");
            }
            else if (obj == flipCombo)
            {
                SetChanging("Flip");
            }
            else if (obj == fillBrush || obj == fillBrush.Expression)
            {
                SetChanging("SymbolFillColor");
            }
            else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("SymbolBackground");
            }
            else if (e.PropertyName == "SelectedIndex")
            {
                SetChanging("StretchSymbol");
            }
            else
            {
                // Only here does the base class see the changing event; every other case is
                // reported under this object's own names.
                base.ProcessPropertyChanging(obj, e);
                return;
            }
        }
#if false // repeat of GSymbol.2.cs
        /// <summary>
        /// The brush expressions register only for changed events, so ProcessPropertyChanging sees
        /// them only when the brush itself forwards them.
        /// </summary>
        public override bool SetNotificationChange()
        {
            symbolConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
            symbolConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
            stretchCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
            stretchCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
            colorModeCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
            colorModeCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
            flipCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
            flipCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
            fillBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
            fillBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
            fillBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
            backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
            backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            fillBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            // The brushes follow this object's IsSubscribed state.
            fillBrush.SetNotificationChanges(IsSubscribed);
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            base.SetNotificationChange();
            return true;
        }
        public override Size getDefaultSize()
        {
            return new Size(100, 100);
        }
#endif
    }
}
