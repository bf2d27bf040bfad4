/*
 * Builds this view's layout in code: a scroll viewer holding a grid of four child views, with a
 * bordered zoom control added after it. Left-button mouse moves and drag-overs near the edges
 * nudge the scroll viewer, the wheel scrolls it, and Ctrl+wheel moves the zoom slider instead.
 * Zoom level changes go on to the rules view's diagram. InitializeComponent must run first,
 * because it creates the scroll viewer and zoom control that every handler here uses.
 */
using ConfigSuite;
using Editors;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using Kernel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;
using RuleBasedSystemEditor.Controls;
using RuleBasedSystemEditor.Properties;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;

namespace RuleBasedSystemEditor;
/// <summary>
/// Interaction logic for RBSView.xaml
/// </summary>
public partial class RBSView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
{
    /// <summary>
    /// The componentLoaded flag makes repeat calls return early, so handlers are subscribed only
    /// once. The scroll viewer is added before the zoom border, so the border sits above it in the
    /// grid.
    /// </summary>
    public void InitializeComponent()
    {
        Grid viewsGrid;

        if (componentLoaded)
            return;

        componentLoaded = true;

        EditorScrollViewer = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        EditorScrollViewer.PreviewMouseMove += AutoScrollOnMouseMove;
        EditorScrollViewer.AddHandler(DragDrop.PreviewDragOverEvent, new DragEventHandler(OnPreviewDragOver));
        EditorScrollViewer.SizeChanged += ResizeChildViews;

        RuleSetsView = new RuleSetsView();
        RulesView = new RulesView();
        FactsView = new FactsView();
        AssertionsView = new AssertionsView();

        viewsGrid = new Grid();
        viewsGrid.Children.Add(RuleSetsView);
        viewsGrid.Children.Add(RulesView);
        viewsGrid.Children.Add(FactsView);
        viewsGrid.Children.Add(AssertionsView);

        ShowDocumentViews();

        EditorScrollViewer.Content = viewsGrid;
        Children.Add(EditorScrollViewer);

        ZoomControler = new ZoomControler();
        ZoomControler.PropertyChanged += OnZoomLevelChanged;

        borderZoom = new Border
        {
            Child = ZoomControler
        };
        Children.Add(borderZoom);
    }

    private void AutoScrollOnMouseMove(object sender, MouseEventArgs e)
    {
        Point p;
        Rect rcRBS;
        double nMarginSize, nJumpPixel;
        DependencyObject wrpObj;

        if (RulesView == null)
            return;

        if (e.LeftButton != MouseButtonState.Pressed)
            return;

        p = Mouse.GetPosition(EditorScrollViewer);

        // No scrolling while a scroll bar is used
        wrpObj = EditorScrollViewer.InputHitTest(p) as DependencyObject;

        // Walks up the visual tree from the hit element, so a press on any part of a scroll bar,
        // such as its thumb, stops auto-scrolling.
        while (wrpObj != null)
        {
            if (wrpObj is ScrollBar)
                return;

            wrpObj = VisualTreeHelper.GetParent(wrpObj);
        }

        // This is for the scroll the view when PC hardware as no scroll wheel !
        rcRBS = new Rect(0, 0, EditorScrollViewer.ActualWidth, EditorScrollViewer.ActualHeight);

        if (!rcRBS.Contains(p))
            return;

        // Within 50 pixels of an edge, each mouse move shifts the view by 0.75 pixel. With a
        // viewport height of 400 and p.Y of 360, 360+50 > 400, so it scrolls down. Both axes are
        // checked, so a corner scrolls diagonally.
        nMarginSize = 50;
        nJumpPixel = 0.75;

        if (p.Y + nMarginSize > EditorScrollViewer.ViewportHeight)
            EditorScrollViewer.ScrollToVerticalOffset(EditorScrollViewer.VerticalOffset + nJumpPixel);
        else if (p.Y < nMarginSize)
            EditorScrollViewer.ScrollToVerticalOffset(EditorScrollViewer.VerticalOffset - nJumpPixel);

        if (p.X + nMarginSize > EditorScrollViewer.ViewportWidth)
            EditorScrollViewer.ScrollToHorizontalOffset(EditorScrollViewer.HorizontalOffset + nJumpPixel);
        else if (p.X < nMarginSize)
            EditorScrollViewer.ScrollToHorizontalOffset(EditorScrollViewer.HorizontalOffset - nJumpPixel);
    }

