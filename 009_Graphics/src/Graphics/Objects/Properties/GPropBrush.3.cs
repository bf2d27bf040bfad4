using Editors;
using Kernel;
using Kernel.Helpers;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Compares the held brush with another by kind and visible settings, not by reference.
        /// Brushes of different types never match. If both are null, the result is true.
        /// </summary>
        public bool BrushesEquals(Brush value)
        {
            bool flag = true;
            if ((m_Brush == null) != (value == null))
                return false;
            if (m_Brush != null && value != null && !m_Brush.GetType().Equals(value.GetType()))
                return false;
            // Solid brushes match when their text forms match, which holds the colour, such as
            // "#FFFF0000".
            if (value is SolidColorBrush)
                return m_Brush.ToString().Equals(value.ToString());
            if (value is ImageBrush)
            {
                flag = m_Brush.GetType().Equals(value.GetType());
                if (!flag)
                    return flag;
                ImageBrush brush1 = m_Brush as ImageBrush;
                if (brush1.ImageSource != null)
                {
                    if ((value as ImageBrush).ImageSource != null)
                    {
                        // Images are compared by the text of their sources, not by their pixels.
                        // Two sources loaded from the same path match.
                        flag = flag && brush1.ImageSource.ToString().Equals((value as ImageBrush).ImageSource.ToString());
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    // Two image brushes without an image match here and go on to the layout
                    // checks.
                    flag = flag && (value as ImageBrush).ImageSource == null;
                }
                if (!flag)
                    return flag;
                flag = flag && brush1.Viewport.Height.Equals((value as ImageBrush).Viewport.Height);
                flag = flag && brush1.Viewport.Width.Equals((value as ImageBrush).Viewport.Width);
                flag = flag && brush1.Viewport.Equals((value as ImageBrush).Viewport);
                flag = flag && brush1.ViewportUnits.Equals((value as ImageBrush).ViewportUnits);
                flag = flag && brush1.AlignmentX.Equals((value as ImageBrush).AlignmentX);
                flag = flag && brush1.AlignmentY.Equals((value as ImageBrush).AlignmentY);
                flag = flag && brush1.TileMode.Equals((value as ImageBrush).TileMode);
                flag = flag && brush1.Stretch.Equals((value as ImageBrush).Stretch);
                return flag;
            }
            if (value is GradientBrush)
            {
                flag = m_Brush.GetType().Equals(value.GetType());
                if (!flag)
                    return flag;
                // Linear gradients must also share their direction before the stop colours are
                // compared.
                if (value is LinearGradientBrush)
                {
                    LinearGradientBrush brush = m_Brush as LinearGradientBrush;
                    flag = flag && brush.StartPoint.Equals((value as LinearGradientBrush).StartPoint);
                    flag = flag && brush.EndPoint.Equals((value as LinearGradientBrush).EndPoint);
                    if (!flag)
                        return flag;
                }
                GradientBrush brush2 = m_Brush as GradientBrush;
                // Both gradients need at least two stops. Only the stop colours are compared, not
                // the stop offsets.
                flag = flag && brush2.GradientStops[0].Color.Equals((value as GradientBrush).GradientStops[0].Color);
                flag = flag && brush2.GradientStops[1].Color.Equals((value as GradientBrush).GradientStops[1].Color);
                // Gradients with different stop counts differ, and every further stop colour is
                // compared.
                flag = flag && brush2.GradientStops.Count == (value as GradientBrush).GradientStops.Count;
                for (int i = 2; flag && i < brush2.GradientStops.Count; i++)
                    flag = flag && brush2.GradientStops[i].Color.Equals((value as GradientBrush).GradientStops[i].Color);
            }
            return flag;
        }

        [HideProperty]
        [DataMember(Name = "UriToPicture")]
        public virtual string UriToPicture
        {
            get
            {
                return m_sUriToPicture;
            }
            set
            {
                // Null or empty text is ignored, so this setter can never clear the picture.
                if (string.IsNullOrEmpty(value) || value.Equals(m_sUriToPicture))
                    return;
                m_sUriToPicture = value;
                // PathPicture and SelectedBrushDesc are derived from this value, so they are
                // notified as well.
                SetChanged("UriToPicture");
                SetChanged("PathPicture");
                SetChanged("SelectedBrushDesc");
            }
        }

        public string PathPicture
        {
            get
            {
                // A file of the same name in the images folder wins over the stored path. If
                // neither file exists, the placeholder image is returned.
                if (!string.IsNullOrEmpty(UriToPicture))
                {
                    if (File.Exists(Paths.ImagesPath + Path.GetFileName(UriToPicture)))
                        return Paths.ImagesPath + Path.GetFileName(UriToPicture);
                    if (File.Exists(UriToPicture))
                        return UriToPicture;
                    return Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics").AbsoluteUri;
                }
                return Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics").LocalPath;
            }
        }

        [Editors.HideProperty]
        [DataMember(Name = "SelectedBrushDesc")]
        public virtual string SelectedBrushDesc
        {
            get
            {
                if (SelectedBrush is ImageBrush)
                    return UriToPicture;
                if (m_Brush != null)
                    return m_Brush.ToString();
                return "";
            }
            // The setter discards the value. The text is always derived from the brush or the
            // picture.
            set
            {
            }
        }

        public Brush PGBackground
        {
            get
            {
                // The preview shows a stock icon for image and value-driven fills. An image fill
                // that is also dynamic shows the image icon, because that check comes first.
                if (SelectedBrush is ImageBrush)
                {
                    ImageBrush imageBrush = new ImageBrush();
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = Res.GetBmpPackedImageUri("/images/Bitmap.png", "Graphics");
                    bitmapImage.EndInit();
                    imageBrush.ImageSource = bitmapImage;
                    return imageBrush;
                }
                else if (IsDynamic)
                {
                    ImageBrush imageBrush = new ImageBrush();
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = Res.GetBmpPackedImageUri("/images/DynamicColor.png", "Graphics");
                    bitmapImage.EndInit();
                    imageBrush.ImageSource = bitmapImage;
                    return imageBrush;
                }
                else
                {
                    return SelectedBrush;
                }
            }
        }

        [DataMember(Name = "Expression")]
        public virtual GExpr Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                if (_expression == value)
                    return;
                _expression = value;
                SetChanged("Expression");
            }
        }

        public string DynamicFillTag
        {
            get
            {
                return dynamicFillTag;
            }
            set
            {
                if (dynamicFillTag == value)
                    return;

                // The changing notice comes before the field is written and is skipped during undo
                // or redo. The changed notice is raised in both cases.
                if (InUndoRedo == false)
                    SetChanging("DynamicFillTag");

                dynamicFillTag = value;
                SetChanged("DynamicFillTag");
            }
        }

        public bool DynamicFillUseTagLimits
        {
            get
            {
                // An unset value reads as true.
                if (dynamicFillUseTagLimits.HasValue)
                    return dynamicFillUseTagLimits.Value;
                else
                    return true;
            }
            set
            {

                var lastValue = dynamicFillUseTagLimits;
                var newValue = value;

                // Compares the stored nullable value with the new one. Setting true while the
                // value is unset still counts as a change, and true is then stored.
                if (lastValue == newValue) return;

                if (InUndoRedo == false)
                    SetChanging("DynamicFillUseTagLimits");

                dynamicFillUseTagLimits = value;
                SetChanged("DynamicFillUseTagLimits");
            }
        }

#if false // repeat of GPropBrush.4.2.cs
        public string DynamicFillMinValue
        {
            get
            {
                return dynamicFillMinValue;
            }
            set
            {
                if (dynamicFillMinValue == value)
                    return;

                if (InUndoRedo == false)
                    SetChanging("DynamicFillMinValue");

                dynamicFillMinValue = value;
                SetChanged("DynamicFillMinValue");
            }
        }
#endif
    }
}
