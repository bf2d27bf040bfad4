/*
 * Holds the fill settings of a graphic property container: the picture path for image fills, a
 * text description of the chosen brush, a preview brush, an expression and the tag settings for
 * dynamic fills. Setters compare the new value with the current one and report a change through
 * SetChanged, also naming derived properties that depend on it. BrushesEquals tells callers
 * whether a brush differs in content from the stored m_Brush, not just by reference.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Editors;
using Kernel.Helpers;
using WPFHelpers;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ITooltip, ICommonProperty
	{
        [Editors.HideProperty]
        [DataMember(Name = "UriToPicture")]
           virtual public string UriToPicture
        {
            get => m_sUriToPicture; set 
            {
                // A null or empty value is ignored, so this setter cannot clear the picture, and
                // an unchanged value raises no notification.
                if (!string.IsNullOrEmpty(value))
                {
                    if (!value.Equals(m_sUriToPicture))
                    {
                        m_sUriToPicture = value;
                        base.SetChanged("UriToPicture");
                        // PathPicture and SelectedBrushDesc are computed from this value, so they
                        // are reported changed too.
                        base.SetChanged("PathPicture");
                        base.SetChanged("SelectedBrushDesc");
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the file in three places in turn: first by its file name in Paths.ImagesPath,
        /// then at the stored path itself, and otherwise it falls back to the packed default image.
        /// An empty path returns that image's LocalPath, while a missing file returns its
        /// AbsoluteUri.
        /// </summary>
        public string PathPicture =>
            string.IsNullOrEmpty(UriToPicture) ?
                Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics").LocalPath:File.Exists(Paths.ImagesPath + Path.GetFileName(UriToPicture) ) ?
                    Paths.ImagesPath + Path.GetFileName(UriToPicture) :
                    File.Exists(UriToPicture) ? UriToPicture : Res.GetBmpPackedImageUri("/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png", "Graphics").AbsoluteUri;

        [Editors.HideProperty]
		[DataMember(Name = "SelectedBrushDesc")]
		virtual public string SelectedBrushDesc
		{
			get {
            // For an image fill the description is the picture path; for any other brush it is the
            // brush's ToString text, such as a colour string.
            if (SelectedBrush is System.Windows.Media.ImageBrush)
                return UriToPicture;
            if (m_Brush != null)
            {
                return m_Brush.ToString();
            }
            else
            {
                return "";
            }
        } 
			// The setter drops its value, so the description is recomputed from the brush every
			// time it is read.
			set{;}
		}

        public Brush PGBackground
        {
            get
            {
                // The image check comes first, so an image fill shows the bitmap icon even when
                // IsDynamic is set; only plain non-dynamic fills return the real brush.
                if (SelectedBrush is System.Windows.Media.ImageBrush)
                {
                    var backg = new ImageBrush();
                    System.Windows.Media.Imaging.BitmapImage icon = new System.Windows.Media.Imaging.BitmapImage();
                    icon.BeginInit();
                    icon.UriSource = Res.GetBmpPackedImageUri("/images/Bitmap.png", "Graphics");
                    icon.EndInit(); ;
                    backg.ImageSource = icon;
                    return backg;
                }
                else if (IsDynamic)
                {
                    var backg = new ImageBrush();
                    var img = new System.Windows.Media.Imaging.BitmapImage();
                    img.BeginInit();
                    img.UriSource = Res.GetBmpPackedImageUri("/images/DynamicColor.png", "Graphics");
                    img.EndInit();
                    backg.ImageSource = img;
                    return backg;
                }
                else
                {
                    return SelectedBrush;
                }
            }
        }

        /// <summary>
        /// Compares this fill with value by the properties the editor can set, not by reference.
        /// When types differ it returns false, and so does a null value against a non-null fill.
        /// </summary>
        public bool BrushesEquals(Brush value)
        {
            var equals = true;

            // When both m_Brush and value are null, no branch below matches and the method returns
            // true.
            if (m_Brush == null)
            {
                if (value != null)
                    return false;
            }
            else  if (value == null || !m_Brush.GetType().Equals(value.GetType()))
            {
                return false;
            }
            if (value is SolidColorBrush)
            {
                // Solid fills are compared by their ToString colour text.
                equals = m_Brush.ToString().Equals(value.ToString());
            }
            else if (value is ImageBrush)
            {
                // Image sources are compared by their ToString text, with two null sources
                // counting as equal; all the layout settings below must then match as well.
                if(((ImageBrush)m_Brush).ImageSource == null)
                {
                    if (((ImageBrush)value).ImageSource != null)
                        return false;
                } 
                else if( ((ImageBrush)value).ImageSource == null)
                {
                    return false;
                }
                else if (!((ImageBrush)m_Brush).ImageSource.ToString().Equals(((ImageBrush)value).ImageSource.ToString()))
                {
                    return false;
                }

                equals = ((ImageBrush)m_Brush).AlignmentX.Equals(((ImageBrush)value).AlignmentX);
                equals &= ((ImageBrush)m_Brush).AlignmentY.Equals(((ImageBrush)value).AlignmentY);
                equals &= ((ImageBrush)m_Brush).Stretch.Equals(((ImageBrush)value).Stretch);
                equals &= ((ImageBrush)m_Brush).TileMode.Equals(((ImageBrush)value).TileMode);
                equals &= ((ImageBrush)m_Brush).Viewport.Equals(((ImageBrush)value).Viewport);
                equals &= ((ImageBrush)m_Brush).Viewport.Width.Equals(((ImageBrush)value).Viewport.Width);
                equals &= ((ImageBrush)m_Brush).Viewport.Height.Equals(((ImageBrush)value).Viewport.Height);
                equals &= ((ImageBrush)m_Brush).ViewportUnits.Equals(((ImageBrush)value).ViewportUnits);

            }
            else if (value is GradientBrush)
            {
                // Linear gradients return early when their start or end points differ; radial
                // gradients go straight to the stop checks.
                if (value is LinearGradientBrush)
                {
                    equals = ((LinearGradientBrush)m_Brush).StartPoint.Equals(((LinearGradientBrush)value).StartPoint);
                    equals &= ((LinearGradientBrush)m_Brush).EndPoint.Equals(((LinearGradientBrush)value).EndPoint);
                    if (!equals)
                        return false;
                }

                // Gradients with different stop counts differ, and every stop colour is compared.
                // A gradient with fewer than two stops throws here.
                equals = ((GradientBrush)m_Brush).GradientStops[0].Color.Equals(((GradientBrush)value).GradientStops[0].Color);
                equals &= ((GradientBrush)m_Brush).GradientStops[1].Color.Equals(((GradientBrush)value).GradientStops[1].Color);
               

                equals &= ((GradientBrush)m_Brush).GradientStops.Count == ((GradientBrush)value).GradientStops.Count;
                // Starts at index 2 because stops 0 and 1 were already compared, and stops at the
                // first mismatch. Brush types other than solid, image or gradient pass on type
                // alone.
                for (int i = 2; equals && i < ((GradientBrush)value).GradientStops.Count; i++)
                    equals &= ((GradientBrush)m_Brush).GradientStops[i].Color.Equals(((GradientBrush)value).GradientStops[i].Color);
             
            }
            return equals;
        }

        [DataMember(Name = "Expression")]
        virtual public GExpr Expression
        {
            get => _expression;
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    base.SetChanged("Expression");
                }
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
				if (dynamicFillTag != value)
				{
					// SetChanging is skipped during undo or redo, but SetChanged is raised in both
					// cases.
					if (!InUndoRedo)
					{
						SetChanging("DynamicFillTag");
					}
					dynamicFillTag = value;
					SetChanged("DynamicFillTag");
				}
			}
		}

		public bool DynamicFillUseTagLimits
		{
			get
			{
				if (dynamicFillUseTagLimits.HasValue)
				{
					return dynamicFillUseTagLimits.Value;
				}
				// An unset nullable reads as true.
				return true;
			}
			set
			{
				// Compares the nullable field, so setting true while it is unset still counts as a
				// change: null != true, so the value is stored and a notification is raised even
				// though the getter already returned true.
				if (dynamicFillUseTagLimits != value)
				{
					if (!InUndoRedo)
					{
						SetChanging("DynamicFillUseTagLimits");
					}
					dynamicFillUseTagLimits = value;
					SetChanged("DynamicFillUseTagLimits");
				}
			}
		}

    }
}
