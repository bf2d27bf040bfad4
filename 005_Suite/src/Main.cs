/*
 * Keeps the main window in step with whichever editor view is active in the docking area.
 * OnActiveViewChanged swaps currentView, moves the static TagsGrid.DocumentExistsEvent
 * subscription to the new view, hooks report selection and tab-click handlers, and refreshes the
 * shared ConfigHelper auto-complete data through UpdateAutoCompleteScreenTags and
 * UpdateGraphicObjectsFunctions. Those two methods read currentView, so they must run after it is
 * assigned. For report views, OnReportSelectionChanged mirrors the rich text selection's
 * formatting onto the ribbon toggles and rebuilds the editor's context menu. The continue and
 * restart numbering handlers renumber runs of adjacent decimal lists by setting their StartIndex.
 */
using Editors;
using OPCDAClientEditor.DockableWindows;
using RecipeEditor.DockableWindows;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using Ookii.Dialogs.Wpf;
using Suite.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Annotations.Storage;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers;
using AvalonDock;
using System.Data;
using ReportEditor.DockableWindows;
using ReportEditor;
using Graphics;
using DatabaseEditor.DockableWindows;
using HistoryEditor;
using Graphics.DockableWindows;
using Editors.Controls;
using FunctionLibrary.DockableWindows;
using OPCUAClientEditor.DockableWindows;
using ImagesEditor.DockableWindows;
using TagsGroupEditor;
using OPCHDAClientEditor.DockableWindows;
using SimulationEngine;

namespace Suite
{
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        private void OnActiveViewChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any sender that is not an IView clears the active view through Change(null) and
            // exits before currentView is touched.
            Editors.IView view = sender as Editors.IView;
            if (view == null)
            {
                Change(null);
                return;
            }

            // The static tags-grid event is taken from the outgoing view first, so HasDocumentFile
            // is attached only while a view whose editor is in SupportedServers is active.
            if (currentView != null && currentView.Document != null && AbstractEditor.SupportedServers.Contains(currentView.Document.Editor))
                global::Editors.Controls.TagsGrid.DocumentExistsEvent -= HasDocumentFile;

            // Everything after this point, including the Update* helpers, reads the new view from
            // this field.
            currentView = view;

