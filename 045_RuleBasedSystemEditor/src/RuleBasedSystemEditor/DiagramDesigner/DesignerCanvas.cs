/*
 * Draws a rule document's elements as bordered holders on a canvas and turns mouse, key and drop
 * input into changes to the document's RulesConfig. The holders dictionary maps each element Id to
 * its Border, and each link keeps its two Ids with its line and label. Place draws a line between
 * the centres of its two holders, so connections can only be drawn after both ends are loaded. A
 * left drag moves a holder live but writes Position only on release. A right drag shows a preview
 * line and adds a connector on release. Create, Edit and DeleteSelected change only the document,
 * never the drawn holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Objects;
using RuleBasedSystemEditor.Properties;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor.DiagramDesigner
{
    /// <summary>
    /// The drawing of a rule document's blocks (DiagramDesignerControl's "designerCanvas"), written
    /// from its callers: BlockView loads each element (LoadItem) and each link (CreateConnection)
    /// of the document it hands over (UpdateDocument), and reloads them when the document changes.
    /// What the user does here changes the document: a stencil dropped from a Toolbox adds its
    /// element there, a double click edits an element or a link's value, a drag moves an element
    /// (its Position), a right-button drag from an element to another links them (ConnectorsTo),
    /// Delete (or the "Delete" command) removes the selected elements and their links, "SelectAll"
    /// selects all.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        /// <summary>The drag-and-drop format of a stencil (a Grid of a Toolbox).</summary>
        public const string StencilFormat = "RuleBasedSystemEditor.Stencil";

        /// <summary>
        /// Default sizes for an element without a Size: DecisionSize for a LogicalOperator,
        /// ItemSize for everything else. ItemSize.Height also sets the spacing of unplaced
        /// elements.
        /// </summary>
        private static readonly Size ItemSize = new Size(120, 40);
        private static readonly Size DecisionSize = new Size(70, 50);

        /// <summary>
        /// One holder per element Id. The Border's Tag is the element itself, which every handler
        /// casts back to IDiagramItem.
        /// </summary>
        private readonly Dictionary<Guid, Border> holders = new Dictionary<Guid, Border>();
        /// <summary>
        /// Item1 is the source Id, Item2 the sink Id, Item3 the drawn line and Item4 its value
        /// label. Place looks up both Ids in holders.
        /// </summary>
        private readonly List<Tuple<Guid, Guid, Line, TextBlock>> links = new List<Tuple<Guid, Guid, Line, TextBlock>>();

        private RBSDocument document;
        /// <summary>
        /// Set on a left press over an element and cleared on release; while set, mouse moves drag
        /// this holder.
        /// </summary>
        private Border moving;
        /// <summary>
        /// The press point inside the holder, subtracted while dragging so the holder keeps its
        /// grip instead of jumping to the pointer.
        /// </summary>
        private Point moveOffset;
        /// <summary>
        /// Tells a real drag from a plain click, so that Position is only written after an actual
        /// move.
        /// </summary>
        private bool moved;
        /// <summary>
        /// Live from a right press over an element to the right release; linkPreview is the
        /// temporary line drawn during that time.
        /// </summary>
        private Border linkSource;
        private Line linkPreview;

        public DesignerCanvas()
        {
            // A non-null background makes the empty area hit-testable, so clicks there reach the
            // mouse handlers and clear the selection. Focusable lets Focus() take keyboard focus.
            Background = Brushes.White;
            AllowDrop = true;
            ClipToBounds = true;
            Focusable = true;
        }

        public void UpdateDocument(RBSDocument doc)
        {
            // Only stores the document, which drops and deletions then work on; nothing is drawn
            // here.
            document = doc;
        }

        public string GetDocFolder()
        {
            return document?.Folder;
        }

        public void ClearDiagram()
        {
            // Drag and link state are reset along with the children, so no half-finished drag
            // refers to a removed holder.
            Children.Clear();
            holders.Clear();
            links.Clear();
            moving = null;
            linkSource = null;
            linkPreview = null;
        }

        /// <summary>The element at its Position (else below the others) with its Size (else a block's).</summary>
        public void LoadItem(IDiagramItem item, Grid visual)
        {
            if (item == null || visual == null)
                return;

            // For example, a LogicalOperator without a Size gets 70 x 50, and any other element
            // gets 120 x 40.
            Size size = item.Size ?? (item is LogicalOperator ? DecisionSize : ItemSize);
            // Unplaced elements stack down the left edge. With three holders already loaded, the
            // next one goes to (10, 10 + 3 × 50) = (10, 160).
            Point position = item.Position ?? new Point(10, 10 + holders.Count * (ItemSize.Height + 10));
            Border holder = new Border
            {
                Child = visual,
                Width = size.Width,
                Height = size.Height,
                Tag = item,
                Background = Brushes.Transparent,
                BorderBrush = Brushes.RoyalBlue,
                BorderThickness = new Thickness(item.IsSelected ? 2 : 0)
            };
            SetLeft(holder, position.X);
            SetTop(holder, position.Y);
            // Holders sit at Z index 1, above the lines and labels at the default 0, so a line
            // drawn from centre to centre runs beneath its elements.
            SetZIndex(holder, 1);
            Children.Add(holder);
            // Keyed by Id, so that CreateConnection and Place can find the holder.
            holders[item.Id] = holder;
        }

        /// <summary>A line from the source element to the sink element, with the link's value when it is not "true".</summary>
        public void CreateConnection(Guid connectionId, Guid sourceId, Guid sinkId, string sourceConnectorName, string sinkConnectorName, string connectionValue)
        {
            // A link whose source or sink is not loaded is dropped, so every element must be
            // loaded before its connections.
            if (!holders.ContainsKey(sourceId) || !holders.ContainsKey(sinkId))
                return;

            Line line = new Line { Stroke = Brushes.DimGray, StrokeThickness = 2, Tag = connectionId };
            TextBlock label = new TextBlock
            {
                Text = string.IsNullOrEmpty(connectionValue) || connectionValue == "true" ? "" : connectionValue,
                Background = Brushes.White
            };
            Children.Add(line);
            Children.Add(label);
            var link = Tuple.Create(sourceId, sinkId, line, label);
            links.Add(link);
            // The new line is placed immediately, from the current centres of both holders.
            Place(link);
        }

        public Point GetPosition(DragEventArgs e)
        {
            return e.GetPosition(this);
        }

        /// <summary>The size that holds every element, with a margin.</summary>
        public Size GetCanvasMinSize()
        {
            // Starting from 0 means an empty diagram yields 20 x 20.
            double width = 0, height = 0;
            foreach (Border holder in holders.Values)
            {
                width = Math.Max(width, GetLeft(holder) + holder.Width);
                height = Math.Max(height, GetTop(holder) + holder.Height);
            }
            // For example, a holder at left 300 with width 120 and the lowest bottom at 180 gives
            // 440 x 200.
            return new Size(width + 20, height + 20);
        }

        /// <summary>Takes the size when it holds every element; false (size unchanged) otherwise.</summary>
        public bool UpdateCanvasSize(Size size)
        {
            // For example, with a minimum of 440 x 200, the size 400 x 300 is refused because it
            // is too narrow, and the canvas keeps its size.
            Size minimum = GetCanvasMinSize();
            if (size.Width < minimum.Width || size.Height < minimum.Height)
                return false;
            Width = size.Width;
            Height = size.Height;
            return true;
        }

        public void ExecuteKeyDown(KeyEventArgs e)
        {
            // Delete removes the selection, and Ctrl+A selects all. Marking the key as handled
            // keeps it from being processed again further up.
            if (e.Key == Key.Delete)
            {
                ExecuteCommand("Delete");
                e.Handled = true;
            }
            else if (e.Key == Key.A && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                ExecuteCommand("SelectAll");
                e.Handled = true;
            }
        }

        public void ExecuteCommand(string command)
        {
            switch (command)
            {
                case "SelectAll":
                    // Every element's IsSelected is set and its border thickened; the order of the
                    // holders does not matter.
                    foreach (Border holder in holders.Values)
                        Select(holder, true);
                    break;
                case "Delete":
                    DeleteSelected();
                    break;
            }
        }

        public void Dispose(bool disposing)
        {
            // Only a call with disposing true clears the drawing and lets go of the document.
            if (disposing)
            {
                ClearDiagram();
                document = null;
            }
        }

        #region Mouse and drop

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            // The clicked visual is walked up to its holder; a click on a line, a label or empty
            // space yields null.
            Border holder = HolderAt(e.OriginalSource);
            if (holder == null)
            {
                // A link is found by its Line being the clicked visual. A double click on the line
                // edits its value. Any other click outside a holder clears the selection, unless
                // Ctrl is held.
                var link = links.FirstOrDefault(l => l.Item3 == e.OriginalSource);
                if (link != null && e.ClickCount == 2)
                    EditLink(link.Item1, link.Item2);
                else if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                    foreach (Border other in holders.Values)
                        Select(other, false);
                return;
            }

            // A double click opens the element's editor and starts no drag.
            if (e.ClickCount == 2)
            {
                Edit((IDiagramItem)holder.Tag);
                e.Handled = true;
                return;
            }

            // Without Ctrl, only the clicked element stays selected. With Ctrl, it is added to the
            // selection; a Ctrl-click never deselects.
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                foreach (Border other in holders.Values)
                    Select(other, other == holder);
            else
                Select(holder, true);

            moving = holder;
            moved = false;
            moveOffset = e.GetPosition(holder);
            // Capturing the mouse keeps move and release events coming to the canvas even when the
            // pointer leaves the holder or the canvas.
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point point = e.GetPosition(this);
            if (moving != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // The holder is clamped at 0 so it cannot be dragged past the left or top edge.
                // For example, pointer X 5 with offset 30 gives left 0.
                SetLeft(moving, Math.Max(0, point.X - moveOffset.X));
                SetTop(moving, Math.Max(0, point.Y - moveOffset.Y));
                moved = true;
                Guid id = ((IDiagramItem)moving.Tag).Id;
                // Only the links touching the moved element are re-placed, so its lines follow it
                // during the drag.
                foreach (var link in links.Where(l => l.Item1 == id || l.Item2 == id))
                    Place(link);
            }
            else if (linkPreview != null)
            {
                // The preview's loose end follows the pointer.
                linkPreview.X2 = point.X;
                linkPreview.Y2 = point.Y;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A release that started no drag, such as one after a double click, changes nothing.
            if (moving == null)
                return;
            ReleaseMouseCapture();
            Border holder = moving;
            moving = null;
            // The document's change reloads the diagram, with the element where it was dropped.
            if (moved)
                ((IDiagramItem)holder.Tag).Position = new Point(GetLeft(holder), GetTop(holder));
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            // A right press outside any element starts no link.
            linkSource = HolderAt(e.OriginalSource);
            if (linkSource == null)
                return;
            Point start = Center(linkSource);
            // The preview line takes no hit tests, so it never catches the mouse input meant for
            // the holders beneath it.
            linkPreview = new Line { X1 = start.X, Y1 = start.Y, X2 = start.X, Y2 = start.Y, Stroke = Brushes.RoyalBlue, StrokeThickness = 2, IsHitTestVisible = false };
            Children.Add(linkPreview);
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (linkSource == null)
                return;
            ReleaseMouseCapture();
            Children.Remove(linkPreview);
            linkPreview = null;
            IDiagramItem source = (IDiagramItem)linkSource.Tag;
            linkSource = null;

            Point point = e.GetPosition(this);
            // The target is the first holder whose bounds contain the release point; with
            // overlapping holders, this follows the dictionary's order.
            Border target = holders.Values.FirstOrDefault(h => new Rect(GetLeft(h), GetTop(h), h.Width, h.Height).Contains(point));
            if (target == null)
                return;
            IDiagramItem sink = (IDiagramItem)target.Tag;
            // No link from an element to itself and no second link to the same sink. A new
            // connector starts with empty connector names and no value.
            if (sink != source && source.ConnectorsTo.FirstOrDefault(c => c.Id == sink.Id) == null)
                source.ConnectorsTo.Add(new SvConnectorInfo { Id = sink.Id, SourceName = "", SinkName = "" });
            e.Handled = true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // A copy is allowed only for stencil data, and only while the document has a
            // RulesConfig to receive the element.
            e.Effects = e.Data.GetDataPresent(StencilFormat) && document?.RulesConfig != null ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // Both the Grid and its DiagramTypesEnum tag must be present; anything else dropped is
            // ignored.
            if (!(e.Data.GetData(StencilFormat) is Grid stencil) || !(stencil.Tag is DiagramTypesEnum type))
                return;
            // The name is the Tag of the stencil's first TextBlock. With no TextBlock it is null,
            // and Create then returns.
            string name = stencil.Children.OfType<TextBlock>().Select(t => t.Tag as string).FirstOrDefault();
            Create(type, name, e.GetPosition(this));
            e.Handled = true;
        }

        #endregion

        #region The document's elements

        /// <summary>The element of the stencil, added to the rule document at the point.</summary>
        private void Create(DiagramTypesEnum type, string name, Point position)
        {
            RulesConfig rules = document?.RulesConfig;
            // With no rules or no name, nothing is added.
            if (rules == null || string.IsNullOrEmpty(name))
                return;

            switch (type)
            {
                case DiagramTypesEnum.Conditional:
                    {
                        // A condition is an expression of the document's rule, configured in its dialog.
                        RuleExpression expression = new RuleExpression { Condition = name, Position = position };
                        // When the dialog is cancelled, the new expression is discarded and the
                        // document is untouched.
                        EditRuleExpressionDlg dialog = new EditRuleExpressionDlg(expression, document.Path, null);
                        if (dialog.ShowDialog() != true)
                            return;
                        // Expressions always go into the document's first rule, which is created
                        // when the document has none.
                        Rule rule = rules.Rules.FirstOrDefault();
                        if (rule == null)
                        {
                            rule = new Rule();
                            rules.Rules.Add(rule);
                        }
                        rule.Expressions.Add(expression);
                        break;
                    }
                case DiagramTypesEnum.LogicalOperator:
                    rules.LogicalOperators.Add(new LogicalOperator { Operator = name, Position = position });
                    break;
                case DiagramTypesEnum.Action:
                    {
                        // The document's "NewAction" command, as RBSView runs it.
                        string section = document.FullNameDocument.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_");
                        Action action = rules.AddNewAction(section, document.Path, false);
                        // AddNewAction may return null, in which case no position is set.
                        if (action != null)
                            action.Position = position;
                        break;
                    }
                case DiagramTypesEnum.RulesPack:
                    rules.FlowchartRules.Add(new FlowchartRule { RuleName = name, Position = position });
                    break;
            }
        }

        private void Edit(IDiagramItem item)
        {
            // Only expressions and logical operators have editors; a double click on any other
            // element does nothing.
            switch (item)
            {
                case RuleExpression expression:
                    new EditRuleExpressionDlg(expression, document?.Path, null).ShowDialog();
                    break;
                case LogicalOperator logicalOperator:
                    {
                        EditLogicalOperatorDlg dialog = new EditLogicalOperatorDlg(logicalOperator.Operator);
                        // The operator changes only when the dialog is accepted with a non-empty
                        // choice.
                        if (dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.SelectedOperator))
                            logicalOperator.Operator = dialog.SelectedOperator;
                        break;
                    }
            }
        }

        private void EditLink(Guid sourceId, Guid sinkId)
        {
            // The connector is stored on the source element, so it is looked up there by the
            // sink's Id.
            IDiagramItem source = holders.TryGetValue(sourceId, out Border holder) ? (IDiagramItem)holder.Tag : null;
            SvConnectorInfo connector = source?.ConnectorsTo.FirstOrDefault(c => c.Id == sinkId);
            if (connector == null)
                return;
            EditConnectionValueDlg dialog = new EditConnectionValueDlg(connector.ConnectorValue);
            // An accepted non-null value is written, an empty one included; a cancel leaves the
            // value unchanged.
            if (dialog.ShowDialog() == true && dialog.SelectedValue != null)
                connector.ConnectorValue = dialog.SelectedValue;
        }

        /// <summary>The selected elements leave the document, and so do the links to them.</summary>
        private void DeleteSelected()
        {
            RulesConfig rules = document?.RulesConfig;
            if (rules == null)
                return;
            // The selection is read from each element's IsSelected flag, which Select keeps in
            // step with the borders.
            List<IDiagramItem> selected = holders.Values.Select(h => (IDiagramItem)h.Tag).Where(i => i.IsSelected).ToList();
            if (selected.Count == 0)
                return;

            HashSet<Guid> ids = new HashSet<Guid>(selected.Select(i => i.Id));
            // First, connectors from unselected elements into the selection are removed. The
            // selected elements' own connectors leave the document with them.
            foreach (IDiagramItem item in holders.Values.Select(h => (IDiagramItem)h.Tag).Where(i => !ids.Contains(i.Id)))
                foreach (SvConnectorInfo connector in item.ConnectorsTo.Where(c => ids.Contains(c.Id)).ToList())
                    item.ConnectorsTo.Remove(connector);

            foreach (IDiagramItem item in selected)
            {
                switch (item)
                {
                    case RuleExpression expression:
                        // The expression is removed from every rule that contains it; ToList takes
                        // a snapshot of the matching rules before the removals.
                        foreach (Rule rule in rules.Rules.Where(r => r.Expressions.Contains(expression)).ToList())
                            rule.Expressions.Remove(expression);
                        break;
                    // Action here is RuleBasedSystemEditor.Properties.Action, through the alias at
                    // the top of the file.
                    case Action action:
                        rules.Actions.Remove(action);
                        break;
                    case LogicalOperator logicalOperator:
                        rules.LogicalOperators.Remove(logicalOperator);
                        break;
                    case FlowchartRule flowchartRule:
                        rules.FlowchartRules.Remove(flowchartRule);
                        break;
                    case Goal goal:
                        rules.Goals.Remove(goal);
                        break;
                }
            }
        }

        #endregion

        private Border HolderAt(object source)
        {
            DependencyObject element = source as DependencyObject;
            // The walk stops at the canvas itself, so it never climbs beyond the diagram, and a
            // visual without a holder yields null.
            while (element != null && element != this)
            {
                if (element is Border border && border.Tag is IDiagramItem)
                    return border;
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        private static void Select(Border holder, bool selected)
        {
            ((IDiagramItem)holder.Tag).IsSelected = selected;
            // A 2-pixel border marks a selected element, as LoadItem does for an element that
            // loads selected.
            holder.BorderThickness = new Thickness(selected ? 2 : 0);
        }

        private static Point Center(Border holder)
        {
            return new Point(GetLeft(holder) + holder.Width / 2, GetTop(holder) + holder.Height / 2);
        }

        private void Place(Tuple<Guid, Guid, Line, TextBlock> link)
        {
            // Both Ids must be in holders; CreateConnection checks this before the first call, and
            // moves only touch loaded holders.
            Point from = Center(holders[link.Item1]);
            Point to = Center(holders[link.Item2]);
            link.Item3.X1 = from.X;
            link.Item3.Y1 = from.Y;
            link.Item3.X2 = to.X;
            link.Item3.Y2 = to.Y;
            // The label's top-left corner sits at the line's midpoint. For example, centres at
            // (70, 30) and (270, 130) put it at (170, 80).
            SetLeft(link.Item4, (from.X + to.X) / 2);
            SetTop(link.Item4, (from.Y + to.Y) / 2);
        }
    }
}
