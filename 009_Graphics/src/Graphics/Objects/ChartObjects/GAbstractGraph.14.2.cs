/*
 * Replaces the static image background of a Control or Panel with an animated GIF brush, only at
 * runtime. The GIF path comes from the current background's own file; failing that, from a dynamic
 * color column whose value matches a literal expression; failing that, from the fallback picture.
 * Paths not ending in ".gif" leave the background untouched. The isContainerLoaded flag blocks
 * overlapping calls while one is in progress, including across the await.
 */
#region Using System

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

#endregion
#region Using Editor

using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using XamlAnimatedGif;

#endregion

namespace Graphics.Objects.ChartObjects {
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals {
        private async void LoadGifBackground(FrameworkElement element, bool isDynamic, string expression, PHIObservableCollectionWpf<DynamicColorColumns> dynamicColors, string pathPicture, Brush selectedBrush)
		{
			if (isContainerLoaded)
			{
				return;
			}
			if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				return;
			}
			if (!(element is Control) && !(element is Panel))
			{
				return;
			}
			isContainerLoaded = true;
			try
			{
				ImageBrush imageBrush = null;
				Control control = element as Control;
				if (control != null)
				{
					imageBrush = control.Background as ImageBrush;
				}
				else
				{
					Panel panel = element as Panel;
					if (panel != null)
					{
						imageBrush = panel.Background as ImageBrush;
					}
				}
				if (imageBrush == null)
				{
					return;
				}
				string imagePath = imageBrush.ImageSource.ToString().Replace("file:///", "");
				if (!File.Exists(imagePath))
				{
					if (isDynamic && !string.IsNullOrEmpty(expression))
					{
						string tagName = expression.Trim();
						if (tagName.StartsWith("@"))
						{
							tagName = tagName.Substring(1);
						}
						tagName = TagKey.FormatTagName(tagName);
						// The expression is matched against column values only when it names no
						// existing tag and starts with neither "@" nor "#".
						if (ViewerTagManager.GetTagProperty(tagName, 0, true) == null
							&& !expression.Trim().StartsWith("@")
							&& !expression.Trim().StartsWith("#"))
						{
							foreach (DynamicColorColumns column in dynamicColors)
							{
								// Matching is trimmed and case-insensitive; with no break, the
								// last matching column wins.
								if (column.Color is ImageBrush && column.Value.Trim().ToLower() == expression.Trim().ToLower())
								{
									imagePath = column.PathPicture;
								}
							}
						}
					}
					if (!File.Exists(imagePath))
					{
						// Falls back to pathPicture only if that file exists and the selected
						// brush is an image brush; otherwise no path remains and the method
						// returns.
						imagePath = File.Exists(pathPicture) && selectedBrush is ImageBrush ? pathPicture : null;
					}
				}
				if (imagePath == null || !imagePath.Trim().ToLower().EndsWith(".gif"))
				{
					return;
				}
				// Releases the previous animator before the field is overwritten.
				ReleaseGifAnimator();
				try
				{
					brushAnimator = await BrushAnimator.CreateAsync(new Uri(imagePath, UriKind.Absolute), RepeatBehavior.Forever);
				}
				catch (Exception)
				{
					// A file that cannot be read as a GIF leaves the current background as it is.
					return;
				}
				// The new brush takes alignment, stretch, tiling and viewport from the static
				// brush so it lays out the same.
				Control targetControl = element as Control;
				if (targetControl != null)
				{
					targetControl.Background = brushAnimator.Brush;
					ImageBrush animatedBrush = targetControl.Background as ImageBrush;
					if (animatedBrush != null)
					{
						animatedBrush.AlignmentX = imageBrush.AlignmentX;
						animatedBrush.AlignmentY = imageBrush.AlignmentY;
						animatedBrush.Stretch = imageBrush.Stretch;
						animatedBrush.TileMode = imageBrush.TileMode;
						animatedBrush.Viewport = imageBrush.Viewport;
					}
				}
				else
				{
					Panel targetPanel = element as Panel;
					if (targetPanel != null)
					{
						targetPanel.Background = brushAnimator.Brush;
						ImageBrush animatedBrush = targetPanel.Background as ImageBrush;
						if (animatedBrush != null)
						{
							animatedBrush.AlignmentX = imageBrush.AlignmentX;
							animatedBrush.AlignmentY = imageBrush.AlignmentY;
							animatedBrush.Stretch = imageBrush.Stretch;
							animatedBrush.TileMode = imageBrush.TileMode;
							animatedBrush.Viewport = imageBrush.Viewport;
						}
					}
				}
				brushAnimator.Play();
			}
			finally
			{
				// Clears the flag on every exit path so later calls can run.
				isContainerLoaded = false;
			}
		}
    }
}
