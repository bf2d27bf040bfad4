/*
 * Records an undo step for a property edit by reading the value that is about to be replaced and
 * passing a memento to m_oUndoRedoHistory.Do. The handler first drops the call while disposed,
 * loading, without a history or during a replay. It then works out the edited object, the member's
 * name when the object sits in a group, and the index of the screen object in m_oGraphicsArray.
 * Finally it switches on the property name, and each case checks the object's type and reads the
 * value. Names no case lists record nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics
{
    /// <summary>
    /// The undo step of a property edit: GView_PropertyChanging is registered on the document,
    /// its window object and property containers and every object of the screen, and called just before a
    /// property changes, while the old value can still be read. It records the step of the property named by
    /// the change, with the memento the part holds for it, for an object or a member of a group: the place
    /// and size typed in the property grid (SizeLocationMemento), the text or expression (ExpressionMemento),
    /// the font, corner radius, angle, hot key, permissions, the trends' brushes and refresh time, the
    /// polygon's fill, thickness and line style, the group's background and lock, the group box's thickness,
    /// the menu's orientation, the chart title's alignment, and the screen's title and cache. The objects
    /// report a property's inner change under the name of that property (GTrendScottPlot's font colour as
    /// TRScottPlotFontColor, ...). Moves and resizes made with the mouse, the keyboard or the thumbs record
    /// their own steps, so LocationSize is left to them while one of those runs.
    /// </summary>
    public partial class GView
    {
        private void GView_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // A replaying undo or redo sets properties too, so without this check every replayed
            // step would push a new step of its own onto the history.
            if (disposed || m_bIsLoading || m_oUndoRedoHistory == null || m_oUndoRedoHistory.InUndoRedo)
                return;
            // An undo or redo run by the document counts the same way, whether or not the view's
            // own history is replaying.
            if (_document != null && _document.InUndoRedo)
                return;

            // A screen's property container only handles Title (recording its text) and Cache
            // (recording the Clone() result, not the live cache); any other name records nothing.
            // The return keeps the object cases below from running for it.
            if (sender is GraphicsDocProperty screen)
            {
                // A container that is not in m_oGraphicsArray cannot be found again by index when
                // the step is replayed, so it records nothing.
                int screenIndex = m_oGraphicsArray.IndexOf(screen);
                if (screenIndex < 0)
                    return;
                if (e.PropertyName == "Title" && screen.Title != null)
                    m_oUndoRedoHistory.Do(new global::TitleUndo.TitleMemento(screenIndex, screen.Title.Text));
                else if (e.PropertyName == "Cache" && screen.Cache != null)
                    m_oUndoRedoHistory.Do(new global::Graphics.Undo.PropCacheMementos.PropCacheMemento(screenIndex, (GPropCache)screen.Cache.Clone()));
                return;
            }

            // A member of a group reports through its group: the step finds the group by index and the
            // member by name.
            IGraphicObject target = sender as IGraphicObject;
            string childName = null;
            string propertyName = e.PropertyName;
            // Only a GGrouping sender with PHIPropertyChangingEventArgs and an IGraphicObject
            // child switches the target. childName stays null if the child has no Name.
            if (sender is GGrouping && e is PHIPropertyChangingEventArgs childArgs && childArgs.ChildObject is IGraphicObject child)
            {
                target = child;
                childName = child.Name?.Text;
            }
            if (target == null)
                return;

            // The lookup uses sender, not target. For a member reported through its group, index
            // is therefore the group's position and childName picks out the member.
            int index = m_oGraphicsArray.IndexOf(sender);
            // Suppose a member is its own sender and is not in m_oGraphicsArray.
            // FindTopMostParentByChildName then returns the outermost group holding that name, say
            // at position 4, and the step is recorded as (4, member name).
            if (index < 0 && target.Name != null)
            {
                // A member whose group registered it directly.
                GGrouping top = FindTopMostParentByChildName(target.Name.Text);
                index = top == null ? -1 : m_oGraphicsArray.IndexOf(top);
                childName = target.Name.Text;
            }
            // Neither the sender nor a top group was found, so no step is recorded.
            if (index < 0)
                return;

            switch (propertyName)
            {
                case "LocationSize":
                    // Pasting and duplicating also set places and sizes, so they are skipped here
                    // along with the move, size and rotate states.
                    if (m_bMoving || m_bSizing || m_bRotating || m_bDuplicating || MovingByArrows || IsPasting)
                        return;
                    // The memento needs both values, so an object missing either one records no
                    // step.
                    if (target.Size == null || target.Location == null)
                        return;
                    // With no childName, the overload without a name is used for an object of the
                    // screen. Otherwise the member's name is passed as well.
                    m_oUndoRedoHistory.Do(childName == null
                        ? new global::SizeActions.SizeLocationMemento(index, target.Size, target.Location)
                        : new global::SizeActions.SizeLocationMemento(index, childName, target.Size, target.Location));
                    break;

                case "Font":
                    // The font is found by reflection on a public property named Format whose type
                    // is GFont. An object without one gets null and records nothing.
                    var format = target.GetType().GetProperty("Format", typeof(GFont))?.GetValue(target) as GFont;
                    // A GFont that is itself replaying a step is skipped, for the same reason as
                    // the history check at the top.
                    if (format == null || format.InUndoRedo)
                        return;
                    m_oUndoRedoHistory.Do(new global::App.Mementos.Font.FontMemento(index, format, childName));
                    break;

                case "IsLocked":
                    // Only a group, or a group that is a member of another group, has a lock to
                    // record.
                    if (!(target is GGrouping grouping) || grouping.IsLocked == null || grouping.IsLocked.InUndoRedo)
                        return;
                    var locked = (GPropBool)grouping.IsLocked.Clone();
                    m_oUndoRedoHistory.Do(childName == null
                        ? new global::Undo.IsLocked.IsLockedMemento(index, locked)
                        : new global::Undo.IsLocked.IsLockedMemento(index, childName, locked));
                    break;

                // The steps below take the member's name, empty for an object of the screen itself.
                case "Expression":
                    // Reflection again: the object needs an Expression property of type GExpr, and
                    // the step keeps that object's Expression value.
                    if (target.GetType().GetProperty("Expression", typeof(GExpr))?.GetValue(target) is GExpr expression)
                        m_oUndoRedoHistory.Do(new global::App.Mementos.Expression.ExpressionMemento(index, expression.Expression, childName));
                    break;

                // All five names read the same CornerRadius property of type GCornerRadius,
                // whatever prefix the object reports.
                case "CornerRadius":
                case "LBCornerRadius":
                case "CBCornerRadius":
                case "GBCornerRadius":
                case "GTabCornerRadius":
                    if (target.GetType().GetProperty("CornerRadius", typeof(GCornerRadius))?.GetValue(target) is GCornerRadius radius)
                        m_oUndoRedoHistory.Do(new global::App.Mementos.CornerRadius.CornerRadiusMemento(index, radius.CornerRadius, childName));
                    break;

                case "TAngle":
                    // The step keeps Angle.Tag, so GAngle and its Angle must both be present.
                    if (target is AbstractGObjectWithActionRotatable rotatable && rotatable.GAngle?.Angle != null)
                        m_oUndoRedoHistory.Do(new global::AngleTagUndo.AngleTagMemento(index, childName, rotatable.GAngle.Angle.Tag));
                    break;

                case "HotKey":
                    // The step keeps the key and the Alt, Ctrl and Shift flags as separate values.
                    if (target is AbstractGObjectWithAction withAction && withAction.HotKey != null)
                        m_oUndoRedoHistory.Do(new global::App.Undo.HotKeys.HotKeyMemento(index, childName, withAction.HotKey.HKKey,
                            withAction.HotKey.HasAltMod, withAction.HotKey.HasCtrlMod, withAction.HotKey.HasShiftMod));
                    break;

                case "OCanEditDoAction":
                case "OCanEsign":
                    if (!(target is AbstractGObject secured))
                        return;
                    // The name picks which set to read. A null CanEsign or CanEditDoAction gives
                    // null permissions and falls to the default lists below.
                    var permissions = (propertyName == "OCanEsign" ? secured.CanEsign : secured.CanEditDoAction)?.Permissions;
                    // No permission set is kept as the group -1 allowed, as the steps read it back.
                    List<long> groups = permissions != null && permissions.Count > 0 ? permissions.Keys.ToList() : new List<long> { -1 };
                    // With a set such as {5: true, 7: false}, groups is built from its Keys and
                    // allowed from its Values. A null or empty set gives [-1] and [true].
                    List<bool> allowed = permissions != null && permissions.Count > 0 ? permissions.Values.ToList() : new List<bool> { true };
                    m_oUndoRedoHistory.Do(propertyName == "OCanEsign"
                        ? new global::App.Undo.EsignPermissions.CanEsignMemento(index, childName, groups, allowed)
                        : new global::App.Undo.EditPermissions.CanEditDoActionMemento(index, childName, groups, allowed));
                    break;

                case "TRScottPlotFontColor":
                case "TRFontColor":
                    // Only GTrendScottPlot is handled for either name, and other targets record
                    // nothing.
                    if (target is GTrendScottPlot fontTrend)
                        m_oUndoRedoHistory.Do(new global::Undo.FontColor.FontColorMemento(index, childName, (GPropBrush)fontTrend.FontColor.Clone()));
                    break;

                case "TRScottPlotGridColor":
                case "TRGridColor":
                    if (target is GTrendScottPlot gridTrend)
                        m_oUndoRedoHistory.Do(new global::Undo.GridColor.GridColorMemento(index, childName, (GPropBrush)gridTrend.GridColor.Clone()));
                    break;

                case "TRRefreshTime":
                    if (target is GTrendScottPlot refreshTrend)
                        m_oUndoRedoHistory.Do(new global::Undo.RefreshTime.RefreshTimeMemento(index, childName, refreshTrend.RefreshTime.Value));
                    break;

                case "TRBackground":
                case "TRScottPlotBackground":
                    // GTrend is tried first, then GTrendScottPlot. Any other target, or a null
                    // brush, records nothing.
                    GPropBrush trendBackground = (target as GTrend)?.Background ?? (target as GTrendScottPlot)?.Background;
                    if (trendBackground != null)
                        m_oUndoRedoHistory.Do(new global::BackgroundBrushMementos.BackgroundBrushMemento(index, childName, (GPropBrush)trendBackground.Clone()));
                    break;

                case "TRPlotAreaBrush":
                case "TRScottPlotPlotAreaBrush":
                    GPropBrush plotArea = (target as GTrend)?.PlotAreaBrush ?? (target as GTrendScottPlot)?.PlotAreaBrush;
                    if (plotArea != null)
                        m_oUndoRedoHistory.Do(new global::PlotAreaBrushMementos.PlotAreaBrushMemento(index, childName, (GPropBrush)plotArea.Clone()));
                    break;

                case "TrendDefinitions":
                case "TrendScottPlotDefinitions":
                    // The whole definitions object is recorded as its separate values. InitialPens
                    // goes in as its Clone() result and the additional pens through
                    // CloneAdditionalPens().
                    GTrendDefinitions d = (target as GTrend)?.TrendDefinitions ?? (target as GTrendScottPlot)?.TrendDefinitions;
                    if (d != null)
                        m_oUndoRedoHistory.Do(new global::TrendDefinitionsMementos.TrendDefinitionsMemento(index, childName, d.TrendGridIndex,
                            d.PenAreaGridIndex, d.ToolbarGridIndex, d.TimestampAreaGridIndex, d.StartPaused, d.StartCursor, d.ShowPenArea,
                            d.ShowMultipleScales, d.ShowToolbar, d.ShowTimestampArea, d.LockYAxis, d.ShowTooltip, d.SpcThickness,
                            d.SpcIndexLineStyle, d.InitialDuration, d.TagInitialDate, d.TagEndDate, (PHIObservableCollectionWpf<Pena>)d.InitialPens.Clone(),
                            d.LimitAdditionalPens, d.CloneAdditionalPens(), d.LegendPosition, d.ShowCursorValueInLegend, d.ShowTagValueInLegend,
                            d.UseDownsampling, d.SamplingFactor));
                    break;

                case "TrendShownSettings":
                case "TrendScottPlotShownSettings":
                    // Every ShowX flag's Value is passed in the constructor's order, so a flag
                    // added to GTrendShownSettings has to be added here too.
                    GTrendShownSettings s = (target as GTrend)?.TrendShownSettings ?? (target as GTrendScottPlot)?.TrendShownSettings;
                    if (s != null)
                        m_oUndoRedoHistory.Do(new global::TrendShownSettingsMementos.TrendShownSettingsMemento(index, childName, s.ShowPlay.Value,
                            s.ShowPause.Value, s.ShowAddPen.Value, s.ShowSingleMultiScale.Value, s.ShowAdjustScale.Value, s.ShowPensDatagrid.Value,
                            s.ShowZoomPositive.Value, s.ShowZoomNegative.Value, s.ShowCursorColor.Value, s.ShowTag.Value, s.ShowDescription.Value,
                            s.ShowSample.Value, s.ShowLineStyle.Value, s.ShowThickness.Value, s.ShowPenColor.Value, s.ShowInterpolated.Value,
                            s.ShowMin.Value, s.ShowCursorValue.Value, s.ShowMax.Value, s.ShowReset.Value, s.ShowMarker.Value, s.ShowShowLegend.Value,
                            s.ShowHide.Value, s.ShowSPC.Value, s.ShowRemove.Value, s.ShowTagValue.Value, s.ShowFitToNow.Value,
                            s.ShowTooltipButton.Value, s.ShowLockYAxis.Value, s.ShowExportToCsv.Value));
                    break;

                case "PFillCollor":
                    // PFillCollor is matched as spelled and applies only to GPolygon.
                    if (target is GPolygon filled && filled.Fill != null)
                        m_oUndoRedoHistory.Do(new global::Undo.FillBrushMementos.FillBrushMemento(index, childName, (GPropBrush)filled.Fill.Clone()));
                    break;

                case "PThickness":
                    if (target is GPolygon outlined && outlined.Thickness != null)
                        m_oUndoRedoHistory.Do(new global::Undo.ThicknessMementos.ThicknessMemento(index, childName, outlined.Thickness.Thickness));
                    break;

                case "PLineStyle":
                    // The step keeps the line style's SelectedIndex and applies only to
                    // GRectangle.
                    if (target is GRectangle rectangle && rectangle.LineStyle != null)
                        m_oUndoRedoHistory.Do(new global::LineStyleMementos.LineStyleMemento(index, childName, rectangle.LineStyle.SelectedIndex));
                    break;

                case "Background":
                    // The Clone() result of the group's background is recorded, not the live
                    // brush.
                    if (target is GGrouping group && group.Background != null)
                        m_oUndoRedoHistory.Do(new global::Undo.Background.BackgroundMemento(index, childName, (GPropBrush)group.Background.Clone()));
                    break;

                case "GBThickness":
                    if (target is GGroupbox groupbox && groupbox.Thickness != null)
                        m_oUndoRedoHistory.Do(new global::App.Mementos.GroupboxThickness.GroupboxThicknessMemento(index, childName, groupbox.Thickness.Thickness));
                    break;

                case "Orientation":
                    if (target is GMenu menu && menu.Orientation != null)
                        m_oUndoRedoHistory.Do(new global::App.Mementos.MenuOrientation.MenuOrientationMemento(index, childName, menu.Orientation.SelectedIndex));
                    break;

                // The date-time picker reports its text alignment and time choice under their inner names.
                case "SelectedIndex":
                    // Only a GDateTimePicker target records for this generic name. Anything else
                    // reporting SelectedIndex is ignored.
                    if (target is GDateTimePicker alignedPicker && alignedPicker.TextAlign != null)
                        m_oUndoRedoHistory.Do(new global::ComboBoxMementos.TextAlignMemento(index, childName, alignedPicker.TextAlign.SelectedIndex));
                    break;

                case "Value":
                    // The step keeps the TimePicker's Value, also only for a GDateTimePicker.
                    if (target is GDateTimePicker timePicker && timePicker.TimePicker != null)
                        m_oUndoRedoHistory.Do(new global::DateTimePickerMementos.TimePickerMemento(index, childName, timePicker.TimePicker.Value));
                    break;

                case "ChartTitleHorizontalAlignment":
                    // The chart title's alignment is kept as the SelectedIndex of
                    // TitleHorizontalAlignment.
                    if (target is GAbstractGraph graph && graph.TitleHorizontalAlignment != null)
                        m_oUndoRedoHistory.Do(new global::App.Mementos.TitleAlignment.TitleAlignmentMemento(index, childName, graph.TitleHorizontalAlignment.SelectedIndex));
                    break;
            }
        }
    }
}
