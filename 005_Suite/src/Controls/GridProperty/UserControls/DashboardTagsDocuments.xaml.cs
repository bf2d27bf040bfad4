/*
 * Shows the tag files under the tags folder as a checkable tree and keeps the configuration's
 * IgnoredTags list in step with it, where a checked leaf means its tag is ignored. On load, and
 * whenever the configuration raises UpdateItemsSource, the folder is scanned again recursively.
 * The scan builds a fresh item tree and a dictionary from uppercase relative path to item. A
 * folder's check state is derived from its children and handed up through a field during the scan.
 * A check change pushes the new state down to descendants, updates IgnoredTags for leaves, then
 * recomputes each ancestor found in the dictionary from its children.
 */
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls;

public partial class DashboardTagsDocuments : UserControl, INotifyPropertyChanged
{
	/// <summary>
	/// Keyed by uppercase path relative to the tags folder; folder keys equal their Tag, while file
	/// keys keep the .TG extension that their Tag drops.
	/// </summary>
	private Dictionary<string, TagsDocumentItem> _CollectionTagsDocumentItems;

	private List<TagsDocumentItem> _TagsDocumentItems;

	public static readonly DependencyProperty ConfigurationProperty;

	/// <summary>
	/// Carries the combined state of the last LoadItems call back to its caller, which uses it as
	/// the new folder's IsChecked; null means mixed.
	/// </summary>
	private bool? _lastCheckState;

