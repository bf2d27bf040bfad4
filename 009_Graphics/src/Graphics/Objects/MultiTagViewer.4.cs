/*
 * Turns the configured data source into tags for the viewer. It first parses the source as a tag
 * path against the screen's tag dictionary and looks up the main tag in the global map, then falls
 * back to ResolveTag. A tag, vector or manager it finds goes to CollectTags; otherwise a
 * placeholder tag fills a grid that has columns.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Input;

using WPFHelpers;
using WPFHelpers.Controls;

using Kernel;
using Memento;
using Point = System.Windows.Point;
using Media = System.Windows.Media;


namespace Graphics.Objects
{
	public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals {

		private void ResolveTags() {
			string tag = config.DataSource;
			object data = null;
			ITypeString typeString = null;
			if (!string.IsNullOrEmpty(tag)) {
				// Any exception during parsing or lookup returns at once without collecting.
				try
				{
					// Prefixing "@" makes "Motor1" and "@Motor1" parse the same path.
					string path = tag.StartsWith("@") ? tag : "@" + tag;
					GeneralTagEnumerator enumerator = new GeneralTagEnumerator(path, ParentDocument.ScreenTags.Dic);
					if (enumerator.MoveNext())
					{
						KeyValuePair<EnumTagStringErrors, string> error = enumerator.Current.ErrorCode;
						// Only a parse whose error key is the default is looked up; otherwise data
						// stays null and the fallback runs.
						if (error.Key == default(EnumTagStringErrors))
						{
							data = TagManager.TagsMap[enumerator.Current.MainTag.ToUpper()];
							typeString = enumerator.FindTag(enumerator.Current);
						}
					}
					enumerator.Dispose();
					enumerator = null;
				}
				catch { return; }

				if (data == null || typeString == null)
				{
					try
					{
						ResolveTag(tag.Trim(), ref data);
						if (data != null) {
							typeString = data as ITypeString;
							isDefaultState = true;
						}
					}
					catch (Exception) { return; }
				}
			}

			currentIndex = 0;
			bool handled = false;

			if (data != null && typeString != null)
			{
				if (typeString is ITag)
					CollectTags(typeString, ref handled);
				else if (typeString is AbstractVector vector)
				{
					isDynamicVector = typeString is DynamicVector;
					// A dynamic vector is collected through its sample, not the vector itself.
					if (typeString is DynamicVector)
						CollectTags(vector.getSample(), ref handled);
					else
						CollectTags(vector, ref handled);
				}
				else if (typeString is TagManager)
					CollectTags(typeString, ref handled);
				return;
			}

			if (dataGrid != null && dataGrid.Columns.Count > 0)
			{
				// The placeholder is named after the trimmed source, or an empty name when the
				// source is null.
				ITag dummy = TagManager.ScreenTagDummy;
                dummy.SetName(null, (tag ?? string.Empty).Trim());
				CollectTags(dummy, ref handled);
			}
		}
	}
}
