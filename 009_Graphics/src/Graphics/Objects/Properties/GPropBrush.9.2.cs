using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Editors;
using WPFHelpers.Controls;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using System.ComponentModel;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Fills defaults for settings absent from older saved drawings; DataContract skips
        /// constructors, so fields would otherwise stay null.
        /// </summary>
        [OnDeserialized]
        private void InitializeAfterDeserialize(StreamingContext context)
        {
            if (_expression == null)
                _expression = new GExpr();
            _expression.PropertyName = "Expression";
            if (showDynamicFill == null)
                showDynamicFill = Visibility.Collapsed;
            if (dynamicFillUseTagLimits == null)
                dynamicFillUseTagLimits = true;
            if (dynamicFillMaxValue == null)
                dynamicFillMaxValue = "100";
            if (dynamicFillMinValue == null)
                dynamicFillMinValue = "0";
            if (dynamicFillBackground == null)
                dynamicFillBackground = Brushes.White;
            if (dynamicFillColor == null)
                dynamicFillColor = Brushes.White;
            if (dynamicFillTag == null)
                dynamicFillTag = "";
            if (_exprMTVItem == null)
                _exprMTVItem = new GItemExpr()
                {
                    Expression = _expression.Expression
                };
            // These flags are always reset on load rather than read from the saved drawing.
            dynamicFillVisibility = Visibility.Visible;
            HasDynDlgImage = true;
            HasDynDlgGrad = true;
            // A picture fill is rebuilt from its file on load instead of using the deserialized
            // brush.
            if (SelectedBrush is ImageBrush)
            {
                ImageBrush imgBrush = new ImageBrush();
                BitmapImage picture = LoadPictureImage();
                if (imgBrush.IsFrozen)
                    imgBrush = imgBrush.Clone();
                imgBrush.ImageSource = picture;
                imageFillBrush = imgBrush;
            }
            else
                imageFillBrush = m_Brush?.Clone();
            foreach (DynamicColorColumns cols in dynamicColorColumns)
            {
                cols.HasImage = true;
                cols.HasGradient = true;
            }
        }

        /// <summary>
        /// Reports a change if the expression, the entry count, or any entry's colour or value
        /// differs, compared position by position.
        /// </summary>
        private bool HasColorsChanged(ObservableCollection<DynamicColorColumns> colsDlg, string expresion)
        {
            if (expresion != this.Expression.Expression) return true;
            if (colsDlg.Count != DynamicColors.Count) return true;
            for (int i = 0; i < colsDlg.Count; i++)
            {
                if (colsDlg[i].Color != this.DynamicColors[i].Color)
                    return true;
                if (colsDlg[i].Value != this.DynamicColors[i].Value)
                    return true;
            }
            return false;
        }

        private void OnDynamicColorsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged("DynamicColors");
        }

        private void OnDynamicColorsPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Changes replayed by undo or redo are not recorded again as new changes.
            if (InUndoRedo)
                return;
            SetChanging("DynamicColors");
        }

#if false // repeat of GPropBrush.8.cs
        public void PG_StateChanging()
        {
            SetChanged("DynamicColors");
        }
#endif

        /// <summary>
        /// Picks the fill for the current expression value by scanning DynamicColors; when several
        /// entries match, the last one wins because the loop never breaks. Falls back to the entry
        /// marked Selected, then to SelectedBrush if trySelectedBrush is set, else null.
        /// </summary>
        public Brush ConvertToBrush(bool trySelectedBrush = true)
        {
            Brush brsh = null;

            foreach (var dColor in DynamicColors)
            {
                ImageBrush imgBrush = dColor.Color as ImageBrush;
                if (imgBrush != null && imgBrush.ImageSource != null)
                {
                    // The source URI text minus its file scheme is compared with PathPicture, so
                    // the file is reloaded only when the path differs.
                    string currentPath = imgBrush.ImageSource.ToString().Replace("file:///", "");
                    // A picture entry whose file is missing becomes Transparent and is taken as
                    // the result at once, though a later match still overrides it.
                    if (string.IsNullOrEmpty(dColor.PathPicture) || !File.Exists(dColor.PathPicture))
                    {
                        dColor.Color = Brushes.Transparent;
                        brsh = dColor.Color;
                    }
                    else if (!string.Equals(currentPath, dColor.PathPicture, StringComparison.OrdinalIgnoreCase))
                    {
                        BitmapImage picture = new BitmapImage();
                        picture.BeginInit();
                        // OnLoad reads the whole file now and releases it, so the picture file is
                        // not held open after loading.
                        picture.CacheOption = BitmapCacheOption.OnLoad;
                        picture.UriSource = new Uri(dColor.PathPicture, UriKind.Absolute);
                        picture.EndInit();
                        picture.Freeze();
                        // A frozen brush cannot be changed, so a clone gets the new picture and
                        // replaces the entry's colour.
                        if (imgBrush.IsFrozen)
                        {
                            ImageBrush newBrush = imgBrush.Clone();
                            newBrush.ImageSource = picture;
                            dColor.Color = newBrush;
                        }
                        else
                            imgBrush.ImageSource = picture;
                    }
                }

                // "TRUE" and "1" are treated as the same value, so an entry "true" matches an
                // expression "1"; the expression check is case-insensitive but not trimmed.
                if (Expression.Expression.ToUpper() == "TRUE" || Expression.Expression == "1")
                {
                    if (dColor.Value.Trim().ToUpper() == "TRUE" || dColor.Value == "1")
                    {
                        brsh = dColor.Color;
                        continue;
                    }
                }

                if (Expression.Expression.ToUpper() == "FALSE" || Expression.Expression == "0")
                {
                    if (dColor.Value.Trim().ToUpper() == "FALSE" || dColor.Value == "0")
                    {
                        brsh = dColor.Color;
                        continue;
                    }
                }

                if (Expression.IsDecimal)
                {
                    if (double.TryParse(dColor.Value, out double val))
                    {
                        // Numeric match compares parsed values, so "1.0" matches "1.00"; this
                        // parse runs only when IsDecimal holds.
                        if (val == (double.Parse(Expression.Expression)))
                        {
                            brsh = dColor.Color;
                            continue;
                        }
                    }
                }

                // Plain text comparison is the last resort and is case-sensitive.
                if (dColor.Value == Expression.Expression)
                    brsh = dColor.Color;
            }

            if (brsh != null)
                return brsh;

            DynamicColorColumns colsMatch = this.DynamicColors.FirstOrDefault(x => (x as GColColumns).Selected);

            if (colsMatch != null)
                return colsMatch.Color;

            if (trySelectedBrush && SelectedBrush != null)
                return SelectedBrush;

            return null;
        }
    }
}
