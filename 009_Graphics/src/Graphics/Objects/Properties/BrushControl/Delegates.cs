/*
 * Callbacks for brush selection and colour changes; the changing and changed handlers share one
 * argument shape.
 */
using System.Windows.Media;

namespace Graphics.Objects.Properties.BrushControl;

public delegate void OnSelectedBrush(Brush selectedBrush);

public delegate void SelectedColorChangedHandler(object sender, SelectedColorEventArgs e);

public delegate void SelectedColorChangingHandler(object sender, SelectedColorEventArgs e);

public delegate void SelectedItemChanged(Brush b);
