/*
 * Prepares a runtime or editor alarm table and builds its rows. LoadComponentData reloads image
 * brushes that lack a source URI, applies the font, hooks grid selection and localizes the four
 * alarm-type options. It then shows or hides the date and tag panels for the chosen type, and
 * builds the grid with filters when subscribed, or without them in the editor. BuildAlarmItems
 * expands tag groups into single tags, removes duplicates and asks the alarm service client for
 * their configurations, pairing them by position. Row selection is written into the
 * SelectedGridIndex expression, and a tag collection change rebuilds the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using DynamicExpresso;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Point = System.Windows.Point;
using WPFHelpers.Controls;
using WPFHelpers.Collections;
using Path = System.IO.Path;
using System.IO;
using System.Windows.Documents;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Graphical object that represents a alarm table.
    /// </summary>
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Methods

        /// <summary>
        /// Loads the component's data.
        /// </summary>
        protected override void LoadComponentData()
        {
            // When the viability check fails, nothing below runs, including the runtime date swap
            // after the try block.
            if (!base.CheckViability())
            {
                return;
            }

            try
            {
                // Base data loads before any field below is read. An exception here goes to the
                // catch, so the whole setup block is skipped but still logged.
                base.LoadComponentData();

                //Seleção das linhas
                {
                    // Image brushes whose BitmapImage has no UriSource get a new BitmapImage built
                    // from PathPicture. The same repair follows for the alternated, selected,
                    // background, header background and header foreground brushes.
                    if (this.lineStyleBrush != null && this.lineStyleBrush.SelectedBrush != null)
                    {
                        if (this.lineStyleBrush.SelectedBrush is ImageBrush)
                        {
                            // An ImageSource that isn't a BitmapImage makes this cast throw, and
                            // new Uri throws on a relative path. Either way the catch logs it and
                            // the rest of the setup is skipped.
                            if (((BitmapImage)((ImageBrush)this.lineStyleBrush.SelectedBrush).ImageSource).UriSource == null)
                            {
                                ((ImageBrush)this.lineStyleBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.lineStyleBrush.PathPicture));
                            }
                        }
                    }
                    if (this.alternatedLineStyleBrush != null && this.alternatedLineStyleBrush.SelectedBrush != null)
                    {
                        if (this.alternatedLineStyleBrush.SelectedBrush is ImageBrush)
                        {
                            if (((BitmapImage)((ImageBrush)this.alternatedLineStyleBrush.SelectedBrush).ImageSource).UriSource == null)
                            {
                                ((ImageBrush)this.alternatedLineStyleBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.alternatedLineStyleBrush.PathPicture));
                            }
                        }
                    }
                    if (this.selectedLineStyleBrush != null && this.selectedLineStyleBrush.SelectedBrush != null)
                    {
                        if (this.selectedLineStyleBrush.SelectedBrush is ImageBrush)
                        {
                            if (((BitmapImage)((ImageBrush)this.selectedLineStyleBrush.SelectedBrush).ImageSource).UriSource == null)
                            {
                                ((ImageBrush)this.selectedLineStyleBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.selectedLineStyleBrush.PathPicture));
                            }
                        }
                    }
                }

                //Cor de fundo
                {
                    if (this.backgroundBrush != null && this.backgroundBrush.SelectedBrush != null)
                    {
                        if (this.backgroundBrush.SelectedBrush is ImageBrush)
                        {
                            if (((BitmapImage)((ImageBrush)this.backgroundBrush.SelectedBrush).ImageSource).UriSource == null)
                            {
                                ((ImageBrush)this.backgroundBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.backgroundBrush.PathPicture));
                            }
                        }
                    }
                }

                //Cabeçalho
                {
                    if (this.headerBackgroundBrush != null && this.headerBackgroundBrush.SelectedBrush != null)
                    {
                        if (this.headerBackgroundBrush.SelectedBrush is ImageBrush)
                        {
                            if (((BitmapImage)((ImageBrush)this.headerBackgroundBrush.SelectedBrush).ImageSource).UriSource == null)
                            {
                                ((ImageBrush)this.headerBackgroundBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.headerBackgroundBrush.PathPicture));
                            }
                        }
                    }
                }

                {
                    if (this.headerForegroundBrush != null && this.headerForegroundBrush.SelectedBrush != null)
                    {
                        if (this.headerForegroundBrush.SelectedBrush is ImageBrush)
                        {
                            if (((BitmapImage)((ImageBrush)this.headerForegroundBrush.SelectedBrush).ImageSource).UriSource == null)
                            {
                                ((ImageBrush)this.headerForegroundBrush.SelectedBrush).ImageSource = new BitmapImage(new Uri(this.headerForegroundBrush.PathPicture));
                            }
                        }
                    }
                }

                // Font settings are pushed to the grid before it is built.
                this.ApplyGridFont();
                // The handler turns each row selection into the SelectedGridIndex expression,
                // unless a reload is pending.
                this.alarmGrid.SelectionChanged += new SelectionChangedEventHandler(OnGridSelectionChanged);

                this.alarmConfiguration.AlarmType.Options[0] = StringTable.GAlarmType_OptionOnline;
                this.alarmConfiguration.AlarmType.Options[1] = StringTable.GAlarmType_OptionHistory;
                this.alarmConfiguration.AlarmType.Options[2] = StringTable.GAlarmType_OptionEvent;
                this.alarmConfiguration.AlarmType.Options[3] = StringTable.GAlarmType_OptionEventAndHistory;

                this.alarmConfiguration.GridConfig.CanErase = false;
                this.alarmConfiguration.GridConfig.Type = (AlarmTypes)this.alarmConfiguration.AlarmType.SelectedIndex;

                // Index 0, the online option, hides the date range. Every other option shows it.
                if (this.alarmConfiguration.AlarmType.SelectedIndex == 0)
                {
                    this.alarmConfiguration.AlarmDates.IsVisible = Visibility.Collapsed;
                }
                else
                {
                    this.alarmConfiguration.AlarmDates.IsVisible = Visibility.Visible;
                }

                // Only index 2, the event option, hides the tag panel. No other index makes it
                // visible again here.
                if (this.alarmConfiguration.AlarmType.SelectedIndex == 2)
                {
                    this.alarmConfiguration.TagConfig.IsVisible = Visibility.Collapsed;
                }

                this.alarmConfiguration.GridConfig.CanErase = true;
                this.alarmConfiguration.GridConfig.IsLoaded = true;

                // Subscribed path: dates are marked running, selection is limited to one full row,
                // the grid is built, and then the EventsFilter dictionary is applied with a false
                // second argument.
                if (base.IsSubscribed)
                {
                    this.alarmConfiguration.AlarmDates.isRunning = true;
                    this.alarmGrid.SelectionMode = DataGridSelectionMode.Single;
                    this.alarmGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
                    this.BuildGrid();

                    Dictionary<string, object> filters = this.AlarmConfiguration.EventsFilter.GetDicFilter();
                    this.Filter(filters, false);

                    // OnOpenValue is applied once: it becomes the expression and is then cleared,
                    // so a later load leaves the current expression alone.
                    if (this.SelectedGridIndex.OnOpenValue != null)
                    {
                        this.SelectedGridIndex.Expression = this.SelectedGridIndex.OnOpenValue;
                        this.SelectedGridIndex.OnOpenValue = null;
                    }

                    // Column sorting is enabled only after the grid has been built and filtered.
                    this.alarmGrid.CanUserSortColumns = true;
                }
                else if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // Editor path: dates are not running, and the grid is built without filters.
                    this.alarmConfiguration.AlarmDates.isRunning = false;

                    // While the application is being validated, no grid is built at all.
                    if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                    {
                        this.BuildGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the Alarm source and not rethrown. The object keeps
                // whatever state it reached.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Alarm, ex.Message, ex);
            }

            // This runs even after a logged failure, but only at runtime. It needs absolute dates
            // with neither combo at index 1.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (this.alarmDatesEdit != null && this.alarmDatesEdit.IsAbsolut &&
                    this.alarmDatesEdit.IndexCBStart != 1 && this.alarmDatesEdit.IndexCBEnd != 1)
                {
                    // At index 0 the stored date is used when present. Any other index, or a
                    // missing date, falls back to DateTime.Now.
                    DateTime beginDate = this.alarmDatesEdit.IndexCBStart == 0 && this.alarmDatesEdit.StartDate != null ? this.alarmDatesEdit.StartDate.Value : DateTime.Now;
                    DateTime endDate = this.alarmDatesEdit.IndexCBEnd == 0 && this.alarmDatesEdit.EndDate != null ? this.alarmDatesEdit.EndDate.Value : DateTime.Now;

                    // Reversed bounds are swapped into the stored dates. For example, a start of
                    // 10:00 and an end of 09:00 become a start of 09:00 and an end of 10:00, even
                    // when one of them came from DateTime.Now.
                    if (beginDate > endDate)
                    {
                        this.alarmDatesEdit.StartDate = endDate;
                        this.alarmDatesEdit.EndDate = beginDate;
                    }
                }
            }
        }

        /// <summary>
        /// createGrid picks InitialTags and false picks the live Items. With no alarmConfiguration,
        /// an empty collection is returned.
        /// </summary>
        private PHIObservableCollectionWpf<GAlarmItem> BuildAlarmItems(bool createGrid)
        {
            PHIObservableCollectionWpf<GAlarmItem> result = new PHIObservableCollectionWpf<GAlarmItem>();
            List<string> alarmGroupTags = new List<string>();
            List<GAlarmItem> list = new List<GAlarmItem>();

            if (this.alarmConfiguration != null)
            {
                IEnumerable<GAlarmItem> items;
                if (!createGrid)
                {
                    items = this.alarmConfiguration.TagConfig.Items;
                }
                else
                {
                    items = this.alarmConfiguration.TagConfig.InitialTags;
                }
                foreach (GAlarmItem alarmGroupItem in items)
                {
                    // A failing item is swallowed and the loop goes on. Tags that a group added
                    // before the failure stay in both lists.
                    try
                    {
                        // A group is resolved by name when GroupId is empty, otherwise by id. The
                        // viewer tag manager is used while running, and the group editor utility
                        // otherwise.
                        if (alarmGroupItem.IsGroup)
                        {
                            List<string> tagsGroup;
                            if (string.IsNullOrEmpty(alarmGroupItem.GroupId))
                            {
                                tagsGroup = ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsFromGroup(alarmGroupItem.TagName, true) : TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroup(alarmGroupItem.TagName, false);
                            }
                            else
                            {
                                tagsGroup = ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsFromGroupId(alarmGroupItem.GroupId) : TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroupId(alarmGroupItem.GroupId);
                            }

                            foreach (string item in tagsGroup)
                            {
                                // A tag appearing in several groups, or both alone and in a group,
                                // is added only once, at its first occurrence.
                                if (!alarmGroupTags.Contains(item))
                                {
                                    GAlarmItem alarmGroupItemTag = new GAlarmItem(item);
                                    // The description is read from the tag's Description property.
                                    // It stays unset when that property isn't found.
                                    var tagProperty = ViewerTagManager.GetTagProperty(alarmGroupItemTag.TagName, (int)PropArrayNames.Description, false);

                                    if (tagProperty != null)
                                    {
                                        alarmGroupItemTag.TagDescription = tagProperty.ValueString;
                                    }
                                    list.Add(alarmGroupItemTag);
                                    alarmGroupTags.Add(item);
                                }
                            }
                        }
                        else
                        {
                            // A single-tag entry reuses the configured GAlarmItem instance itself,
                            // so later changes to its properties affect that configuration item.
                            if (!alarmGroupTags.Contains(alarmGroupItem.TagName))
                            {
                                alarmGroupTags.Add(alarmGroupItem.TagName);
                                list.Add(alarmGroupItem);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // The service client is started on first use.
                if (this.alarmServiceClient == null)
                {
                    this.StartAlarmClient();
                }

                List<AlarmConfigItem> configurations = this.alarmServiceClient.GetAlarmsConfiguration(alarmGroupTags);
                Dictionary<GAlarmItem, AlarmConfigItem> alarmConfigurations = new Dictionary<GAlarmItem, AlarmConfigItem>();

                // Configurations are matched to items by position only when the counts are equal.
                // For example, 3 tags with 2 configurations leave the dictionary empty, and the
                // returned collection has no rows.
                if (configurations != null && list.Count == configurations.Count)
                {
                    for (int i = 0; i < configurations.Count; i++)
                    {
                        alarmConfigurations.Add(list[i], configurations[i]);
                    }
                }

                ApplyAlarmConfigurations(alarmConfigurations, result);
            }

            return result;
        }

        private void ApplyAlarmConfigurations(Dictionary<GAlarmItem, AlarmConfigItem> alarmConfigurations, PHIObservableCollectionWpf<GAlarmItem> newSource)
        {
            foreach (KeyValuePair<GAlarmItem, AlarmConfigItem> alarm in alarmConfigurations)
            {
                GAlarmItem alarmItem = alarm.Key;
                // Properties are cleared before the configuration fields are added, so rebuilding
                // the same reused items doesn't stack duplicate fields.
                alarmItem.AlarmProperties.Clear();
                AddConfigFieldProperties(alarmItem, alarm.Value);

                newSource.Add(alarmItem);
            }
        }

        /// <summary>
        /// Fonte dos dados de alarme na animação.
        /// </summary>
        private void ApplyGridFont()
        {
            // Nothing is applied while alarmGrid is null.
            if (this.alarmGrid != null)
            {
                this.alarmGrid.FontFamily = this.font.GetFontFamily();
                this.alarmGrid.FontSize = this.font.Size;
                // Bold and Italic count only when exactly true. A false or null value gives the
                // normal weight or style.
                this.alarmGrid.FontWeight = this.font.Bold == true ? FontWeights.Bold : FontWeights.Normal;
                this.alarmGrid.FontStyle = this.font.Italic == true ? FontStyles.Italic : FontStyles.Normal;
            }
        }

        /// <summary>
        /// Stores the selected row of the grid in the selected grid index expression.
        /// </summary>
        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While ReloadPending is set, selection changes caused by the reload don't overwrite
            // the expression. Selecting the third row stores "2", and clearing the selection
            // stores "-1".
            if (!this.ReloadPending)
            {
                this.SelectedGridIndex.Expression = ((DataGrid)sender).SelectedIndex.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the grid when the tags collection changes.
        /// </summary>
        private void OnTagsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any kind of collection change, including a single add, rebuilds the entire grid.
            BuildGrid();
        }

        #endregion Methods
    }
}
