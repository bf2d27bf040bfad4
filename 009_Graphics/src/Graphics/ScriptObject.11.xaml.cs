/*
 * Rebuilds the screen-tag autocomplete list whenever keyboard focus changes. It reads the tags
 * from the document of the enclosing view, publishes them as a shared name-to-type map, and then
 * asks the view to refresh its autocomplete. Dispose follows the usual dispose pattern.
 */
using ConfigSuite.Configuration;
using Graphics.Objects.Properties;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
		private void RefreshAutoCompleteScreenTags(object sender, KeyboardFocusChangedEventArgs e)
		{

            // If the control has no enclosing GView, or that view has no document, the previously
            // published tags stay as they were.
            var view = WPFHelper.GetVisualParent<GView>(this);
            if (view?.Document == null)
                return;

            IEnumerable<ScreenTagItem> items;
            // A document that is not a GDocument, or has no tag list, gives an empty map, which
            // clears the shared tags.
            if ((view.Document as GDocument)?.ScreenTags?.Items != null)
                items = ((GDocument)view.Document).ScreenTags.Items.ToList();
            else
                items = new List<ScreenTagItem>();

            var aTags = new Dictionary<string, string>();
            foreach (var tag in items)
            {
                if (string.IsNullOrWhiteSpace(tag.Name))
                    continue;
                // Only one leading "#" is removed, so "#Level" is offered as "Level". Of two
                // names that differ only by that "#", the later one is kept.
                aTags[tag.Name.StartsWith("#") ? tag.Name.Substring(1) : tag.Name] = tag.Type;
            }

            // The whole map is replaced, so tags removed from the document drop out.
            ConfigHelper.AutoCompleteScreenTags = aTags;
            view.UpdateObjectsFunctionsAutoComplete();
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this instance, because cleanup has
            // already been done.
            GC.SuppressFinalize(this);
        }
    }
}
