/*
 * Part of GPropBrush that turns its dynamic-colour table into the brush to draw, compares a
 * candidate table with the current one, and restores defaults after deserialization.
 * ConvertToBrush walks DynamicColors, reloads image brushes whose picture path has changed, and
 * picks the colour whose value matches the current expression text. If nothing matches, it falls
 * back to a default column or to SelectedBrush. InitializeDynamicFill runs once deserialization
 * finishes and fills in the fields a stream may leave null.
 */
#nullable disable
using Editors;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers.Collections;
using WPFHelpers.Commands;
using WPFHelpers.Controls;


namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region Methods

        /// <summary>
        /// Converte la proprietà del pennello
        /// </summary>
        public Brush ConvertToBrush(bool trySelectedBrush = true)
        {
            // Every matching column overwrites res, so the last match in DynamicColors wins; res
            // stays null when none match.
            Brush res = null;

            foreach (DynamicColorColumns colorsColl in DynamicColors)
            {
                ImageBrush currentImage = colorsColl.Color as ImageBrush;
                if (currentImage != null && currentImage.ImageSource != null)
                {
                    string path = currentImage.ImageSource.ToString().Replace("file:///", "");
                    // With no usable picture file the column turns transparent and res takes it
                    // provisionally; a later expression match can still replace it.
                    if (string.IsNullOrEmpty(colorsColl.PathPicture) || !File.Exists(colorsColl.PathPicture))
                    {
                        colorsColl.Color = (Brush)Brushes.Transparent;
                        res = colorsColl.Color;
                    }
                    else if (!string.Equals(path, colorsColl.PathPicture, StringComparison.OrdinalIgnoreCase))
                    {
                        // OnLoad reads the whole image during EndInit, so the file is not kept
                        // open afterwards, and Freeze makes the bitmap unmodifiable and shareable.
                        BitmapImage imageBrush = new BitmapImage();
                        imageBrush.BeginInit();
                        imageBrush.CacheOption = BitmapCacheOption.OnLoad;
                        imageBrush.UriSource = new Uri(colorsColl.PathPicture, UriKind.Absolute);
                        imageBrush.EndInit();
                        imageBrush.Freeze();

                        // A frozen brush cannot be changed, so a clone carrying the new source
                        // replaces the column's Color; otherwise the brush is updated in place.
                        if (currentImage.IsFrozen)
                        {
                            ImageBrush colorC = currentImage.Clone();
                            colorC.ImageSource = imageBrush;
                            colorsColl.Color = colorC;
                        }
                        else
                        {
                            currentImage.ImageSource = imageBrush;
                        }
                    }
                }

                // Boolean matching is done first. For example, expression "1" with value " TRUE "
                // matches, because "1" is accepted as true and the value is trimmed and
                // uppercased; an untrimmed " 1" value would not match.
                if ((Expression.Expression.ToUpper() == "TRUE" || Expression.Expression == "1")
                    && (colorsColl.Value.Trim().ToUpper() == "TRUE" || colorsColl.Value == "1"))
                {
                    res = colorsColl.Color;
                }
                else if ((Expression.Expression.ToUpper() == "FALSE" || Expression.Expression == "0")
                    && (colorsColl.Value.Trim().ToUpper() == "FALSE" || colorsColl.Value == "0"))
                {
                    res = colorsColl.Color;
                }
                else if (Expression.IsDecimal && double.TryParse(colorsColl.Value, out double value) && double.Parse(Expression.Expression) == value)
                {
                    res = colorsColl.Color;
                }
                else if (colorsColl.Value == Expression.Expression)
                {
                    res = colorsColl.Color;
                }
            }

            if (res == null)
            {
                // The default column is tried before SelectedBrush, and SelectedBrush is used only
                // when the caller allows it.
                DynamicColorColumns defaultColumn = DynamicColors.FirstOrDefault(IsDefaultColumn);
                if (defaultColumn != null)
                {
                    res = defaultColumn.Color;
                }
                else if (SelectedBrush != null && trySelectedBrush)
                {
                    res = SelectedBrush;
                }
            }

            if (res != null)
                return res;

            return null;
        }

        /// <summary>
        /// Returns true as soon as the expression text, the column count, or any same-index Color
        /// or Value differs, so column order matters.
        /// </summary>
        private bool ColorsDiffer(ObservableCollection<DynamicColorColumns> colors, string expressionText)
        {
            if (expressionText != Expression.Expression)
            {
                return true;
            }
            if (colors.Count != DynamicColors.Count)
            {
                return true;
            }
            for (int i = 0; i < colors.Count; i++)
            {
                // Brush has no overloaded equality operator, so this compares references: an
                // identical-looking but distinct brush counts as different.
                if (colors[i].Color != DynamicColors[i].Color)
                {
                    return true;
                }
                if (colors[i].Value != DynamicColors[i].Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs after deserialization; fields missing from the stream arrive null and get defaults
        /// here.
        /// </summary>
        [OnDeserialized]
        private void InitializeDynamicFill(StreamingContext context)
        {
            if (_expression == null)
            {
                _expression = new GExpr();
            }

            // The property name is reset on every load, including for an expression that was
            // deserialized.
            _expression.PropertyName = "Expression";

            if (_exprMTVItem == null)
            {
                _exprMTVItem = new GItemExpr();
                _exprMTVItem.Expression = _expression.Expression;
            }

            // Unlike the fields below, this one is forced to Visible whatever was stored.
            dynamicFillVisibility2 = Visibility.Visible;

            if (showDynamicFill == null)
            {
                showDynamicFill = Visibility.Collapsed;
            }

            if (dynamicFillColor == null)
            {
                dynamicFillColor = System.Windows.Media.Brushes.White;
            }

            if (dynamicFillBackground == null)
            {
                dynamicFillBackground = System.Windows.Media.Brushes.White;
            }

            if (dynamicFillTag == null)
            {
                dynamicFillTag = "";
            }

            if (dynamicFillUseTagLimits == null)
            {
                dynamicFillUseTagLimits = true;
            }

            if (dynamicFillMinValue == null)
            {
                dynamicFillMinValue = "0";
            }

            if (dynamicFillMaxValue == null)
            {
                dynamicFillMaxValue = "100";
            }

            HasDynDlgImage = true;
            HasDynDlgGrad = true;

            // Every column is re-enabled for images and gradients, matching the two dialog flags
            // set just above.
            foreach (DynamicColorColumns colorsColl in dynamicColorColumns)
            {
                colorsColl.HasImage = true;
                colorsColl.HasGradient = true;
            }

            // For an image brush, initialBrush is rebuilt from LoadPictureImage; otherwise it is a
            // copy of m_Brush, or null when m_Brush is null.
            if (SelectedBrush is ImageBrush)
            {
                ImageBrush imcl = new ImageBrush();
                BitmapImage bm = LoadPictureImage();
                if (imcl.IsFrozen)
                {
                    imcl = imcl.Clone();
                }
                imcl.ImageSource = bm;
                initialBrush = (Brush)imcl;
            }
            else
            {
                initialBrush = m_Brush?.Clone();
            }
        }

        #endregion Methods
    }
}
