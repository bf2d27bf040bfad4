/*
 * Holds two parts of RecipeDocument. GrabParameteres resolves a runtime tag for each recipe item
 * by name, falling back to an '@'-prefixed tag search when the lookup gives null or a dummy tag.
 * ColorAnchors paints smart items and their anchors in a RichTextBox between BeginInit and
 * EndInit. During that call _blocks holds a snapshot of the editor's blocks, and it is set back to
 * null at the end.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.Serialization.Json;

using WPFHelpers;
using Kernel;
using Kernel.Tag;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor
{
	public partial class RecipeDocument : Editors.AbstractDocument, IReferencedObject
	{
		#region Links to Parameters db don't save with recipe
		private void GrabParameteres(Recipe rec)
		{
			if (rec is null)
				return;
			foreach (var item in rec.Items)
			{
				// Any exception for one item is swallowed, so the loop goes on with the next item.
				try
				{
					ITag tag = TagManager.GetRuntimeTagFromTagName(item.TagName) as ITag;

					if (tag is null || TagManager.IsDummyTag(tag))
					{
						// The search takes only the first match of the '@' + name enumerator and
						// resolves it through FindTag.
						TagEnumerator searcher = new TagEnumerator('@' + item.TagName);
						if (searcher.MoveNext())
							using (GeneralTagEnumerator recipeList = new GeneralTagEnumerator('@' + item.TagName))
							{
								tag = recipeList.FindTag(searcher.Current, true, false) as ITag;
							}
						searcher.Dispose();
					}
				}
				catch { }
			}
		}
		#endregion

		#region Color anchpors for smart items
		/// <summary>
		/// With isClean false every smart item is repainted. With isClean true, a null itemChanged
		/// clears all items, "Add" or "Changed" repaints only itemChanged, and "Remove" clears it.
		/// Any other action string paints nothing.
		/// </summary>
		public void ColorAnchors(bool isClean, RichTextBox oEditor, SmartItem itemChanged = null, string itemChangedAction = "")
		{
			bool MarkAsUnique = false;

			//store current blocks of the document
			oEditor.BeginInit();
			_blocks = oEditor.Document.Blocks.ToList();

			if (isClean)
			{
				if (itemChanged == null)
				{
					foreach (SmartItem si in SmartConfig.SmartItems)
					{
						SelectText(si, null, oEditor, false);
						foreach (AnchorItem item in si.Anchors)
						{
							if (CatchedByParent(si, item))
								SetAnchorBackgroundColor(item.Line + si.Line, null, item.Token, oEditor, false);
						}
					}
				}
				else if (itemChangedAction == "Add" || itemChangedAction == "Changed")
				{
					SelectText(itemChanged, Brushes.Aqua, oEditor, false);
					// Anchors are painted Lime when IsAnchorsUnique is true and Yellow otherwise,
					// while the item text itself is Aqua.
					MarkAsUnique = IsAnchorsUnique(itemChanged, oEditor, true);

					foreach (AnchorItem item in itemChanged.Anchors)
					{
						if (item.IsEmpty())
							continue;
						if (MarkAsUnique)
							SetAnchorBackgroundColor(item.Line + itemChanged.Line, Brushes.Lime, item.Token, oEditor, false);
						else
							SetAnchorBackgroundColor(item.Line + itemChanged.Line, Brushes.Yellow, item.Token, oEditor, false);
					}
				}
				else if (itemChangedAction == "Remove")
				{
					SelectText(itemChanged, null, oEditor, true);
					foreach (AnchorItem item in itemChanged.Anchors)
					{
						if (CatchedByParent(itemChanged, item))
							SetAnchorBackgroundColor(item.Line + itemChanged.Line, null, item.Token, oEditor, true);
					}
				}
			}
			else
			{
				foreach (SmartItem si in SmartConfig.SmartItems)
				{
					SelectText(si, Brushes.Aqua, oEditor, false);
					MarkAsUnique = IsAnchorsUnique(si, oEditor, true);

					foreach (AnchorItem item in si.Anchors)
					{
						if (item.IsEmpty())
							continue;
						if (MarkAsUnique)
							SetAnchorBackgroundColor(item.Line + si.Line, Brushes.Lime, item.Token, oEditor, false);
						else
							SetAnchorBackgroundColor(item.Line + si.Line, Brushes.Yellow, item.Token, oEditor, false);
					}
				}
			}

			// The snapshot is dropped before EndInit.
			_blocks.Clear();
			_blocks = null;
			oEditor.EndInit();
		}
		#endregion
	}
}
