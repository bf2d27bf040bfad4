/*
 * Shows a tree of tag documents found under the tags folder and lets the user mark them as
 * ignored, keeping the configuration's IgnoredTags list in step with the checkboxes. On load, and
 * whenever the configuration raises UpdateItemsSource, the folder is scanned recursively into
 * TagsDocumentItem nodes. Each node is also indexed by its normalized upper-case path in
 * TagsDocumentsPath. A checkbox change writes leaf tags into IgnoredTags, pushes a folder's state
 * down to every descendant, and then recomputes the three-state check of each ancestor folder
 * before the tree is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers;

namespace Suite.Controls.GridProperty.UserControls;

public partial class DashboardTagsDocuments : UserControl, INotifyPropertyChanged
{
    public static readonly DependencyProperty ConfigurationProperty =
        DependencyProperty.Register("Configuration", typeof(Graphics.Objects.Properties.GDashboardTagsDocuments),
            typeof(DashboardTagsDocuments),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnConfigurationPropertyValueChanged, OnCoerceConfigurationPropertyValue));

    private static void OnConfigurationPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        
    }

    /// <summary>
    /// A null value is replaced with a fresh configuration, so Configuration is not null when
    /// Loaded subscribes to its event.
    /// </summary>
    private static object OnCoerceConfigurationPropertyValue(DependencyObject d, object e)
    {
        return e ?? new Graphics.Objects.Properties.GDashboardTagsDocuments();
    }

    public Graphics.Objects.Properties.GDashboardTagsDocuments Configuration
    {
        get => (Graphics.Objects.Properties.GDashboardTagsDocuments)GetValue(ConfigurationProperty);
        set => SetValue(ConfigurationProperty, value);
    }

    /// <summary>
    /// Keyed by the upper-case path relative to Paths.TagsPath, with backslashes as separators;
    /// folder keys have no extension, while file keys keep ".TG".
    /// </summary>
    private Dictionary<string, TagsDocumentItem> TagsDocumentsPath { get; set; }
    private List<TagsDocumentItem> TagsDocumentItems { get; set; }
    /// <summary>
    /// Carries the aggregate state of the last folder scanned by GetFiles out of the recursive
    /// call, so the caller can give the folder node that state; it starts as false.
    /// </summary>
    private bool? IsChecked = false;
    
    public event PropertyChangedEventHandler PropertyChanged;

    public DashboardTagsDocuments()
    {
        InitializeComponent();
        Loaded += DashboardTagsDocuments_Loaded;
    }

    private void DashboardTagsDocuments_Loaded(object sender, RoutedEventArgs e)
    {
        Configuration.UpdateItemsSource += ConfigurationOnUpdateItemsSource;
        ConfigurationOnUpdateItemsSource(sender, null);
    }

    private void ConfigurationOnUpdateItemsSource(object sender, EventArgs e)
    {
        // Recreated before every scan because GetFiles fills it with Add, which throws on a key
        // that is already present.
        TagsDocumentsPath = new Dictionary<string, TagsDocumentItem>();
        TagsDocumentItems = GetFiles(Paths.TagsPath);
        tvItems.ItemsSource = TagsDocumentItems;
        tvItems.Items.Refresh();
        tvItems.UpdateLayout();
    }

    /// <summary>
    /// Returns the nodes of one folder: first the subfolders that have at least one child, built
    /// recursively, then the ".tg" files, each checked when its tag is in IgnoredTags.
    /// </summary>
    List<TagsDocumentItem> GetFiles(string folder)
    {
        var documents = new List<TagsDocumentItem>();
        bool isAnyChecked = false;
        bool isAnyUnchecked = false;

        foreach (var d in Directory.GetDirectories(folder))
        {
            var children = GetFiles(d);
            if (children is not { Count: > 0 }) continue;
            // IsChecked here is the field value just set at the end of the recursive call above,
            // which is the subfolder's aggregate state.
            documents.Add(new TagsDocumentItem
            {
                Name = d.Replace("/", "\\").Split("\\").Last(),
                IsChecked = IsChecked,
                Children = children,
                Tag = d.Replace("/", "\\").Replace(Paths.TagsPath, "").ToUpper()
            });
            TagsDocumentsPath.Add(d.Replace("/", "\\").Replace(Paths.TagsPath, "").ToUpper(), documents.Last());
            isAnyChecked |= IsChecked is null || IsChecked.Value;
            isAnyUnchecked |= IsChecked is null || !IsChecked.Value;
        }

        foreach (var d in Directory.GetFiles(folder))
        {
            if (!d.EndsWith(".tg")) continue;
            var tag = d.Replace("/", "\\").Replace(Paths.TagsPath, "").ToUpper();
            var keyTag = tag;
            // Drops the last three characters, the ".TG" suffix, so a key ending in "DOC.TG" gives
            // a tag ending in "DOC".
            tag = tag[..^3];
            documents.Add(new TagsDocumentItem
            {
                Name = Path.GetFileNameWithoutExtension(d),
                IsChecked = Configuration.IgnoredTags.Contains(tag),
                Tag = tag
            });
            TagsDocumentsPath.Add(keyTag, documents.Last());
            isAnyChecked |= Configuration.IgnoredTags.Contains(tag);
            isAnyUnchecked |= !Configuration.IgnoredTags.Contains(tag);
        }

        // Mixed children give null, the indeterminate state; otherwise the result is true only if
        // some child was checked, so a folder with no nodes gives false.
        IsChecked = isAnyChecked & isAnyUnchecked ? null : isAnyChecked;
        return documents;
    }

    private void Checkbox_CheckedChanged(object sender, RoutedEventArgs e)
    {
        var newState = (bool)((CheckBox)sender).IsChecked!;

        var node = ((CheckBox)sender).DataContext as TagsDocumentItem;
        // A leaf stands for one tag, so only leaves are stored in IgnoredTags; a folder instead
        // passes its new state to all of its descendants.
        if (node.Children is null || node.Children.Count == 0)
        {
            if (newState && !Configuration.IgnoredTags.Contains(node.Tag))
            {
                Configuration.IgnoredTags.Add(node.Tag);
            }
            else if (!newState && Configuration.IgnoredTags.Contains(node.Tag))
            {
                Configuration.IgnoredTags.Remove(node.Tag);
            }
        }
        else
        {
            foreach (var item in node.Children)
            {
                SetChildren(item, (bool)((CheckBox)sender).IsChecked);
            }
        }

        if (node.Tag.Contains("\\"))
        {
            var tagSplit = node.Tag.Split("\\");
            // Walks the ancestors nearest first, so each parent reads children that are already
            // updated; for tag "A\\B\\C" it visits "A\\B" and then "A".
            for (int i = tagSplit.Length - 2; i >= 0; i--)
            {
                var parentTag = string.Join("\\", tagSplit.Take(i + 1));
                // Skips prefixes that are not folders with children in the index.
                if (!TagsDocumentsPath.ContainsKey(parentTag) || TagsDocumentsPath[parentTag].Children is not { Count: > 0 }) continue;
                var anyChecked = false;
                var anyUnchecked = false;
                var hasNull = false;
                foreach (var item in TagsDocumentsPath[parentTag].Children)
                {
                    // A null child, or a mix already found among earlier children, makes the
                    // parent indeterminate at once; a mix created by the last child is caught
                    // after the loop instead.
                    if (item.IsChecked is null || (anyChecked & anyUnchecked))
                    {
                        TagsDocumentsPath[parentTag].IsChecked = null;
                        hasNull = true;
                        break;
                    }

                    anyChecked |= (bool)item.IsChecked;
                    anyUnchecked |= !(bool)item.IsChecked;
                }

                if (!hasNull)
                    TagsDocumentsPath[parentTag].IsChecked =
                        anyChecked & anyUnchecked ? null : anyChecked;
            }
        }

        // TagsDocumentItem raises no change notifications, so the tree is refreshed to show the
        // states set in code.
        SetChanged(nameof(TagsDocumentItems));
        tvItems.ItemsSource = TagsDocumentItems;
        tvItems.Items.Refresh();
        tvItems.UpdateLayout();
    }

    /// <summary>
    /// Sets the state on the item and recursively on every descendant, adding or removing each
    /// leaf's tag in IgnoredTags.
    /// </summary>
    private void SetChildren(TagsDocumentItem item, bool state)
    {
        item.IsChecked = state;
        if (item.Children is null || item.Children.Count == 0)
        {
            if (state && !Configuration.IgnoredTags.Contains(item.Tag))
                Configuration.IgnoredTags.Add(item.Tag);
            else if (!state && Configuration.IgnoredTags.Contains(item.Tag))
                Configuration.IgnoredTags.Remove(item.Tag);
        }
        else
        {
            foreach (var children in item.Children)
            {
                SetChildren(children, state);
            }
        }
    }

    #region SetChanged

    protected void SetChanged(string name)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    #endregion
}

/// <summary>
/// Node of the tags tree; a node whose Children is null or empty is a file, and any other node is a
/// folder.
/// </summary>
public class TagsDocumentItem
{
    public string Name { get; set; }
    public string Tag { get; set; }
    public bool? IsChecked { get; set; }
    public bool IsExpanded { get; set; }
    public bool IsSelected { get; set; }
    public List<TagsDocumentItem> Children { get; set; }
}
