/*
 * Runs on a keyboard focus change, rebuilding the shared auto-complete screen-tag map from the
 * hosting GView's document and then calling that view's UpdateObjectsFunctionsAutoComplete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Graphics.Objects.Properties;
using WPFHelpers;

namespace Graphics
{
    public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, 
        System.ComponentModel.INotifyPropertyChanged, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        private void RefreshAutoCompleteScreenTags(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            var gViewParent = WPFHelpers.WPFHelper.GetVisualParent<GView>((System.Windows.Media.Visual)this);
            // Outside a GView, or with no document loaded, the previous auto-complete map is left
            // unchanged.
            if (gViewParent == null || gViewParent.Document == null)
                return;

            var document = (GDocument)gViewParent.Document;
            var screenTags = new List<ScreenTagItem>();
            if (document.ScreenTags?.Items != null)
            {
                screenTags = document.ScreenTags.Items.ToList();
            }

            var autoCompleteScreenTags = new Dictionary<string, string>();
            // Blank or whitespace-only names are skipped, and a leading "#" is stripped, so a tag
            // named "#Pump" is stored under the key "Pump" with its Type as the value.
            foreach (var tag in screenTags.Where(i => !string.IsNullOrWhiteSpace(i.Name)))
            {
                // "#A" and "A" collide once the "#" is removed; the later one is kept.
                autoCompleteScreenTags[tag.Name.StartsWith("#") ? tag.Name.Substring(1) : tag.Name] = tag.Type;
            }
            
            // The shared map is replaced outright rather than merged, so tags deleted from the
            // document drop out.
            ConfigSuite.Configuration.ConfigHelper.AutoCompleteScreenTags = autoCompleteScreenTags;
            gViewParent.UpdateObjectsFunctionsAutoComplete();
        }

        public void Dispose()
        {
            Dispose(true);
            // Standard dispose pattern: once Dispose(true) has run, the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }
    }
}
