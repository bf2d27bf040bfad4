/*
 * Supplies part of an alarm grid control: attaching and detaching its container, preparing the
 * component when it loads, and building the list of alarm rows. LoadComponentData restores image
 * brushes and sets up the alarm-type options and panel visibility. When subscribed, it also
 * rebuilds columns and applies the events filter; at runtime it then puts absolute start and end
 * dates in order. BuildAlarmItems expands the configured tags and tag groups into one list without
 * repeated names. It then asks the alarm service for their configurations, and MapConfigsToItems
 * copies those onto the items that make up the returned collection.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Base;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Objects.Alarm;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        public override void LoadContainer()
        {
            // On a thread with this name, neither the base container nor the selectedGridIndex
            // back-reference is set up, so the rest of this method is skipped.
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();
            // The back-reference is set after the base load; CleanContainer clears it after the
            // base clean in the same order.
            selectedGridIndex.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            selectedGridIndex.Container = null;
        }

        protected override void LoadComponentData()
        {
            // A failed viability check returns before anything else, including the date correction
            // after the try block.
            if (!this.CheckViability())
            {
                return;
            }

            try
            {
                // Any exception from here to the end of the try is logged below, and the remaining
                // steps in the try are skipped.
                base.LoadComponentData();

                if (this.lineStyle != null && this.lineStyle.SelectedBrush != null)
                {
                    // When an image brush's bitmap has no UriSource, the bitmap is rebuilt from
                    // PathPicture. The same check repeats for each brush below. The casts and the
                    // Uri constructor can throw, which sends control to the catch block.
                    if (this.lineStyle.SelectedBrush is ImageBrush && ((BitmapImage)((ImageBrush)this.lineStyle.SelectedBrush).ImageSource).UriSource == null)
                    {
                        ((ImageBrush)this.lineStyle.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.lineStyle.PathPicture));
                    }
                }

                if (this.selectedLineStyle != null && this.selectedLineStyle.SelectedBrush != null)
                {
                    if (this.selectedLineStyle.SelectedBrush is ImageBrush && ((BitmapImage)((ImageBrush)this.selectedLineStyle.SelectedBrush).ImageSource).UriSource == null)
                    {
                        ((ImageBrush)this.selectedLineStyle.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.selectedLineStyle.PathPicture));
                    }
                }

                if (this.alternatedLineStyle != null && this.alternatedLineStyle.SelectedBrush != null)
                {
                    if (this.alternatedLineStyle.SelectedBrush is ImageBrush && ((BitmapImage)((ImageBrush)this.alternatedLineStyle.SelectedBrush).ImageSource).UriSource == null)
                    {
                        ((ImageBrush)this.alternatedLineStyle.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.alternatedLineStyle.PathPicture));
                    }
                }

                if (this.background != null && this.background.SelectedBrush != null)
                {
                    if (this.background.SelectedBrush is ImageBrush && ((BitmapImage)((ImageBrush)this.background.SelectedBrush).ImageSource).UriSource == null)
                    {
                        ((ImageBrush)this.background.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.background.PathPicture));
                    }
                }

                if (this.headerBackground != null && this.headerBackground.SelectedBrush != null)
                {
                    if (this.headerBackground.SelectedBrush is ImageBrush && ((BitmapImage)((ImageBrush)this.headerBackground.SelectedBrush).ImageSource).UriSource == null)
                    {
                        ((ImageBrush)this.headerBackground.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.headerBackground.PathPicture));
                    }
                }

                if (this.eventBrush != null && this.eventBrush.SelectedBrush != null)
                {
                    if (this.eventBrush.SelectedBrush is ImageBrush && ((BitmapImage)((ImageBrush)this.eventBrush.SelectedBrush).ImageSource).UriSource == null)
                    {
                        ((ImageBrush)this.eventBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.eventBrush.PathPicture));
                    }
                }

                // Fonts are applied before the grid event is attached and the columns are built
                // below.
                this.ApplyFontStyle();

                this.alarmGrid.SelectionChanged += new SelectionChangedEventHandler(this.OnGridSelectionChanged);

                // The four slots are filled by index. Index 3 is written before index 2, but each
                // index gets its own string. The selected index is cast straight to AlarmTypes
                // below, so slot order must follow that enum's values.
                this.alarmConfiguration.AlarmType.Options[0] = StringTable.GAlarmType_OptionOnline;
                this.alarmConfiguration.AlarmType.Options[1] = StringTable.GAlarmType_OptionHistory;
                this.alarmConfiguration.AlarmType.Options[3] = StringTable.GAlarmType_OptionEventAndHistory;
                this.alarmConfiguration.AlarmType.Options[2] = StringTable.GAlarmType_OptionEvent;
                // CanErase stays false while the grid type and panel visibility change, and is set
                // back to true once they are done.
                this.alarmConfiguration.GridConfig.CanErase = false;
                this.alarmConfiguration.GridConfig.Type = (AlarmTypes)this.alarmConfiguration.AlarmType.SelectedIndex;

                // Only index 0 hides the date panel; indexes 1 to 3 show it.
                if (this.alarmConfiguration.AlarmType.SelectedIndex == 0)
                {
                    this.alarmConfiguration.AlarmDates.IsVisible = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.alarmConfiguration.AlarmDates.IsVisible = System.Windows.Visibility.Visible;
                }

                // Index 2 hides the tag panel. No branch here makes it visible again for the other
                // indexes.
                if (this.alarmConfiguration.AlarmType.SelectedIndex == 2)
                {
                    this.alarmConfiguration.TagConfig.IsVisible = System.Windows.Visibility.Collapsed;
                }

                this.alarmConfiguration.GridConfig.CanErase = true;
                this.alarmConfiguration.GridConfig.IsLoaded = true;

                // In subscribed mode the grid allows one full-row selection and sorting, and its
                // columns are rebuilt before the filter from EventsFilter is applied.
                if (this.IsSubscribed)
                {
                    this.alarmConfiguration.AlarmDates.isRunning = true;
                    this.alarmGrid.SelectionMode = DataGridSelectionMode.Single;
                    this.alarmGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
                    this.RebuildGridColumns();

                    Dictionary<string, object> filter = this.AlarmConfiguration.EventsFilter.GetDicFilter();
                    this.Filter(filter, false);

                    // OnOpenValue is moved into Expression and then cleared, so it is applied only
                    // on the first load that finds it set.
                    if (this.SelectedGridIndex.OnOpenValue != null)
                    {
                        this.SelectedGridIndex.Expression = this.SelectedGridIndex.OnOpenValue;
                        this.SelectedGridIndex.OnOpenValue = null;
                    }

                    this.alarmGrid.CanUserSortColumns = true;
                }
                else if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    this.alarmConfiguration.AlarmDates.isRunning = false;
                    if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                    {
                        this.RebuildGridColumns();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is logged and not rethrown, so the date correction below still runs.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.CommonGraphics, ex.Message, ex);
            }

            // Runs only at runtime, for absolute dates where neither combo index equals 1.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime &&
                this.alarmDates != null &&
                this.alarmDates.IsAbsolut &&
                this.alarmDates.IndexCBStart != 1 &&
                this.alarmDates.IndexCBEnd != 1)
            {
                DateTime start, end;
                // Index 0 uses the stored date, falling back to now when it is null; any other
                // index uses now. The end date follows the same rule.
                if (this.alarmDates.IndexCBStart != 0)
                {
                    start = DateTime.Now;
                }
                else
                {
                    DateTime? date = this.alarmDates.StartDate;
                    start = date ?? DateTime.Now;
                }

                if (this.alarmDates.IndexCBEnd != 0)
                {
                    end = DateTime.Now;
                }
                else
                {
                    DateTime? date = this.alarmDates.EndDate;
                    end = date ?? DateTime.Now;
                }

                // A reversed range is swapped. For example, a stored start of 10:00 with an end
                // index of 2 at 09:00 gives StartDate 09:00 and EndDate 10:00. Note that the swap
                // writes EndDate even when the end index is not 0.
                if (start > end)
                {
                    this.alarmDates.StartDate = end;
                    this.alarmDates.EndDate = start;
                }
            }
        }

        /// <summary>
        /// Passing true reads TagConfig.InitialTags instead of TagConfig.Items. With no
        /// alarmConfiguration, an empty collection is returned.
        /// </summary>
        private PHIObservableCollectionWpf<GAlarmItem> BuildAlarmItems(bool getInitialTag)
        {
            PHIObservableCollectionWpf<GAlarmItem> content = new PHIObservableCollectionWpf<GAlarmItem>();
            // checkForDuplicated and lstItems are appended together in the same order, so name i
            // belongs to item i. The pairing with the service reply below depends on this.
            List<string> checkForDuplicated = new List<string>();
            List<GAlarmItem> lstItems = new List<GAlarmItem>();
            if (this.alarmConfiguration != null)
            {
                IList<GAlarmItem> tagsItems = null;
                if (getInitialTag == false)
                {
                    tagsItems = this.alarmConfiguration.TagConfig.Items;
                }
                else
                {
                    tagsItems = this.alarmConfiguration.TagConfig.InitialTags;
                }

                foreach (var tag in tagsItems)
                {
                    try
                    {
                        if (!tag.IsGroup)
                        {
                            // A plain tag is kept as the configured instance itself, and only the
                            // first occurrence of a name is kept.
                            if (!checkForDuplicated.Contains(tag.TagName))
                            {
                                checkForDuplicated.Add(tag.TagName);
                                lstItems.Add(tag);
                            }
                        }
                        else
                        {
                            List<string> tagsFromGroup;
                            // A group is resolved by GroupId when one is set, otherwise by its
                            // name. ViewerTagManager is used while it is running, and the group
                            // editor utility is used otherwise.
                            if (string.IsNullOrEmpty(tag.GroupId))
                            {
                                tagsFromGroup = Kernel.Tag.ViewerTagManager.IsRunning ? 
                                    Kernel.Tag.ViewerTagManager.GetTagsFromGroup(tag.TagName, true) : 
                                    TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroup(tag.TagName, false);
                            }
                            else
                            {
                                tagsFromGroup = Kernel.Tag.ViewerTagManager.IsRunning ? 
                                    Kernel.Tag.ViewerTagManager.GetTagsFromGroupId(tag.GroupId) : 
                                    TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroupId(tag.GroupId);
                            }

                            foreach (var tagFromGroup in tagsFromGroup)
                            {
                                if (!checkForDuplicated.Contains(tagFromGroup))
                                {
                                    // Each group member becomes a new item, with its description
                                    // filled in when the tag's Description property is found.
                                    GAlarmItem newAlarmProp = new GAlarmItem(tagFromGroup);
                                    ITagProperty tagDescriptionPropery = Kernel.Tag.ViewerTagManager.GetTagProperty(newAlarmProp.TagName, ConfigSuite.Tags.Tag.Property.Description, false);
                                    if (tagDescriptionPropery != null)
                                    {
                                        newAlarmProp.TagDescription = tagDescriptionPropery.ValueString;
                                    }

                                    lstItems.Add(newAlarmProp);
                                    checkForDuplicated.Add(tagFromGroup);
                                }
                            }
                        }
                    }
                    catch { }
                }

                // If the client is null, a connection is opened before the request.
                if (this.alarmServiceClient == null)
                {
                    this.ConnectAlarmService();
                }

                // The request sends the deduplicated names in the order they were collected.
                var confs = this.alarmServiceClient.GetAlarmsConfiguration(checkForDuplicated);

                Dictionary<GAlarmItem, AlarmConfigItem> tagAlarmDict = new Dictionary<GAlarmItem, AlarmConfigItem>();
                // Configurations are paired with items by position, and only when the counts
                // match. For example, 3 items with 2 replies, or a null reply, produce an empty
                // collection.
                if (confs != null && lstItems.Count == confs.Count)
                {
                    for (int i = 0; i < confs.Count; i++)
                    {
                        tagAlarmDict.Add(lstItems[i], confs[i]);
                    }
                }

                MapConfigsToItems(tagAlarmDict, content);
            }

            return content;
        }

        /// <summary>
        /// Works through each pairing, clearing the item's alarm properties, copying the
        /// configuration fields into it and adding it to content. Plain tags are the TagConfig
        /// instances themselves, so those instances are modified in place.
        /// </summary>
        private void MapConfigsToItems(Dictionary<GAlarmItem, AlarmConfigItem> tagAlarmDict, PHIObservableCollectionWpf<GAlarmItem> content)
        {
            foreach (var tag in tagAlarmDict)
            {
                GAlarmItem alarmProp = tag.Key;
                alarmProp.AlarmProperties.Clear();
                this.CopyAlarmFields(alarmProp, tag.Value);
                content.Add(alarmProp);
            }
        }
    }
}
