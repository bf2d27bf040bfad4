/*
 * Code-behind for the data exchange broker dialog. It creates local proxy tags from bulk plan
 * items and saves the tag tree they belong to. It also loads plan items into the shared
 * BulkPlanItems, BulkItemResults and ItemsByKey collections and subscribes to their selection
 * changes. Selection changes flow through OnItemPropertyChanged into the summary text, the ACL
 * rows, and the button styles and states.
 */
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.DataExchange;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private void RefreshLinkDocumentText ( )
        {
            // Returns early while the text box does not exist yet, so calls made before the
            // controls are created do nothing.
            if ( txtLinkDocumentValue == null )
            {
                return;
            }

            var selectedTag = ResolveTagByName ( tpLinkLocalTag?.TPNameTag );
            // Shows an empty string when the picker has no name or the name resolves to no tag.
            txtLinkDocumentValue.Text = selectedTag == null
                ? ""
                : GetTargetDocumentName ( selectedTag );
        }

        private string GetFirstNamespace ( )
        {
            var destination = NamespacePaths.FirstOrDefault ( );
            // An empty collection or a null first entry gives "", and surrounding whitespace is
            // dropped, so " ns " becomes "ns".
            return ( destination ?? "" ).Trim ( );
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, with a user-facing reason in message.
        /// The order is: item present, data type mappable, name unused, tag created, tag
        /// reloadable, proxy settings applied. The tree is saved only after every step succeeds.
        /// </summary>
        private bool TryCreateLocalTag ( DataExchangeBulkPlanItem item, string rootPath, out string message )
        {
            message = "";

            if ( item == null )
            {
                message = "Remote import item is required.";
                return false;
            }

            if ( !DataExchangeNamespaceBulkPlanner.TryMapDataTypeToTagTypeName ( item.DataType, out var tagTypeName ) )
            {
                message = $"Remote data type '{item.DataType}' cannot be created as an atomic SmartView tag.";
                return false;
            }

            // A name counts as taken if either the tag manager or the dialog's own TagExists
            // lookup finds it.
            if ( TagManager.GetITag ( item.LocalTagName ) != null || TagExists ( item.LocalTagName ) )
            {
                message = $"Local tag '{item.LocalTagName}' already exists.";
                return false;
            }

            if ( !TagManager.CreateTag ( rootPath, item.LocalTagName, tagTypeName ) )
            {
                message = $"Could not create local tag '{item.LocalTagName}' in '{rootPath}'.";
                return false;
            }

            // Looks the tag up again by name because CreateTag only reports success and does not
            // return the tag.
            var tag = TagManager.GetITag ( item.LocalTagName );
            if ( tag == null )
            {
                message = $"Local tag '{item.LocalTagName}' was created but could not be loaded.";
                return false;
            }

            // On failure the planner fills message through the ref argument, so nothing is set
            // here.
            if ( !DataExchangeNamespaceBulkPlanner.ApplyRemoteProxySettings ( tag, item, ref message ) )
            {
                return false;
            }

            SaveTagAndParents ( tag );
            return true;
        }

        /// <summary>
        /// Turns the tag back into a plain local tag: not remote, read-only, writes disabled and
        /// not published. A null tag is ignored.
        /// </summary>
        private static void ClearRemoteSettings ( ITag tag )
        {
            if ( tag == null )
            {
                return;
            }

            tag.IsRemoteTag = false;
            tag.RemoteConnectionName = "";
            tag.RemoteSourceAddress = "";
            tag.RemoteSourceApplicationName = "";
            tag.RemoteNamespacePath = "";
            tag.RemoteReadOnly = true;
            tag.RemoteWriteEnabled = false;
            tag.PublishEnabled = false;
        }

        private static void SaveTagAndParents ( ITag tag )
        {
            try
            {
                // Climbs from the tag's parent to the topmost ancestor so a single Save covers the
                // whole tree. A null tag or a tag without a parent saves nothing.
                var root = tag?.GetParent ( );
                while ( root?.Parent != null )
                {
                    root = root.Parent;
                }

                root?.Save ( );
            }
            catch
            {
                // If saving throws, the tag manager is only flagged as changed, which leaves the
                // save for later.
                TagManager.SetChanged ( );
            }
        }

        private void LoadPlanItems ( IEnumerable<DataExchangeBulkPlanItem> items )
        {
            // Detaches handlers from the previous items first, so a reload leaves no item raising
            // events twice.
            foreach ( var item in BulkPlanItems )
            {
                if ( item != null )
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }

            BulkPlanItems.Clear ( );
            BulkItemResults.Clear ( );
            ItemsByKey.Clear ( );

            foreach ( var item in items ?? Enumerable.Empty<DataExchangeBulkPlanItem> ( ) )
            {
                // Null entries are still added to BulkPlanItems below, but they get no handler,
                // result row or key.
                if ( item != null )
                {
                    item.PropertyChanged += OnItemPropertyChanged;

                    var action = ClassifyAction ( item.Action );
                    var actionText = FormatOperationLabel ( action, item.Action );
                    var rowKey = BuildPlanItemKey ( item );
                    var row = new ActionContext ( );
                    row.SetKind ( action );
                    row.SetName ( actionText );
                    row.SetCategory ( rowKey );
                    row.Action = item.Action ?? "";

                    BulkItemResults [ item ] = row;
                    if ( !string.IsNullOrWhiteSpace ( rowKey ) )
                    {
                        // Items with a blank key are left out of ItemsByKey. When two items share
                        // a key, the later item replaces the earlier one.
                        ItemsByKey [ rowKey ] = item;
                    }
                }

                BulkPlanItems.Add ( item );
            }

            // Runs after all collections are rebuilt because the filter, summary, tag rows and
            // status all read them.
            ApplyNamespaceFilter ( );
            UpdateSelectionSummary ( );
            RebuildTagRows ( GetAllTags ( ).ToList ( ) );
            UpdateStatusRow ( );
        }

        private void OnItemPropertyChanged ( object sender, PropertyChangedEventArgs e )
        {
            // Only changes to the apply checkbox matter here; every other property change is
            // ignored.
            if ( !string.Equals ( e.PropertyName, nameof ( DataExchangeBulkPlanItem.IsSelectedForApply ), StringComparison.Ordinal ) )
            {
                return;
            }

            // The summary is refreshed even when the sender is not a plan item.
            UpdateSelectionSummary ( );

            var planItem = sender as DataExchangeBulkPlanItem;
            if ( planItem == null )
            {
                return;
            }

            // Refreshes every ACL rule row bound to this item so its checkbox matches the item's
            // new state.
            foreach ( var row in AclRuleRows.Where ( row => row.PlanItem == planItem ) )
            {
                row.RefreshSelection ( );
            }
        }

        private void UpdateSelectionSummary ( )
        {
            if ( txtNamespaceSelectionSummary == null )
            {
                return;
            }

            // Null entries are left out of both counts. For example, three items with one selected
            // pass 1 and 3 to the format string.
            var selectedCount = BulkPlanItems.Count ( item => item != null && item.IsSelectedForApply );
            var totalCount = BulkPlanItems.Count ( item => item != null );
            txtNamespaceSelectionSummary.Text = string.Format (
                CultureInfo.InvariantCulture,
                StringTable.DataExchangeBroker_NamespaceSelectionSummaryFormat,
                selectedCount,
                totalCount );

            // The summary change also drives the consume button style, the button enabled states
            // and the section headers.
            UpdateConsumeButtonStyle ( );
            UpdateButtonStates ( );
            UpdateSectionHeaders ( );
        }

        private void UpdateApplyButtonStyle ( )
        {
            if ( btnApplyPublishChanges == null )
            {
                return;
            }

            // The button is emphasized with the link and active-section brushes when at least one
            // item matches IsPublishItemNonNull; otherwise it uses its default apply brushes.
            var hasSelectedApplyItem = BulkPlanItems.Count ( IsPublishItemNonNull ) > 0;
            if ( hasSelectedApplyItem )
            {
                btnApplyPublishChanges.Background = BrushLink;
                btnApplyPublishChanges.Foreground = ActiveSectionBrush;
                btnApplyPublishChanges.BorderBrush = ActiveSectionBrush;
                btnApplyPublishChanges.FontWeight = FontWeights.SemiBold;
            }
            else
            {
                btnApplyPublishChanges.Background = ApplyBackgroundBrush;
                btnApplyPublishChanges.Foreground = ApplyForegroundBrush;
                btnApplyPublishChanges.BorderBrush = ApplyBorderBrush;
                btnApplyPublishChanges.FontWeight = FontWeights.Normal;
            }
        }

        private void UpdateConsumeButtonStyle ( )
        {
            if ( btnConsumeOpenReview == null )
            {
                return;
            }

            // Same emphasis rule as the apply button, but driven by IsConsumeItemNonNull and
            // falling back to the consume brushes.
            var hasSelectedOpenReviewItem = BulkPlanItems.Count ( IsConsumeItemNonNull ) > 0;
            if ( hasSelectedOpenReviewItem )
            {
                btnConsumeOpenReview.Background = BrushLink;
                btnConsumeOpenReview.Foreground = ActiveSectionBrush;
                btnConsumeOpenReview.BorderBrush = ActiveSectionBrush;
                btnConsumeOpenReview.FontWeight = FontWeights.SemiBold;
            }
            else
            {
                btnConsumeOpenReview.Background = ConsumeBackgroundBrush;
                btnConsumeOpenReview.Foreground = ConsumeForegroundBrush;
                btnConsumeOpenReview.BorderBrush = ConsumeBorderBrush;
                btnConsumeOpenReview.FontWeight = FontWeights.Normal;
            }
        }
    }
}