	public GDashboardTagsDocuments Configuration
	{
		get
		{
			return (GDashboardTagsDocuments)GetValue(ConfigurationProperty);
		}
		set
		{
			SetValue(ConfigurationProperty, value);
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private static void OnConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
	}

	/// <summary>
	/// A null Configuration is replaced by an empty one, so the handlers can use it without null
	/// checks.
	/// </summary>
	private static object CoerceConfiguration(DependencyObject d, object value)
	{
		return value ?? new GDashboardTagsDocuments();
	}

	private Dictionary<string, TagsDocumentItem> CollectionTagsDocumentItems
	{
		get
		{
			return _CollectionTagsDocumentItems;
		}
		set
		{
			_CollectionTagsDocumentItems = value;
		}
	}

	private List<TagsDocumentItem> TagsDocumentItems
	{
		get
		{
			return _TagsDocumentItems;
		}
		set
		{
			_TagsDocumentItems = value;
		}
	}

	public DashboardTagsDocuments()
	{
		InitializeComponent();
		_lastCheckState = false;
		base.Loaded += new RoutedEventHandler(OnLoaded);
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		Configuration.UpdateItemsSource += new EventHandler(RefreshItems);
		// Builds the tree once right away; later rebuilds come from UpdateItemsSource.
		RefreshItems(sender, null);
	}

	private void RefreshItems(object sender, EventArgs e)
	{
		// The dictionary is replaced before scanning because LoadItems fills it with Add, which
		// would throw on a key left over from an earlier scan.
		CollectionTagsDocumentItems = new Dictionary<string, TagsDocumentItem>();
		TagsDocumentItems = LoadItems(Paths.TagsPath);
		tvItems.ItemsSource = TagsDocumentItems;
		tvItems.Items.Refresh();
		tvItems.UpdateLayout();
	}

	private List<TagsDocumentItem> LoadItems(string path)
	{
		List<TagsDocumentItem> items = new List<TagsDocumentItem>();
		bool anyChecked = false;
		bool anyUnchecked = false;
		foreach (string directory in Directory.GetDirectories(path))
		{
			string name = directory.Replace("/", "\\").Split("\\").Last();
			if (name.Equals("Tags Group", StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}
			// The recursive call leaves its children's combined state in _lastCheckState, which is
			// read just below as this folder's state; folders with no .tg file anywhere below them
			// are skipped.
			List<TagsDocumentItem> children = this.LoadItems(directory);
			if (children == null || children.Count <= 0)
			{
				continue;
			}
			items.Add(new TagsDocumentItem()
			{
				Name = name,
				IsChecked = _lastCheckState,
				Children = children,
				Tag = directory.Replace("/", "\\").Replace(Paths.TagsPath, "").ToUpper()
			});
			this.CollectionTagsDocumentItems.Add(directory.Replace("/", "\\").Replace(Paths.TagsPath, "").ToUpper(), items.Last());
			// A mixed (null) child folder counts as both checked and unchecked.
			anyChecked |= !_lastCheckState.HasValue || _lastCheckState.Value;
			anyUnchecked |= !_lastCheckState.HasValue || !_lastCheckState.Value;
		}
		foreach (string file in Directory.GetFiles(path))
		{
			if (file.EndsWith(".tg") && !file.Contains("\\Tags Group\\", StringComparison.OrdinalIgnoreCase))
			{
				string tag = (file.Replace("/", "\\").Replace(Paths.TagsPath, "").ToUpper());
				string key = tag;
				// Drops the three-character .TG extension, so a key ending in X.TG becomes a tag
				// ending in X, the form stored in IgnoredTags.
				tag = tag.Substring(0, tag.Length - 3);
				items.Add(new TagsDocumentItem()
				{
					Name = Path.GetFileNameWithoutExtension(file),
					IsChecked = new bool?(Configuration.IgnoredTags.Contains(tag)),
					Tag = tag
				});
				this.CollectionTagsDocumentItems.Add(key, items.Last());
				anyChecked |= Configuration.IgnoredTags.Contains(tag);
				anyUnchecked |= !Configuration.IgnoredTags.Contains(tag);
			}
		}
		// Seeing both states gives null; otherwise the result is true only if something was
		// checked, so a folder with no entries yields false.
		this._lastCheckState = (!(anyChecked & anyUnchecked)) ? anyChecked : ((bool?)null);
		return items;
	}

	private void OnItemCheckedChanged(object sender, RoutedEventArgs e)
	{
		bool isChecked = ((CheckBox)sender).IsChecked.Value;
		TagsDocumentItem tagsDocumentItem = ((FrameworkElement)sender).DataContext as TagsDocumentItem;
		// A folder passes the new state to every descendant; only leaves change IgnoredTags.
		if (tagsDocumentItem.Children != null && tagsDocumentItem.Children.Count != 0)
		{
			foreach (TagsDocumentItem child in tagsDocumentItem.Children)
			{
				SetItemChecked(child, ((CheckBox)sender).IsChecked.Value);
			}
		}
		else if (isChecked)
		{
			if (!Configuration.IgnoredTags.Contains(tagsDocumentItem.Tag))
			{
				Configuration.IgnoredTags.Add(tagsDocumentItem.Tag);
			}
		}
		else if (Configuration.IgnoredTags.Contains(tagsDocumentItem.Tag))
		{
			Configuration.IgnoredTags.Remove(tagsDocumentItem.Tag);
		}
		if (tagsDocumentItem.Tag.Contains("\\"))
		{
			string[] parts = tagsDocumentItem.Tag.Split("\\");
			// Walks ancestors from the nearest to the root, so each one is recomputed after the
			// level below it that it reads; for example A\B\C updates A\B and then A.
			for (int index = parts.Length - 2; index >= 0; index--)
			{
				string key = string.Join("\\", parts.Take(index + 1));
				if (!CollectionTagsDocumentItems.ContainsKey(key))
				{
					continue;
				}
				TagsDocumentItem parent = CollectionTagsDocumentItems[key];
				if (parent.Children == null || parent.Children.Count <= 0)
				{
					continue;
				}
				bool isIndeterminate = false;
				bool anyChecked = false;
				bool anyUnchecked = false;
				foreach (TagsDocumentItem child in parent.Children)
				{
					// One indeterminate child, or having already seen both states, makes the
					// parent indeterminate at once.
					if (!child.IsChecked.HasValue || (anyChecked & anyUnchecked))
					{
						parent.IsChecked = null;
						isIndeterminate = true;
						break;
					}
					anyChecked |= child.IsChecked.Value;
					anyUnchecked |= !child.IsChecked.Value;
				}
				if (!isIndeterminate)
				{
					parent.IsChecked = (anyChecked & anyUnchecked) ? null : new bool?(anyChecked);
				}
			}
		}
		SetChanged("TagsDocumentItems");
		// Rebinding and refreshing the tree makes the recomputed parent states visible.
		tvItems.ItemsSource = TagsDocumentItems;
		tvItems.Items.Refresh();
		tvItems.UpdateLayout();
	}

	/// <summary>
	/// Recursively sets the item and all its descendants, adding leaf tags to IgnoredTags when
	/// checked and removing them when unchecked, without adding duplicates.
	/// </summary>
	private void SetItemChecked(TagsDocumentItem item, bool isChecked)
	{
		item.IsChecked = isChecked;
		if (item.Children != null && item.Children.Count != 0)
		{
			foreach (TagsDocumentItem child in item.Children)
			{
				SetItemChecked(child, isChecked);
			}
		}
		else if (isChecked)
		{
			if (!Configuration.IgnoredTags.Contains(item.Tag))
			{
				Configuration.IgnoredTags.Add(item.Tag);
			}
		}
		else if (Configuration.IgnoredTags.Contains(item.Tag))
		{
			Configuration.IgnoredTags.Remove(item.Tag);
		}
	}

	protected void SetChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	static DashboardTagsDocuments()
	{
		// Binds two-way by default and routes every value, including null, through
		// CoerceConfiguration.
		ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(GDashboardTagsDocuments), typeof(DashboardTagsDocuments), new FrameworkPropertyMetadata((object)null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnConfigurationChanged, CoerceConfiguration));
	}
}
