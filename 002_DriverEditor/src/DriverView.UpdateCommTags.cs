/*
 * Applies communication-tag changes from the driver's item list and lets the user settle the items
 * whose tag IsTagConfigured reports as already configured. UpdateCommTags walks driverItems2.
 * Renamed items get RemoveComm and then UpdateComm, items in addedItems get UpdateComm, and any
 * other item is reconfigured only when hasChangeConfig finds a difference from its existing tag.
 * Conflicting renames and additions are gathered and shown in one dialog, whose returned items
 * decide which of them are applied or dropped. Selection changes in the tags grid revalidate the
 * current item.
 */
#region Using
using Kernel;
using Editors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Kernel.Helpers.Drivers;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Collections.Generic;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;
using WPFHelpers.Collections;
using WPFHelpers.MockHelper;
using Editors.Controls;
#endregion

namespace DriverEditor
{
    /// <summary>
    /// Interação lógica para DriverView.xam
    /// </summary>
    public partial class DriverView : ScrollViewer
    {

        #region Update CommTags
        public void UpdateCommTags()
        {
            // Keyed by item, so an entry the user picks in the dialog can be traced back to the
            // item it came from.
            Dictionary<IDriverItem, TagsListErrorItem> errors = new Dictionary<IDriverItem, TagsListErrorItem>();

            foreach (var driverItem in driverItems2)
            {
                // The rename test ignores case: an OldTag of "pump1" with a Tag of "PUMP1" is not
                // a rename and falls through to the later branches. A null or empty OldTag never
                // counts as a rename.
                if (!string.IsNullOrEmpty(driverItem.OldTag) && !driverItem.OldTag.ToUpper().Equals(driverItem.Tag.ToUpper()))
                {
                    // The old communication is removed before the conflict check, so a conflicting
                    // rename stays without communication unless the dialog applies it.
                    RemoveComm(driverItem);
                    if (IsTagConfigured(driverItem))
                    {
                        TagsListErrorItem err = new TagsListErrorItem()
                        {
                            Tag = new TagsListItem()
                            {
                                Tag = driverItem.Tag,
                                Action = TGAction.Rename,
                            },
                            Message = string.Format(StringTable.TagsGrid_CommConfiguredAnotherServer, driverItem.Tag),
                        };

                        errors.Add(driverItem, err);
                    }
                    else
                    {
                        UpdateComm(driverItem);
                    }
                }
                else if (addedItems.Contains(driverItem))
                {
                    if (IsTagConfigured(driverItem))
                    {
                        TagsListErrorItem err = new TagsListErrorItem()
                        {
                            Tag = new TagsListItem()
                            {
                                Tag = driverItem.Tag,
                                Action = TGAction.Add,
                            },
                            Message = string.Format(StringTable.TagsGrid_CommConfiguredAnotherServer, driverItem.Tag),
                        };

                        errors.Add(driverItem, err);
                    }
                    else
                    {
                        UpdateComm(driverItem);
                    }
                }
                else
                {
                    // Only the first enumerated entry is used, because every path through the loop
                    // body ends in break.
                    using (Kernel.Tag.GeneralTagEnumerator enumerator = new Kernel.Tag.GeneralTagEnumerator($"@{driverItem.Tag}"))
                    {
                        while (enumerator.MoveNext())
                        {
                            Kernel.Tag.TagManager tm = Kernel.Tag.TagManager.GetManagerFromTagName(enumerator.Current.MainTag);

                            // If the lookup fails and the main tag starts with "@", the lookup is
                            // retried without the prefix.
                            if (tm == null && enumerator.Current.MainTag.StartsWith("@"))
                                tm = Kernel.Tag.TagManager.GetManagerFromTagName(enumerator.Current.MainTag.Substring(1));

                            // With no manager the item is left unchanged.
                            if (tm == null)
                                break;

                            var tag = tm.GetTag(driverItem.Tag, false);
                            // The same prefix fallback is applied to the tag itself when the first
                            // lookup returns a dummy tag.
                            if (Kernel.Tag.TagManager.IsDummyTag(tag) && driverItem.Tag.StartsWith("@"))
                                tag = tm.GetTag(driverItem.Tag.Substring(1), false);

                            // Communication is rewritten only when the item's settings differ from
                            // the existing tag.
                            if (driverItem.hasChangeConfig(tag))
                                UpdateComm(driverItem);
                            break;
                        }
                    }
                }
            }

            if (errors.Count > 0)
            {
                TagsGridErrors tge = new TagsGridErrors(errors.Values.ToList());
                // Under unit tests no owner window is attached to the dialog.
                if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest)
                {
                    tge.Owner = WPFHelpers.MockHelper.Mock.MainWindow;
                    tge.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                // The dialog is shown through the Mock notification object, and the chosen items
                // are read back from it.
                WPFHelpers.MockHelper.Mock.notification.genericWindow = tge;

                bool? dialogResult = WPFHelpers.MockHelper.Mock.notification.GenericShowDialog();

                // A null or false result leaves every conflicting item unapplied, although the
                // errors are still cleared afterwards.
                if (dialogResult.GetValueOrDefault())
                {
                    foreach (TagsListItem t in WPFHelpers.MockHelper.Mock.notification.updateCommItems)
                    {
                        ItemContext itemContext = new ItemContext();
                        itemContext.ListItem = t;

                        ErrorContext errorContext = new ErrorContext();
                        // The returned list item is matched to its error value, and that value to
                        // its dictionary entry, using the matching rules of ItemContext and
                        // ErrorContext.
                        errorContext.ExpectedValue = errors.Values.FirstOrDefault(itemContext.MatchesListItem);
                        errorContext.Entry = errors.FirstOrDefault(errorContext.MatchesErrorValue);

                        // Rename and Add apply the communication despite the conflict, while
                        // Delete removes the matching item from driverItems2.
                        if (t.Action == TGAction.Rename || t.Action == TGAction.Add)
                        {
                            UpdateComm(errorContext.Entry.Key);
                        }
                        else if (t.Action == TGAction.Delete)
                        {
                            var driverItem = driverItems2.FirstOrDefault(errorContext.MatchesEntryKey);
                            if (driverItem != null)
                                driverItems2.Remove(driverItem);
                        }
                    }
                }

                errors.Clear();
            }
        }
        #endregion
        #region Validate

        /// <summary>
        /// The current grid item is validated; an item that is not an IDriverItem is passed on as
        /// null.
        /// </summary>
        private void OnGridSelectionChanged(object sender, RoutedEventArgs e)
        {
            var dg = GetTagsGrid();
            if (dg != null)
                if (dg.CurrentItem != null)
                    ValidateUpdateItem(dg.CurrentItem as IDriverItem);
        }

        #endregion
    }
}
