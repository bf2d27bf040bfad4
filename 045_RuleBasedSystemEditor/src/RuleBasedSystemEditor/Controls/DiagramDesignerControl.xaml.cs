/*
 * Code-behind for a WPF user control that holds a designer canvas, a strip of stencil toolboxes
 * and a label that cycles through tips. Callers build the strip one column at a time with
 * CreateColumnsDefinition, CreateFlowChartStencils and CreateGridEmptySpace. They then add, rename
 * or delete single stencils, and each of those calls finds its target through RemoveGridItem,
 * which matches the panel tag and the item's displayed text. Key, command, diagram, connection and
 * zoom requests go to the canvas, and mouse-wheel events go to the enclosing RBSView.
 * UpdateDocument sets the flowchart flag, which later picks the description prefix and the stencil
 * column widths.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using RuleBasedSystemEditor.DiagramDesigner;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Objects;
using RuleBasedSystemEditor.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Action = RuleBasedSystemEditor.Properties.Action;
using Path = System.Windows.Shapes.Path;

namespace RuleBasedSystemEditor.Controls;

/// <summary>
/// Interaction logic for DiagramDesignerControl.xaml
/// </summary>
public partial class DiagramDesignerControl : UserControl, IDisposable
{
    #region Private Members

    /// <summary>
    /// Timer used to display tips
    /// </summary>
    private DispatcherTimer? _tipsTimer;

    /// <summary>
    /// Tip List
    /// </summary>
    private List<string>? _tips;

    /// <summary>
    /// Indicates the current tip
    /// </summary>
    private int _currentIndex = 0;

    /// <summary>
    /// Set once by Dispose(bool) so that a second Dispose call does nothing.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Indicates that the rule editor is opened for flowchart mode.
    /// </summary>
    private bool _isFlowchart;

    #endregion

    #region Public Constants

    /// <summary>
    /// Rules brush color
    /// </summary>
    public static readonly Brush RulesBrush = Brushes.CadetBlue;

    /// <summary>
    /// Conditionals brush color
    /// </summary>
    public static readonly Brush ConditionalBrush = Brushes.Thistle;

    /// <summary>
    /// Logical operators brush color
    /// </summary>
    public static readonly Brush LogicalOperatorsBrush = Brushes.Khaki;

    /// <summary>
    /// Actions brush color
    /// </summary>
    public static readonly Brush ActionsBrush = Brushes.LightGreen;

    /// <summary>
    /// Goal brush color
    /// </summary>
    public static readonly Brush GoalBrush = Brushes.Tomato;

    /// <summary>
    /// Holds the clamped control width when Control_SizeChanged finds too few stencil columns to
    /// resize; it is not updated otherwise.
    /// </summary>
    public double? UserControlWidth = null;

    #endregion

    #region Constructors

    /// <summary>
    /// Main Constructor
    /// </summary>
    public DiagramDesignerControl()
    {
        // Starts at 1 because InitTips already shows tip 0, so the first timer tick shows tip 1.
        _currentIndex = 1;

        InitializeComponent();
        // These handlers are removed again in Dispose(bool); the canvas handlers must come off
        // before the canvas reference is cleared there.
        designerCanvas.MouseWheel += DesignerCanvas_MouseWheel;
        PreviewKeyDown += Canvas_PreviewKeyDown;
        designerCanvas.SizeChanged += Canvas_SizeChanged;
    }

    /// <summary>
    /// Pins the canvas to an explicit size and reports that size to the RBSView set as DataContext;
    /// nothing happens for any other DataContext.
    /// </summary>
    private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (DataContext is RBSView rbsView)
        {
            // Once the canvas is loaded, its measured size becomes the fixed size.
            // IsUpdatingCanvasSize is raised only for the length of the UpdateCanvasSize call.
            if (designerCanvas.IsLoaded)
            {
                designerCanvas.Height = designerCanvas.ActualHeight;
                designerCanvas.Width = designerCanvas.ActualWidth;
                rbsView.IsUpdatingCanvasSize = true;
                rbsView.UpdateCanvasSize(e.NewSize);
                rbsView.IsUpdatingCanvasSize = false;
            }
            else if (rbsView.RbsDocument is not null)
            {
                // Before loading, a size stored in the document wins; no size is reported back in
                // that case because it already comes from the document.
                if (rbsView.RbsDocument.Size != null)
                {
                    designerCanvas.Height = rbsView.RbsDocument.Size.Value.Height;
                    designerCanvas.Width = rbsView.RbsDocument.Size.Value.Width;
                }
                else
                {
                    Size minCanvasSize = designerCanvas.GetCanvasMinSize();
                    // The canvas minimum is raised to at least 800 by 400, e.g. a minimum of
                    // 500x600 gives 800x600, and that size is pushed into the view.
                    Size canvasSize = new Size(Math.Max(minCanvasSize.Width, 800), Math.Max(minCanvasSize.Height, 400));
                    designerCanvas.Width = canvasSize.Width;
                    designerCanvas.Height = canvasSize.Height;
                    rbsView.IsUpdatingCanvasSize = true;
                    rbsView.UpdateCanvasSize(canvasSize);
                    rbsView.IsUpdatingCanvasSize = false;
                }
            }
        }
    }

    #endregion

    #region Event Handlers

    private void DesignerCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The wheel is handled by the nearest RBSView ancestor in the visual tree, not by
        // DataContext; with no such ancestor the event is ignored.
        RBSView? rbsView = WPFHelpers.WPFHelper.GetVisualParent<RBSView>(this);
        if (rbsView is not null)
        {
            rbsView.ExecuteMouseWheel(e);
        }
    }

    /// <summary>
    /// PreviewKeyDown tunnels, so the canvas sees keys before child elements of this control handle
    /// them.
    /// </summary>
    private void Canvas_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        ExecuteKeyDown(e);
    }

    public void ExecuteKeyDown(KeyEventArgs e)
    {
        // A local copy is taken because Dispose sets designerCanvas to null; after disposal these
        // forwarding calls do nothing.
        DesignerCanvas? canvas = designerCanvas;
        if (canvas is not null)
        {
            canvas.ExecuteKeyDown(e);
        }
    }

    public void ExecuteCommand(string command)
    {
        DesignerCanvas? canvas = designerCanvas;
        if (canvas is not null)
        {
            canvas.ExecuteCommand(command);
        }
    }

    /// <summary>
    /// Each call appends one column; the stencil panels and empty spaces added later take their
    /// column from their child position, so columns must be created to match.
    /// </summary>
    public void CreateColumnsDefinition(GridLength width)
    {
        gFlowChartStencils.ColumnDefinitions.Add(new ColumnDefinition() { Width = width });
    }

    /// <summary>
    /// Builds one titled stencil group: a colored label beside a horizontally scrolling toolbox
    /// with one draggable item per name. The group is placed in the next column. Every item's Tag
    /// is the diagram type.
    /// </summary>
    public void CreateFlowChartStencils(string title, List<string> stencies, DiagramTypesEnum type, double width, bool isDecision)
    {
        // Unlisted types, conditionals included, fall back to ConditionalBrush.
        Brush brush;
        switch (type)
        {
            case DiagramTypesEnum.Rules:
            {
                brush = RulesBrush;
                break;
            }
            case DiagramTypesEnum.LogicalOperators:
            {
                brush = LogicalOperatorsBrush;
                break;
            }
            case DiagramTypesEnum.Actions:
            {
                brush = ActionsBrush;
                break;
            }
            case DiagramTypesEnum.Goals:
            {
                brush = GoalBrush;
                break;
            }
            default:
            {
                brush = ConditionalBrush;
                break;
            }
        }

        // The panel Tag holds the title, and RemoveGridItem later compares it with
        // type.ToString(), so later lookups find this group only if the title equals the enum
        // name.
        StackPanel stackPanel = new()
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(5),
            Background = Brushes.White,
            Tag = title
        };
        Label label = new()
        {
            Content = title,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Background = brush,
            Foreground = Brushes.Black,
            FontWeight = FontWeights.Bold,
            MinWidth = width,
            Height = 25
        };
        ScrollViewer scrollViewer = new()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Visible,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            MinWidth = width,
        };
        // Decision items use half the item width, 60 instead of 120, to fit the diamond shape.
        Toolbox toolbox = new()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Height = 40,
            ItemSize = isDecision ? new Size(60, 30) : new Size(120, 30)
        };
        scrollViewer.Content = toolbox;
        //Add a draggable item to the stack panel for all of the stencies
        foreach (string name in stencies)
        {
            string content = name;
            string? tip = null;
            // Only the "Rules" group splits entries at the first colon, e.g. "R1:Checks pressure"
            // gives content "R1" and tip "Checks pressure". A colon at position 0 or no colon
            // leaves the whole string as content.
            if (title == "Rules")
            {
                int index = name.IndexOf(":");
                if (index > 0)
                {
                    content = name.Substring(0, index);
                    tip = name.Substring(index + 1);
                }
            }
            Grid grid = CreateToolItem(content, brush, isDecision, tip);
            grid.Tag = type;
            toolbox.Items.Add(grid);
        }
        stackPanel.Children.Add(label);
        stackPanel.Children.Add(scrollViewer);
        gFlowChartStencils.Children.Add(stackPanel);
        // The column is the panel's position among the grid children, so with one empty space
        // already added the second panel lands in column 2.
        Grid.SetColumn(stackPanel, gFlowChartStencils.Children.Count - 1);
    }

    /// <summary>
    /// Builds a shape with centered text. Both the grid and the text are hidden from hit testing,
    /// so mouse input falls through them to the toolbox item that hosts the grid.
    /// </summary>
    private Grid CreateToolItem(string name, Brush brush, bool isDecision, string? tip = null)
    {
        Grid grid = new()
        {
            Background = Brushes.White,
            IsHitTestVisible = false
        };
        Path path = new();
        // FindResource throws when the key is missing; the null check only covers a resource that
        // is not a Style.
        if (isDecision)
        {
            //Add the shape for the logical operators as a diamond
            Style? style = FindResource("Decision") as Style;
            if (style is not null)
            {
                path.Style = style;
            }
        }
        else
        {
            //Add the shape for the other items as an Oval
            Style? style = FindResource("Process") as Style;
            if (style is not null)
            {
                path.Style = style;
            }
        }
        // Fill and Stroke are set as local values after the style, so they override whatever the
        // style sets.
        path.Fill = brush;
        path.Stroke = brush;
        // The visible text and tooltip show the tip when one is given. Tag always keeps the short
        // name, so the name survives when the tip is displayed.
        TextBlock textBlock = new()
        {
            Text = (string.IsNullOrEmpty(tip) ? name : tip),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = isDecision ? 8 : 10,
            Padding = new Thickness(2),
            TextWrapping = TextWrapping.Wrap,
            ToolTip = (string.IsNullOrEmpty(tip) ? name : tip),
            Tag = name,
            IsHitTestVisible = false
        };
        grid.Children.Add(path);
        grid.Children.Add(textBlock);
        return grid;
    }

    /// <summary>
    /// Adds a new rule in the rule stencil container
    /// </summary>
    /// <param name="name"></param>
    /// <param name="type"></param>
    public void AddStencils(string name, DiagramTypesEnum type)
    {
        // Here RemoveGridItem is used only to find the toolbox for this type. An item is added
        // even when one with the same text exists, and it always gets RulesBrush whatever the
        // type.
        Toolbox? toolbox = null;
        Grid? grid = null;
        RemoveGridItem(name, type.ToString(), ref toolbox, ref grid);
        //Add the stencil to the toolbox of its type
        if (toolbox is not null)
        {
            grid = CreateToolItem(name, RulesBrush, false);
            grid.Tag = type;
            toolbox.Items.Add(grid);
        }
    }

    /// <summary>
    /// Deletes a toolbox item
    /// </summary>
    /// <param name="name"></param>
    /// <param name="type"></param>
    public void DeleteStencils(string name, DiagramTypesEnum type)
    {
        Grid? grid = null;
        Toolbox? toolbox = null;
        RemoveGridItem(name, type.ToString(), ref toolbox, ref grid);
        // Nothing is removed unless both the group and an item whose displayed text equals name
        // were found.
        if (toolbox is not null && grid is not null)
        {
            toolbox.Items.Remove(grid);
        }
    }

    public void RenameStencils(string oldName, string newName, DiagramTypesEnum type)
    {
        Toolbox? toolbox = null;
        TextBlock? textBlock = null;
        Grid? grid = null;
        // Renaming changes the first TextBlock the helper finds in the item's visual tree,
        // updating both its text and its Tag.
        RemoveGridItem(oldName, type.ToString(), ref toolbox, ref grid);
        if (toolbox is not null && grid is not null)
        {
            textBlock = WPFHelpers.WPFHelper.FindVisualChild<TextBlock>(grid);
        }
        if (textBlock is not null)
        {
            textBlock.Text = newName;
            textBlock.Tag = newName;
        }
    }

    /// <summary>
    /// Finds items without removing anything. It sets toolbox to the matching group's toolbox and
    /// grid to an item whose TextBlock text equals name. Both out values stay null when name or tag
    /// is empty or no group matches.
    /// </summary>
    private void RemoveGridItem(string name, string tag, ref Toolbox? toolbox, ref Grid? grid)
    {
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(tag))
        {
            return;
        }
        //Loop through the stencil children until the rule group with the specific tag is found
        foreach (object obj in gFlowChartStencils.Children)
        {
            StackPanel? panel = obj as StackPanel;
            // Non-StackPanel children, such as the empty-space labels, give null here and are
            // skipped.
            if (panel?.Tag?.ToString() == tag)
            {
                foreach (object child in panel.Children)
                {
                    if (child is ScrollViewer sv)
                    {
                        Toolbox? box = sv.Content as Toolbox;
                        if (box is not null)
                        {
                            toolbox = box;
                            //Loop through the rules toolbox until the rule is found
                            foreach (object item in toolbox.Items)
                            {
                                if (item is Grid group)
                                {
                                    foreach (object child2 in group.Children)
                                    {
                                        if (child2 is TextBlock textBlock)
                                        {
                                            // The match is on displayed text, so an item created
                                            // with a tip must be looked up by its tip rather than
                                            // by its name.
                                            if (textBlock.Text == name)
                                            {
                                                grid = group;
                                                // This break leaves only the TextBlock loop, and the
                                                // scan over toolbox items goes on, so if several
                                                // items share the text, the last one is kept.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Scanning stops after the first group that produced an item. A matching group
                // without such an item still sets toolbox, but later groups with the same tag keep
                // being checked.
                if (grid is not null)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Creates an empty space in the tool box grid for the stencils. This is to create an empty space between columns
    /// </summary>
    public void CreateGridEmptySpace()
    {
        // Each spacer takes a column of its own, 5 wide, colored like the strip background so it
        // reads as a gap.
        Label emptyspace = new()
        {
            Width = 5,
            VerticalAlignment = VerticalAlignment.Stretch,
            Background = gFlowChartStencils.Background
        };
        gFlowChartStencils.Children.Add(emptyspace);
        Grid.SetColumn(emptyspace, gFlowChartStencils.Children.Count - 1);
    }

    /// <summary>
    /// Refreshes the flowchart designer 
    /// </summary>
    /// <param name="doc"></param>
    public void UpdateDocument(RBSDocument doc)
    {
        if (designerCanvas is not null)
        {
            if (doc is null)
            {
                return;
            }
            // The flag is stored before the canvas is updated; it later drives
            // UpdateRuleDescription and the column layout in Control_SizeChanged.
            _isFlowchart = doc.IsAdvancedRuleSet;
            designerCanvas.UpdateDocument(doc);
        }
    }

    /// <summary>
    /// Initializes the tip queue
    /// </summary>
    /// <param name="tips"></param>
    public void InitTips(List<string> tips)
    {
        // The list is kept by reference, not copied, so Dispose clearing it also empties the
        // caller's list.
        _tips = tips;
        if (_tips is not null && _tips.Count > 0)
        {
            lTips.Content = _tips[0];
            // Create a timer to display the tips
            _tipsTimer = new DispatcherTimer();
            _tipsTimer.Tick += tTipsTimer_Tick;
            // The timer is created only when there are tips. Each tick advances one tip every 30
            // seconds.
            _tipsTimer.Interval = TimeSpan.FromSeconds(30);
            _tipsTimer.Start();
        }
    }

    /// <summary>
    /// Updates the rule description of the current rule
    /// </summary>
    /// <param name="description"></param>
    public void UpdateRuleDescription(string description)
    {
        // The description is appended straight after a localized prefix chosen by the flowchart
        // flag set in UpdateDocument.
        lRuleDescription.Content = (_isFlowchart ? StringTable.Rbs_FlowchartDescription : StringTable.Rbs_RuleDescription) + description;
    }

    public void ClearDiagram()
    {
        DesignerCanvas? canvas = designerCanvas;
        if (canvas is not null)
        {
            canvas.ClearDiagram();
        }
    }

    /// <summary>
    /// Picks a color by item type, builds the same visual used for stencils from the item's block
    /// label, and hands both to the canvas. A null item is ignored.
    /// </summary>
    public void LoadItem(IDiagramItem item)
    {
        Brush brush;
        if (item is not null)
        {
            switch (item)
            {
                case RuleExpression:
                {
                    brush = ConditionalBrush;
                    break;
                }
                case Action:
                {
                    brush = ActionsBrush;
                    break;
                }

                case LogicalOperator:
                {
                    brush = LogicalOperatorsBrush;
                    break;
                }
                case Goal:
                {
                    brush = GoalBrush;
                    break;
                }
                default:
                {
                    // Flowchart rules get RulesBrush and a freshly read description from the
                    // document folder before their visual is built. Any other unmatched type gets
                    // a white shape.
                    if (item is FlowchartRule rule)
                    {
                        brush = RulesBrush;
                        // update the rule description
                        rule.RuleDescription = RbsHelper.GetRuleDescrition(rule.RuleName, designerCanvas.GetDocFolder());
                        break;
                    }
                    brush = Brushes.White;
                    break;
                }
            }
        }
        else
        {
            return;
        }
        // Only logical operators are drawn as decisions, using the diamond style and the smaller
        // font.
        bool isDecision = false;
        if (item is LogicalOperator)
        {
            isDecision = true;
        }
        designerCanvas?.LoadItem(item, CreateToolItem(item.GetBlockLabel(), brush, isDecision));
    }

    public void CreateConnection(Guid connectionId, Guid sourceId, Guid sinkId,
                                     string? sourceConnectorName,
                                     string? sinkConnectorName,
                                     string? connectionValue)
    {
        DesignerCanvas? canvas = designerCanvas;
        if (canvas is not null)
        {
            canvas.CreateConnection(connectionId, sourceId, sinkId,
                                        sourceConnectorName,
                                        sinkConnectorName,
                                        connectionValue);
        }
    }

    public Point GetPosition(DragEventArgs e)
    {
        if (designerCanvas is not null)
        {
            Point pt = designerCanvas.GetPosition(e);
            // The canvas point is shifted down by the header height, e.g. a canvas point (10, 20)
            // under a 30-high header becomes (10, 50). Without a canvas the result is (0, 0).
            pt.Y += gHeader.ActualHeight;
            return pt;
        }
        return new Point();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Handles the SizeChanged event of the control; update the size of each column in the diagram stencil container
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
    private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Resizes the first and last stretchable stencil columns to share the control width.
        // Widths below the mode minimum (650 for flowchart, 850 otherwise) are raised to that
        // minimum.
        if (e is null)
        {
            return;
        }
        double minWidth = _isFlowchart ? 650.0 : 850.0;
        // Check the column count
        int minColCount = _isFlowchart ? 6 : 4;
        double width = Math.Max(minWidth, e.NewSize.Width);
        // Until more columns exist than the mode's count (6 for flowchart, 4 otherwise), the width
        // is only recorded and no column is changed.
        if (gFlowChartStencils is null || gFlowChartStencils.ColumnDefinitions.Count <= minColCount)
        {
            UserControlWidth = width;
            return;
        }
        if (_isFlowchart)
        {
            // Columns 0, 1 and 5 split the width less 280, e.g. width 1000 gives (1000 - 280) / 3
            // = 240 each.
            gFlowChartStencils.ColumnDefinitions[0].Width = new GridLength((width - 280) / 3);
            gFlowChartStencils.ColumnDefinitions[1].Width = new GridLength((width - 280) / 3);
            gFlowChartStencils.ColumnDefinitions[5].Width = new GridLength((width - 280) / 3);
        }
        else
        {
            // Columns 0 and 4 split the width less 145, e.g. width 600 is raised to 850 and gives
            // (850 - 145) / 2 = 352.5 each.
            gFlowChartStencils.ColumnDefinitions[4].Width = new GridLength((width - 145) / 2);
            gFlowChartStencils.ColumnDefinitions[0].Width = new GridLength((width - 145) / 2);
        }
    }

    private void tTipsTimer_Tick(object? sender, EventArgs a)
    {
        if (_tips is null)
        {
            return;
        }
        // Reaching the end only resets the index on that tick, so the last tip stays shown for one
        // more interval before tip 0 comes back.
        if (_currentIndex < _tips.Count)
        {
            lTips.Content = _tips[_currentIndex];
            ++_currentIndex;
        }
        else
        {
            _currentIndex = 0;
        }
    }

    public void UpdateZoomLevel(double zoomLevel)
    {
        if (designerCanvas is not null)
        {
            // Zoom applies only when the canvas layout transform is a ScaleTransform, with the
            // same factor on both axes; any other transform leaves the zoom unchanged.
            if (designerCanvas.LayoutTransform is ScaleTransform transform)
            {
                transform.ScaleX = zoomLevel;
                transform.ScaleY = zoomLevel;
            }
        }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                PreviewKeyDown -= Canvas_PreviewKeyDown;
                if (designerCanvas is not null)
                {
                    designerCanvas.SizeChanged -= Canvas_SizeChanged;
                    designerCanvas.MouseWheel -= DesignerCanvas_MouseWheel;
                    // The canvas is disposed and then set to null, which turns every later
                    // forwarding call on this control into a no-op.
                    designerCanvas.Dispose(disposing);
                    designerCanvas = null;
                }
                if (_tipsTimer is not null)
                {
                    // Stopping the timer ends the ticks; its Tick handler stays attached to the
                    // dropped timer.
                    _tipsTimer.Stop();
                    _tipsTimer = null;
                }
                if (_tips is not null)
                {
                    _tips.Clear();
                    _tips = null;
                }
            }

            _disposed = true;
        }
    }
}

#endregion