    public void ExecuteMouseWheel(MouseWheelEventArgs e)
    {
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
            if (this.ZoomControler.Visibility != Visibility.Visible)
                return;

            // The slider holds log2 of the zoom level, so each wheel event changes the zoom by
            // 0.025 whatever the delta's size. From 1.0, wheel up gives log2(1.025), about 0.0356.
            this.ZoomControler.ZoomSlider.Value = (e.Delta > 0) ? Math.Log(this.ZoomControler.ZoomLevel + 0.025, 2) : Math.Log(this.ZoomControler.ZoomLevel - 0.025, 2);

            e.Handled = true;
        }
        else
        {
            // Plain wheel events scroll 48 pixels and are not marked handled.
            if (e.Delta < 0)
            {
                EditorScrollViewer.ScrollToVerticalOffset(EditorScrollViewer.VerticalOffset + 48);
            }
            else
            {
                EditorScrollViewer.ScrollToVerticalOffset(EditorScrollViewer.VerticalOffset - 48);
            }
        }
    }

    private void OnPreviewDragOver(object sender, DragEventArgs e)
    {
        Point p;
        double nMarginSize, nJumpPixel;

        // Drag auto-scroll runs only at zoom level 1. The pointer position is taken from RulesView
        // and compared with the scroll offsets plus this grid's actual size.
        if (ZoomControler.ZoomLevel != 1)
            return;

        p = RulesView.GetPosition(e);

        nMarginSize = 50;
        nJumpPixel = 5;

        // Test if To view the drop zone
        if (p.Y < EditorScrollViewer.VerticalOffset + nMarginSize)
            EditorScrollViewer.ScrollToVerticalOffset(EditorScrollViewer.VerticalOffset - nJumpPixel);
        else if (p.Y + 50 + nMarginSize >= ActualHeight + EditorScrollViewer.VerticalOffset)
            EditorScrollViewer.ScrollToVerticalOffset(EditorScrollViewer.VerticalOffset + nJumpPixel);

        // The extra 100 pixels here and 50 above widen the trigger zone at the right and bottom
        // edges. Each drag-over event moves 5 pixels.
        if (p.X + 100 + nMarginSize > ActualWidth + EditorScrollViewer.HorizontalOffset)
            EditorScrollViewer.ScrollToHorizontalOffset(EditorScrollViewer.HorizontalOffset + nJumpPixel);
        else if (p.X < EditorScrollViewer.HorizontalOffset + nMarginSize)
            EditorScrollViewer.ScrollToHorizontalOffset(EditorScrollViewer.HorizontalOffset - nJumpPixel);
    }

    public void UpdateZoomVisibility()
    {
        // Other document types, or a rule-based system without a rules configuration, leave the
        // border's visibility as it was.
        if (document.Type == RBSDocumentType.RuleBasedSystem && RulesView != null && RulesView.RulesConfiguration != null)
            this.borderZoom.Visibility = (RulesView.RulesConfiguration.ModeView == (int)ModeViews.FlowchartView) ? Visibility.Visible : Visibility.Hidden;
        else if (document.Type == RBSDocumentType.Backward || document.Type == RBSDocumentType.Hypothesis)
            this.borderZoom.Visibility = Visibility.Hidden;
    }

    private void OnZoomLevelChanged(object sender, PropertyChangedEventArgs e)
    {
        // Other property changes are ignored. The null checks cover a rules view whose block view
        // or diagram has not been created.
        if (e.PropertyName != "ZoomLevel")
            return;

        if (RulesView == null)
            return;

        if (RulesView.blockView == null)
            return;

        if (RulesView.blockView.diagram == null)
            return;

        RulesView.blockView.diagram.UpdateZoomLevel(this.ZoomControler.ZoomLevel);
    }
}