            if (currentView is ReportDock && ((currentView as ReportDock).Container is ReportView) && currentView.Document != null)
            {
                ((currentView as ReportDock).Container as ReportView).RTBReport.SelectionChanged += new RoutedEventHandler(OnReportSelectionChanged);
                currentView.Document.PropertyChanged += new PropertyChangedEventHandler(OnReportPropertyChanged);

                // Resets the font colour swatch to opaque black; OnReportSelectionChanged later
                // replaces it only when the selection has a solid brush.
                rb_FontColor.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));

                UpdateFormattingToggles();
            }

            // Clicking any of these views switches the ribbon to its last tab through
            // SelectLastTab; database, recipe, OPC, ZentaDex and function library docks are left
            // out.
            if (currentView is ManagedContent &&
                !(currentView is DatabaseDock) &&
                !(currentView is RecipeDock) &&
                !(currentView is OPCDock) &&
                !(currentView is ZentaDex.DockableWindows.ZentaDexDock) &&
                !(currentView is FunctionLibraryDock))
                (currentView as ManagedContent).PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SelectLastTab);

            if (currentView.Document != null && AbstractEditor.SupportedServers.Contains(currentView.Document.Editor))
                global::Editors.Controls.TagsGrid.DocumentExistsEvent += HasDocumentFile;

            FocusManager.SetFocusedElement(this, currentView as ManagedContent);
            
            Change(currentView);
            UpdateTitle(null);

            UpdateAutoCompleteScreenTags();
            UpdateGraphicObjectsFunctions();

            // Cleared for every view change so the flag stays true only while a user-object
            // graphics document is active.
            ConfigHelper.IsUserObjectDocument = false;
            if (currentView != null && currentView is GraphicsDock)
            {
                if (
                    (currentView as GraphicsDock).Document != null &&
                    (currentView as GraphicsDock).Document is GDocument)
                    ConfigHelper.IsUserObjectDocument = ((currentView as GraphicsDock).Document as GDocument).IsUserObject;

                // The GView is found either as the container itself or as the container's
                // DataContext; if neither holds one, the method returns without refreshing object
                // functions.
                var v = ActiveView.Container is GView ? ActiveView.Container as GView : ActiveView.Container?.DataContext is GView ? ActiveView.Container.DataContext as GView : null;
                if (v == null) return;
                v.UpdateObjectsFunctionsAutoComplete();
            }
        }

        public void UpdateAutoCompleteScreenTags()
        {
            if (currentView != null && currentView is GraphicsDock &&
                (currentView as GraphicsDock).Document != null &&
                (currentView as GraphicsDock).Document is GDocument)
            {
                // Builds a new dictionary rather than changing the document's own ScreenTags, and
                // assigns it whole to ConfigHelper.
                Dictionary<string, string> screenTags = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> kvp in ((currentView as GraphicsDock).Document as GDocument).ScreenTags.Dic)
                {
                    // A leading '#' is dropped from the key, so "#Speed" becomes "Speed". If both
                    // "#Speed" and "Speed" exist, the later entry replaces the earlier one.
                    string key = kvp.Key.StartsWith("#") ? kvp.Key.Substring(1) : kvp.Key;
                    screenTags[key] = kvp.Value;
                }
                ConfigHelper.AutoCompleteScreenTags = screenTags;
            }
            else
                ConfigHelper.AutoCompleteScreenTags = new Dictionary<string, string>();
        }

        public void UpdateGraphicObjectsFunctions()
        {
            if (!(currentView is GraphicsDock) ||
                ((GraphicsDock)currentView).Content == null ||
                !(((GraphicsDock)currentView).Content is GView))
            {
                // Clears the shared function list in place instead of replacing it, so holders of
                // the same collection see it emptied.
                ConfigHelper.AutoCompleteObjectsFunctions.Clear();
                return;
            }

            ((GraphicsDock)currentView).gView?.UpdateObjectsFunctionsAutoComplete();
        }

        private static int CompareTypesByName(Type a, Type b)
        {
            // Orders types by their short Name using culture-sensitive string comparison;
            // namespaces are ignored, so two types with the same name compare equal.
            return a.Name.CompareTo(b.Name);
        }

        private void SelectLastTab(object sender, MouseButtonEventArgs e)
        {
            // Expects the ribbon to hold at least one tab; with none, Count-1 is -1 and the
            // indexer receives an out-of-range index.
            m_oRibbonDock.SelectedItem = m_oRibbonDock.Items[m_oRibbonDock.Items.Count-1];
        }

        /// <summary>
        /// Walks upward from the element holding the range start through Inline, TextBlock and
        /// Paragraph parents, reading the property at each level. The walk stops at the first value
        /// that is neither null nor an empty collection. An empty TextDecorationCollection on a Run
        /// therefore defers to an underlined parent Span or Paragraph. If nothing qualifies, the
        /// last value read is returned, which may be null or an empty collection.
        /// </summary>
        private object GetPropertyValue(TextRange range, DependencyProperty property)
        {
            object value = null;
            TextPointer start = range.Start;
            if (start != null)
            {
                bool keepSearching = true;
                DependencyObject element = start.Parent as TextElement;
                while (keepSearching && (element is Inline || element is TextBlock || element is Paragraph))
                {
                    value = element.GetValue(property);
                    IEnumerable values = value as IEnumerable;
                    keepSearching = values == null ? value == null : values.Cast<object>().Count() == 0;
                    // A TextBlock is not a TextElement, so the walk ends after visiting one.
                    element = element is TextElement ? (element as TextElement).Parent : null;
                }
            }
            return value;
        }

        private void OnReportSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Marking the event handled and switching to ControlRibbonTab puts the formatting
            // controls in view whenever the report selection moves.
            e.Handled = true;
            m_oRibbonDock.SelectedItem = ControlRibbonTab;
            RichTextBox rTB = sender as RichTextBox;
            if (rTB != null)
            {
                if (rTB.IsLoaded)
                {
                    object value = GetPropertyValue(rTB.Selection, TextElement.FontWeightProperty);
                    // Bold and italic are read through GetPropertyValue, so they reflect the
                    // innermost element at the selection start and not the whole selection.
                    SetBold.IsChecked = (value != DependencyProperty.UnsetValue) && (value != null) && value.Equals(FontWeights.Bold);

                    value = GetPropertyValue(rTB.Selection, TextElement.FontStyleProperty);
                    SetItalic.IsChecked = (value != DependencyProperty.UnsetValue) && (value != null) && value.Equals(FontStyles.Italic);

                    value = GetPropertyValue(rTB.Selection, Inline.TextDecorationsProperty);
                    SetUnderline.IsChecked = (value != DependencyProperty.UnsetValue) && (value != null) && ((value as TextDecorationCollection).Count > 0);

                    // The no-newline branch looks at one block only. A paragraph nested inside a
                    // List is not a top-level block, so IndexOf returns -1, and FindAncestorList
                    // supplies the enclosing List instead.
                    if (string.IsNullOrEmpty(rTB.Selection.Text) || !rTB.Selection.Text.Contains("\n"))
                    {

                        int blockIndex = rTB.Document.Blocks.ToList().IndexOf(rTB.Selection.Start.Paragraph);
                        if (blockIndex < 0)
                            blockIndex = rTB.Document.Blocks.ToList().IndexOf(FindAncestorList(rTB.Selection.Start.Paragraph));
                        if (blockIndex > -1)
                        {
                            List list = rTB.Document.Blocks.ElementAt(blockIndex) as List;


                            // The context menu is rebuilt on each selection change. Numbering
                            // items are added only when the block is a decimal list.
                            rTB.ContextMenu = new System.Windows.Controls.ContextMenu();
                            System.Windows.Controls.MenuItem item = new System.Windows.Controls.MenuItem();
                            item.Command = ApplicationCommands.Cut;
                            rTB.ContextMenu.Items.Add(item);
                            item = new System.Windows.Controls.MenuItem();
                            item.Command = ApplicationCommands.Copy;
                            rTB.ContextMenu.Items.Add(item);
                            item = new System.Windows.Controls.MenuItem();
                            item.Command = ApplicationCommands.Paste;
                            rTB.ContextMenu.Items.Add(item);
                            if (list != null)
                            {
                                if (list.MarkerStyle == TextMarkerStyle.Disc)
                                {
                                    SetBullets.IsChecked = true;
                                    SetNumbering.IsChecked = false;
                                }
                                else if (list.MarkerStyle == TextMarkerStyle.Decimal)
                                {
                                    SetBullets.IsChecked = false;
                                    SetNumbering.IsChecked = true;

                                    item = new System.Windows.Controls.MenuItem();
                                    // The element name is the localized header with its spaces
                                    // removed.
                                    item.Name = StringTable.Main_Reports_ContinueNumbering.Replace(" ", "");
                                    item.Header = StringTable.Main_Reports_ContinueNumbering;
                                    item.Click += new System.Windows.RoutedEventHandler(OnContinueNumberingClick);
                                    rTB.ContextMenu.Items.Add(item);
                                    item = new System.Windows.Controls.MenuItem();
                                    item.Name = StringTable.Main_Reports_RestartNumbering.Replace(" ", "");
                                    item.Header = StringTable.Main_Reports_RestartNumbering;
                                    item.Click += new System.Windows.RoutedEventHandler(OnRestartNumberingClick);
                                    rTB.ContextMenu.Items.Add(item);
                                }
                                else
                                {
                                    SetBullets.IsChecked = false;
                                    SetNumbering.IsChecked = false;
                                }
                            }
                            else
                            {
                                SetBullets.IsChecked = false;
                                SetNumbering.IsChecked = false;
                            }
                        }
                    }
                    else
                    {
                        int blockIndex = rTB.Document.Blocks.ToList().IndexOf(rTB.Selection.Start.Paragraph);
                        if (blockIndex < 0)
                            blockIndex = rTB.Document.Blocks.ToList().IndexOf(FindAncestorList(rTB.Selection.Start.Paragraph));
                        // Split always yields at least one part, so nLines is 1 or more. Each line
                        // is matched to the next top-level block, starting at blockIndex.
                        int nLines = rTB.Selection.Text.Split('\n').Length;
                        if (blockIndex > -1 && nLines > 0)
                        {
                            for (int i = 0; i < nLines && i + blockIndex < rTB.Document.Blocks.Count; i++)
                            {
                                List list = rTB.Document.Blocks.ElementAt(i + blockIndex) as List;
                                if (list != null)
                                {
                                    // In this branch the toggles can only be cleared, never set.
                                    // For example, bulleted, bulleted, then numbered blocks leave
                                    // Bullets unchanged but turn Numbering off after the first
                                    // block.
                                    SetBullets.IsChecked = list.MarkerStyle == TextMarkerStyle.Disc ? SetBullets.IsChecked : false;
                                    SetNumbering.IsChecked = list.MarkerStyle == TextMarkerStyle.Decimal ? SetNumbering.IsChecked : false;
                                }
                                else
                                {
                                    SetBullets.IsChecked = false;
                                    SetNumbering.IsChecked = false;
                                    // A non-list block clears both toggles, and setting i to
                                    // nLines ends the loop.
                                    i = nLines;
                                }
                            }
                        }
                    }

                    //FONT FAMILY
                    value = rTB.Selection.GetPropertyValue(TextElement.FontFamilyProperty);
                    if (value == DependencyProperty.UnsetValue)
                        cmbFontFamily.Text = "";
                    else if (cmbFontFamily.Text != value.ToString())
                        cmbFontFamily.Text = value.ToString();

                    // FONT SIZE
                    value = rTB.Selection.GetPropertyValue(TextElement.FontSizeProperty);
                    if (value == DependencyProperty.UnsetValue)
                        cmbFontSize.Text = "";
                    else if (cmbFontSize.Text != value.ToString())
                    {
                        //http://answers.unity3d.com/questions/1151174/wpf-text-size-does-not-match-the-numbers.html
                        double size = Math.Round((double)value * 0.74, 0, MidpointRounding.ToEven);
                        cmbFontSize.Text = size.ToString();
                    }

                    // FONT COLOR
                    value = rTB.Selection.GetPropertyValue(TextElement.ForegroundProperty);
                    // Only a solid brush updates the swatch. Any other brush, or UnsetValue for
                    // mixed colours, leaves the previous swatch colour.
                    if (value is SolidColorBrush)
                    {
                        rb_FontColor.Background = (SolidColorBrush)value;
                    }
                }
            }
        }

        private void OnContinueNumberingClick(object sender, RoutedEventArgs e)
        {
            // The view's menu command runs before any StartIndex is changed.
            currentView.MenuCommand("ContinueRestartNumbering");
            // The menu item's DataContext must be the ReportView that owns the rich text box.
            RichTextBox rTB = ((sender as MenuItem).DataContext as ReportView).RTBReport;

            int blockIndex = rTB.Document.Blocks.ToList().IndexOf(rTB.Selection.Start.Paragraph);
            if (blockIndex < 0)
                blockIndex = rTB.Document.Blocks.ToList().IndexOf(FindAncestorList(rTB.Selection.Start.Paragraph));
            if (blockIndex < 0) return;

            int index = 1;

            // A list in the first block has nothing before it to continue from, so nothing
            // changes.
            if (blockIndex - 1 < 0) return;
            Block block = rTB.Document.Blocks.ElementAt(blockIndex - 1);
            if (block != null && block is List)
            {
                // The preceding list's StartIndex plus one is used, so its item count is not
                // counted. If the previous list starts at 3, this list gets 4 and the following
                // decimal lists get 5, 6 and so on. A preceding block that is not a List leaves
                // numbering at 1.
                index = (rTB.Document.Blocks.ElementAt(blockIndex - 1) as List).StartIndex + 1;
            }

            for (int i = blockIndex; i < rTB.Document.Blocks.Count; i++)
            {
                Block blockI = rTB.Document.Blocks.ElementAt(i);
                // Renumbering covers only the unbroken run of decimal lists from the selected
                // block onward; the first paragraph or non-decimal list ends it.
                if (!(blockI is List)) break;
                if ((blockI as List).MarkerStyle != TextMarkerStyle.Decimal) break;
                (blockI as List).StartIndex = index;
                index++;
            }
        }
        private void OnRestartNumberingClick(object sender, RoutedEventArgs e)
        {
            currentView.MenuCommand("ContinueRestartNumbering");
            RichTextBox rTB = ((sender as MenuItem).DataContext as ReportView).RTBReport;

            int blockIndex = rTB.Document.Blocks.ToList().IndexOf(rTB.Selection.Start.Paragraph);
            if (blockIndex < 0)
                blockIndex = rTB.Document.Blocks.ToList().IndexOf(FindAncestorList(rTB.Selection.Start.Paragraph));
            if (blockIndex < 0) return;

            int index = 1;
            // Same walk as continue numbering, but always from 1. Three adjacent decimal lists
            // from the selection get StartIndex 1, 2 and 3.
            for (int i = blockIndex; i < rTB.Document.Blocks.Count; i++)
            {
                Block block = rTB.Document.Blocks.ElementAt(i);
                if (!(block is List)) break;
                if ((block as List).MarkerStyle != TextMarkerStyle.Decimal) break;
                (block as List).StartIndex = index;
                index++;
            }
        }

        List FindAncestorList(DependencyObject item)
        {
            // The check begins with the item itself, so a List passed in is returned as is. A null
            // item returns null, which makes the callers' IndexOf give -1.
            for (; item != null; item = LogicalTreeHelper.GetParent(item))
            {
                List listItem = item as List;
                if (listItem != null) return listItem;

            }
            return null;
        }

        private bool HasDocumentFile(string path)
        {
            // The path argument is not used; the answer is whether the active view's document file
            // exists on disk.
            return File.Exists(currentView.Document.Path);
        }
    }
}
