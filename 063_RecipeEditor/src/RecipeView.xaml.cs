/*
 * Handles smart-recipe editing in the recipe view: a double click points the selected smart item
 * at the caret line, and a context-menu item or a one-letter key sets its first, second or third
 * anchor from the text at the caret. The selected item is the first SmartItem whose IsSel is set.
 * Both paths call ColorAnchors with true before the change and with false after it, then refresh
 * the item's datagrid row. Each change is wrapped in history BeginCompoundDo/EndCompoundDo so it
 * undoes as one step.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using RecipeEditor.Objects.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RecipeEditor
{
    /// <summary>
    /// Interaction logic for RecipeView.xaml
    /// </summary>
    public partial class RecipeView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Closes the open compound step if a history exists; canStopCompoundDo is not read.
        /// </summary>
        public void EndUndo(bool canStopCompoundDo)
        {
            if (history != null)
            {
                history.EndCompoundDo();
            }
        }

        private void rtbSmartEditor_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when no smart item is selected.
            object clickedSmartConfig = Settings.SmartConfig.SmartItems.FirstOrDefault(s => s.IsSel);
            if (clickedSmartConfig != null)
            {
                settings.ColorAnchors(true, rtbSmartEditor, null, "");
                GetRecipeSmartClicked(ref clickedSmartConfig);
                settings.ColorAnchors(false, rtbSmartEditor, null, "");
                OnUpdateRecipeDatagrid(Settings.SmartConfig.SmartItems.IndexOf(clickedSmartConfig as SmartItem));
                // Collapses the selection to its start so no text stays selected after the click.
                rtbSmartEditor.Selection.Select(rtbSmartEditor.Selection.Start, rtbSmartEditor.Selection.Start);
            }
        }

        private void SmartEditor_MouseMenuItemClick(object sender, RoutedEventArgs e)
        {
            // A value of -1 means no anchor slot was matched; SmartConfigManagement then uses slot
            // 0.
            int index = -1;
            object smartConfig = Settings.SmartConfig.SmartItems.FirstOrDefault(s => s.IsSel);

            if (smartConfig == null)
            {
                return;
            }

            SmartItem smartItem = (SmartItem)smartConfig;

            // The item must already have a selected anchor.
            if (smartItem.Anchors.FirstOrDefault(a => a.IsSel) == null)
            {
                return;
            }

            if ((sender is MenuItem) == false)
            {
                //sender from whatever editor, not only the menu item, manual parser only
                if (sender is string)
                {
                    // Key input needs the item to already have a ValueAnchored value.
                    if (string.IsNullOrEmpty(smartItem.ValueAnchored))
                    {
                        return;
                    }

                    // Maps "F", "S" and "T" to slots 0, 1 and 2; any other string leaves -1.
                    string key = sender as string;
                    if (key == "F")
                    {
                        index = 0;
                    }
                    else if (key == "S")
                    {
                        index = 1;
                    }
                    else if (key == "T")
                    {
                        index = 2;
                    }

                    // The second or third slot is only filled after the slot before it: "T"
                    // returns when Anchors[1].Anchor is empty.
                    if (index == 1 || index == 2)
                    {
                        if (string.IsNullOrEmpty(smartItem.Anchors[index - 1].Anchor))
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                MenuItem item = sender as MenuItem;

                // Matches the header against localized strings; an unmatched header leaves -1.
                if ((item.Header).ToString() == StringTable.SmartRecipe_AddFirstAnchor)
                {
                    index = 0;
                }
                else if ((item.Header).ToString() == StringTable.SmartRecipe_AddSecondAnchor)
                {
                    index = 1;
                }
                else if ((item.Header).ToString() == StringTable.SmartRecipe_AddThirdAnchor)
                {
                    index = 2;
                }
            }

            settings.ColorAnchors(true, rtbSmartEditor, smartItem, "");
            SmartConfigManagement(index, ref smartConfig);
            settings.ColorAnchors(false, rtbSmartEditor, smartItem, "");

            OnUpdateRecipeDatagrid(Settings.SmartConfig.SmartItems.IndexOf(smartItem));
        }

        private void GetRecipeSmartClicked(ref object smartConfig)
        {
            SmartItem smartItem = smartConfig as SmartItem;

            if (smartItem == null)
            {
                return;
            }

            history.BeginCompoundDo();

            // Cleared first, so GetRecipeInfoAndOffset is given empty anchor text.
            smartItem.ValueAnchored = "";
            int oldLine = smartItem.Line;
            smartItem.Line = GetRecipeCaret();

            if (smartItem.Line >= 0)
            {
                int[] result = GetRecipeInfoAndOffset(smartItem.Line, smartItem.ValueAnchored);
                // Token changes only when the lookup returns both token and offset.
                if (result.Length == 2)
                {
                    smartItem.Token = result[0];
                }
            }

            foreach (AnchorItem anchorItem in smartItem.Anchors)
            {
                if (string.IsNullOrEmpty(anchorItem.Anchor) == false)
                {
                    anchorItem.Line += oldLine - smartItem.Line;
                }
            }

            smartItem.ValueAnchored = GetRecipeAnchor();

            history.EndCompoundDo();
        }

        private void SmartConfigManagement(int element, ref object smartConfig)
        {
            SmartItem smartItem = smartConfig as SmartItem;

            if (smartItem == null)
            {
                return;
            }

            // Turns the -1 "no match" value into slot 0.
            if (element < 0)
            {
                element = 0;
            }

            string anchorText = GetRecipeAnchor();
            int line = GetRecipeCaret();

            int[] result = GetRecipeInfoAndOffset(line, anchorText);
            line = line - smartItem.Line;
            int token = -1;
            int offset = 0;
            // Without a full result, token stays -1 and offset 0.
            if (result.Length == 2)
            {
                token = result[0];
                offset = result[1];
            }

            // An anchor with the same text, relative line and token is rejected with a warning,
            // before any undo step is opened.
            AnchorItem oldItem = smartItem.Anchors.FirstOrDefault(a => a.Anchor == anchorText && a.Line == line && a.Token == token);
            if (oldItem != null)
            {
                Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(StringTable.SmartRecipe_AnchorAlreadyExists, Document.Name));
                return;
            }

            AnchorItem anchorItem = smartItem.Anchors[element];

            history.BeginCompoundDo();

            if (string.IsNullOrEmpty(anchorText))
            {
                anchorItem.Line = 0;
                anchorItem.Token = 0;
                anchorItem.Offset = -1;
            }
            else
            {
                anchorItem.Line = line;
                anchorItem.Token = token;
                anchorItem.Offset = offset;
            }
            anchorItem.Anchor = anchorText;

            history.EndCompoundDo();
        }
    }
}
