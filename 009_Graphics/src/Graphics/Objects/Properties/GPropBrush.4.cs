/*
 * Adds dynamic-fill and dynamic-color properties to GPropBrush, plus helpers that turn the
 * selected brush into opacity text, a solid brush or hex text. Most setters do nothing when the
 * value is unchanged. Otherwise they call SetChanging before the write unless InUndoRedo is set,
 * and SetChanged after it. ExprMTVItem never calls SetChanging, and the DynamicColors setter
 * raises neither call. IsDynamic switches m_Brush between the first DynamicColors entry and a
 * LightGray default, keeping the collection consistent with that choice.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Editors;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        public string DynamicFillMaxValue
        {
            get { return this.dynamicFillMaxValue; }
            set
            {
                // Strings compare by value here, so assigning equal text raises neither
                // SetChanging nor SetChanged.
                if (this.dynamicFillMaxValue != value)
                {
                    // During undo/redo only the pre-change call is skipped; SetChanged still runs
                    // after the field is written.
                    if (!this.InUndoRedo)
                        this.SetChanging("DynamicFillMaxValue");
                    this.dynamicFillMaxValue = value;
                    this.SetChanged("DynamicFillMaxValue");
                }
            }
        }

        public Brush DynamicFillBackground
        {
            get { return this.dynamicFillBackground; }
            set
            {
                if (this.dynamicFillBackground != value)
                {
                    if (!this.InUndoRedo)
                        this.SetChanging("DynamicFillBackground");
                    this.dynamicFillBackground = value;
                    this.SetChanged("DynamicFillBackground");
                }
            }
        }

        public System.Windows.Media.Brush DynamicFill
        {
            get { return this.dynamicFillColor; }
            set
            {
                if (this.dynamicFillColor != value)
                {
                    if (!this.InUndoRedo)
                        this.SetChanging("DynamicFill");
                    this.dynamicFillColor = value;
                    this.SetChanged("DynamicFill");
                }
            }
        }
        public int DynamicFillOrientation
        {
            get { return this.dynamicFillOrientation; }
            set
            {
                if (this.dynamicFillOrientation != value)
                {
                    if (!this.InUndoRedo)
                        this.SetChanging("DynamicFillOrientation");
                    this.dynamicFillOrientation = value;
                    this.SetChanged("DynamicFillOrientation");
                }
            }
        }
        public bool DynamicFillFlip
        {
            get { return this.dynamicFillFlip; }
            set
            {
                if (this.dynamicFillFlip != value)
                {
                    if (!this.InUndoRedo)
                        this.SetChanging("DynamicFillFlip");
                    this.dynamicFillFlip = value;
                    this.SetChanged("DynamicFillFlip");
                }
            }
        }

        [DataMember(Name = "ExprMTVItem")]
        public virtual GItemExpr ExprMTVItem
        {
            get { return this._exprMTVItem; }
            set
            {
                if (this._exprMTVItem != value)
                {
                    // Unlike the other setters here, this one never calls SetChanging, even
                    // outside undo/redo; only SetChanged is raised.
                    this._exprMTVItem = value;
                    this.SetChanged("ExprMTVItem");
                }
            }
        }

        [DataMember(Name = "IsDynamic")]
        public bool IsDynamic
        {
            get { return this._isDynamic; }
            set
            {
                if (this._isDynamic != value)
                {
                    if (!this.InUndoRedo)
                        this.SetChanging("IsDynamic");
                    // Turning dynamic on needs at least one entry to take the brush from: with an
                    // empty collection a "_default_" LightGray entry at index 0 is added first, so
                    // m_Brush ends up LightGray.
                    if (value)
                    {
                        if (this.DynamicColors.Count == 0)
                        {
                            this.DynamicColors.Add(new DynamicColorColumns() { Value = "_default_",Color = System.Windows.Media.Brushes.LightGray,Index = 0});
                        }
                        this.m_Brush = this.DynamicColors[0].Color;
                        this._isDynamic = true;
                        // Clearing the picture URI means a dynamic brush is never paired with a
                        // picture.
                        this.m_sUriToPicture = null;
                    }
                    else
                    {
                        // Turning dynamic off resets the brush to LightGray and empties the
                        // collection, so switching it on again starts over from the "_default_"
                        // entry.
                        this._isDynamic = false;
                        this.m_Brush = System.Windows.Media.Brushes.LightGray;
                        this.DynamicColors.Clear();
                    }
                    this.SetChanged("IsDynamic");
                }
            }
        }

        /// <summary>
        /// True if the Fill brush is dynamic
        /// </summary>
        public bool IsFillDynamic
        {
            get { return this._isFillDynamic; }
            set
            {
                if (this._isFillDynamic != value)
                {
                    if (!this.InUndoRedo)
                        this.SetChanging("IsFillDynamic");
                    this._isFillDynamic = value;
                    this.SetChanged("IsFillDynamic");
                }
            }
        }

        [DataMember(Name = "DynamicColors")]
        public PHIObservableCollectionWpf<DynamicColorColumns> DynamicColors
        {
            get { return this.dynamicColorColumns; }
            set
            {
                // The collection is replaced directly, with no SetChanging or SetChanged and no
                // undo record.
                this.dynamicColorColumns = value;
            }
        }


        /// <summary>
        /// Collections count as equal only if they have the same length and each position's
        /// CompareTo gives 0. The same entries in a different order therefore return false.
        /// </summary>
        public bool IsDynamicColorsEquals(PHIObservableCollectionWpf<DynamicColorColumns> colors)
        {
            if (this.DynamicColors.Count != colors.Count)
                return false;

            for (int i = 0; i < (this.DynamicColors.Count); i++)
            {
                if (this.DynamicColors[i].CompareTo(colors[i]) != 0)
                    return false;
            }

            return true;
        }

        public bool HasChanged
        {
            get { return changeDetected; }
        }

        /// <summary>
        /// A plain flag with no change notifications; reading it does not reset it.
        /// </summary>
        public bool DynamicChanged
        {
            get { return dynamicChangedFlag; }
            set
            {
                dynamicChangedFlag = value;
            }
        }

        /// <summary>
        /// Get the opacity applied to the select color
        /// </summary>
        public string GetSelectedOpacityString()
        {
            if (this.SelectedBrush != null)
            {
                if (this.SelectedBrush is SolidColorBrush)
                {
                    // The factor is 1/255 and maps the alpha byte 0–255 onto 0–1, rounded to four
                    // places. For example, A = 128 gives 0.50196…, which rounds to 0.502.
                    double s = Math.Round(.00392156862745098 * ((SolidColorBrush)this.SelectedBrush).Color.A, 4);
                    // Cultures that format decimals with a comma would give "0,502"; the replace
                    // forces a dot, giving "0.502".
                    return s.ToString().Replace(",", ".");
                }

            }
            // A null brush or any non-solid brush, such as a gradient, reports full opacity.
            return "1.0";
        }

        /// <summary>
        /// Get the selected color as a solid color brush
        /// Find the color if the selected brush is a gradient brush
        /// </summary>
        /// <returns>solid color brush</returns>
        public SolidColorBrush GetSolidColorbrush()
        {
            // A solid brush is returned as the same instance, not a copy.
            if (this.SelectedBrush is SolidColorBrush)
                return this.SelectedBrush as SolidColorBrush;

            // A linear gradient is reduced to the color of its first gradient stop, wrapped in a
            // new SolidColorBrush.
            if (this.SelectedBrush is LinearGradientBrush)
                return new SolidColorBrush(((LinearGradientBrush)this.SelectedBrush).GradientStops[0].Color);

            // A null brush or any other brush type falls back to black.
            return Brushes.Black;
        }

        public string GetSelectedColorHexaWithoutOpacity()
        {
            // Drops the first three characters of SelectedBrushDesc. For a description of the form
            // #AARRGGBB this leaves RRGGBB; no brush or any other brush has no such form and gives "".
            string desc = this.SelectedBrushDesc;
            return desc != null && desc.StartsWith("#") ? "#" + desc.Substring(3) : "";
        }

    }
}
