using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigurationErrors;
using Kernel.Tag;
using TagsEditor.Controls.TagsList;
using TagsEditor.DockableWindow;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
	public partial class TView : System.Windows.Controls.Grid, Editors.IView, Editors.ISelectable, System.IDisposable, System.Windows.Markup.IComponentConnector
	{

		void CheckUdtCrossReferences()
		{
			// Cross-reference checks only apply to DTE documents.
			if (!((TDocument)Document).IsDTE)
			{
				return;
			}

			for (int index = 0; index < TagList.Items.Count; index++)
			{
				TagWrapper tag = ((DataWrapper<TagWrapper>)TagList.Items[index]).Data;
				if (TagManager.VerifyUDTCrossReference(((TDocument)Document).Manager.Name, tag.Type))
				{
					// Throws on the first tag whose type is flagged for the manager's name,
					// carrying that tag's name.
					throw new ConfigurationException(tag.Name);
				}
			}
		}
	}
}
