/*
 * Holds the dynamic-fill and dynamic-colour settings of a brush property, along with helpers that
 * read colour and opacity from the selected brush. Most setters follow one pattern: skip if the
 * value is unchanged, call SetChanging unless InUndoRedo is set, assign the field, then call
 * SetChanged. IsDynamic switches between two modes. In one, the brush comes from the first entry
 * of the colour-column list; in the other, it is a plain LightGray brush with the list emptied.
 * The helpers read SelectedBrush and SelectedBrushDesc, so their results follow whatever brush is
 * currently selected.
 */
using DynamicExpresso.Exceptions;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : Editors.AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region DynamicFill
        /// <summary>
        /// Kept as a string, not a number, and stored without parsing or range checks. While
        /// InUndoRedo is set, only SetChanged runs, and SetChanging is skipped.
        /// </summary>
        public string DynamicFillMinValue { get => dynamicFillMinValue; set
            {
                if (dynamicFillMinValue != value)
                {
                    if (!InUndoRedo)
                        SetChanging("DynamicFillMinValue");
                    dynamicFillMinValue = value;
                    SetChanged("DynamicFillMinValue");
                }
                

            }
        }

        public string DynamicFillMaxValue
        {
            get => dynamicFillMaxValue; set
            {
                if (dynamicFillMaxValue != value)
                {
                    if (!InUndoRedo)
                        SetChanging("DynamicFillMaxValue");
                    dynamicFillMaxValue = value;
                    SetChanged("DynamicFillMaxValue");
                }


            }
        }

        public Brush DynamicFillBackground
        {
            get => dynamicFillBackground; set
            {
                if (dynamicFillBackground != value)
                {
                    if (!InUndoRedo)
                        SetChanging("DynamicFillBackground");
                    dynamicFillBackground = value;
                    SetChanged("DynamicFillBackground");
                }


            }
        }

        public Brush DynamicFill { get => dynamicFillColor; set
            {
                if (dynamicFillColor != value)
                {
                    if (!InUndoRedo)
                        SetChanging("DynamicFill");
                    dynamicFillColor = value;
                    SetChanged("DynamicFill");
                }


            }
        }

        public int DynamicFillOrientation
        {
            get => dynamicFillOrientation; set
            {
                if (dynamicFillOrientation != value)
                {
                    if (!InUndoRedo)
                        SetChanging("DynamicFillOrientation");
                    dynamicFillOrientation = value;
                    SetChanged("DynamicFillOrientation");
                }


            }
        }

        public bool DynamicFillFlip
        {
            get => dynamicFillFlip; set
            {
                if (dynamicFillFlip != value)
                {
                    if (!InUndoRedo)
                        SetChanging("DynamicFillFlip");
                    dynamicFillFlip = value;
                    SetChanged("DynamicFillFlip");
                }


            }
        }

        #endregion

        /// <summary>
        /// Unlike the neighbouring setters, no SetChanging call comes before the assignment,
        /// whatever InUndoRedo is. Only SetChanged is raised.
        /// </summary>
        [DataMember(Name = "ExprMTVItem")]
        public virtual GItemExpr ExprMTVItem { get => _exprMTVItem; set
            {
                if (_exprMTVItem != value)
                {
                    _exprMTVItem = value;
                    SetChanged("ExprMTVItem");
                }
                
            }
        }

        [DataMember(Name = "IsDynamic")]
        public bool IsDynamic
        {
            get => _isDynamic;
            set
            {
                if (_isDynamic != value)
                {
                    if(!InUndoRedo)
                        SetChanging("IsDynamic");
                    
                    // Turning dynamic mode on makes sure at least one column exists. If none do, a
                    // "_default_" LightGray entry at index 0 is added. The brush then takes the
                    // first column's colour, so a fresh switch shows LightGray, and any picture
                    // URI is cleared.
                    if (value == true)
                    {
                        _isDynamic = true;
                        if (dynamicColorColumns.Count == 0)
                            dynamicColorColumns.Add(
                                new DynamicColorColumns()
                                {
                                    Value = ("_default_"),
                                    Color = Brushes.LightGray,
                                    Index = 0
                                });
                        if (dynamicColorColumns.Count > 0)
                            m_Brush = dynamicColorColumns[0].Color;
                        m_sUriToPicture = null;
                    }

                    else
                    { 
                        // Turning dynamic mode off drops every colour column and resets the brush
                        // to LightGray. Switching back on later rebuilds only the single default
                        // entry, not the earlier columns.
                        _isDynamic = false;
                        m_Brush = Brushes.LightGray;
                        dynamicColorColumns.Clear();
                    }

                    SetChanged("IsDynamic");
                }
            }
        }

        public bool IsFillDynamic
        {
            get => _isFillDynamic;
            set
            {
                if (_isFillDynamic != value)
                {
                    if (!InUndoRedo)
                        SetChanging("IsFillDynamic");

                    _isFillDynamic = value;
                    SetChanged("IsFillDynamic");
                }
            }
        }

        /// <summary>
        /// The setter replaces the collection directly, with no SetChanging or SetChanged
        /// notification.
        /// </summary>
        [DataMember(Name = "DynamicColors")]
        public PHIObservableCollectionWpf<DynamicColorColumns> DynamicColors { get => dynamicColorColumns; set => dynamicColorColumns = value; }

        /// <summary>
        /// The comparison is positional and order-sensitive, using each entry's CompareTo. The same
        /// entries in a different order, or lists of different lengths, return false.
        /// </summary>
        public bool IsDynamicColorsEquals(PHIObservableCollectionWpf<DynamicColorColumns> colors)
        {
            if (dynamicColorColumns.Count != colors.Count)
                return false;

            for (int i = 0; i < dynamicColorColumns.Count; i++)
            {
                if (dynamicColorColumns[i].CompareTo(colors[i]) != 0)
                    return false;
            }

            return true;
        }

        public bool HasChanged => hasChangedFlag;
        /// <summary>
        /// A plain flag with no change notification; callers set and clear it themselves.
        /// </summary>
        public bool DynamicChanged { get => dynamicChangedFlag; set { dynamicChangedFlag = value; } }

        #region OpacityFix
        public string GetSelectedOpacityString()
        {
            if (SelectedBrush != null)
            {
                if (SelectedBrush is SolidColorBrush)
                {
                    // Scales alpha from 0–255 to 0–1, rounded to four places. For example, A = 128
                    // gives 128/255 ≈ 0.50196, which rounds to 0.502. ToString follows the current
                    // culture, so a comma decimal separator is replaced with a dot.
                    double a = Math.Round((1.0 / 255.0) * (((SolidColorBrush)SelectedBrush).Color.A), 4);
                    return a.ToString().Replace(",", ".");
                }
            }
            // Reached when there is no brush or it is not a SolidColorBrush. Note that a fully
            // opaque solid brush yields "1" from the line above, not "1.0".
            return "1.0";
        }
        #endregion

        public SolidColorBrush GetSolidColorbrush()
        {
            if(SelectedBrush is SolidColorBrush)
            {
                return SelectedBrush as SolidColorBrush;
            }

            else if (SelectedBrush is LinearGradientBrush)
            {
                // A linear gradient is reduced to a new solid brush of its first stop's colour.
                // Later stops are ignored.
                return new SolidColorBrush((SelectedBrush as GradientBrush).GradientStops[0].Color);
            }
            // Any other case, such as no selected brush or a radial gradient, falls back to Black.
            return Brushes.Black;
        }

        public string GetSelectedColorHexaWithoutOpacity()
        {
            // Drops the two alpha hex digits after "#", so "#80FF0000" becomes "#FF0000". Only a
            // solid colour has such an "#AARRGGBB" description; no brush or any other brush gives "".
            string desc = SelectedBrushDesc;
            return desc != null && desc.StartsWith("#") ? "#" + desc.Substring(3) : ""; //Remove opacity
        }
    }
}
