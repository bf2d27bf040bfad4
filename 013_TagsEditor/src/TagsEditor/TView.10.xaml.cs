using System;
using Editors;
using Kernel;
using Kernel.Alarm;
using WPFHelpers.DataVirtualization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
	public partial class TView : Grid, IView, ISelectable, IDisposable
	{

		private Kernel.Tag.ITag ResolveTag(string tagName, TagWrapper wrapper)
		{
			if (wrapper == null)
				return null;
			return GetSelectedItem(tagName, wrapper.TagObject) as Kernel.Tag.ITag;
		}
	}
}
