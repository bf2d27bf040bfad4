using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Memento;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
	[DataContract(Name = "GTab", Namespace = "Graphics.Objects")]
	[AttributeDisplayName("DisplayName_GTab")]
	public partial class GTab : AbstractGObjectWithoutAction, ICloneable
	{
		private ObservableCollection<TabItem> tabItems;

		private SelectionChangedEventHandler selectionChangedHandler;

		public TabControlSV m_oTab;

		public int m_iLastSelectedIndex;

		/// <summary>
		/// DataMember names form the saved-file contract. Fields can be renamed freely, but
		/// changing a Name breaks loading of existing files.
		/// </summary>
		[DataMember(Name = "Background")]
		private GPropBrush backgroundBrush;

		[DataMember(Name = "Foreground")]
		private GPropBrush foregroundBrush;

		[DataMember(Name = "Orientation")]
		private GPropCombo orientationCombo;

		[DataMember(Name = "Config")]
		private GTabConfig tabConfig;

		[DataMember(Name = "BackgroundHeader")]
		private GPropBrush backgroundHeaderBrush;

		[DataMember(Name = "CornerRadius")]
		private GCornerRadius cornerRadius;

#if false // repeat of GTab.cs (spacing, the same data member): a ref over it, GTab.Joins.cs
		/// <summary>
		/// Saved under the name "Spacing" to match the public property, not the field name.
		/// </summary>
		[DataMember(Name = "Spacing")]
		private GCornerRadius Spacing2;
#endif

		[DataMember(Name = "Format")]
		private GFont format;

		[DataMember(Name = "TabSizes")]
		private List<ValueTuple<double, double>> tabSizes;

		[DataMember(Name = "TabLocations")]
		private List<ValueTuple<double, double>> tabLocations;

#if false // repeat of GTab.cs (cache, the same data member): a ref over it, GTab.Joins.cs
		[DataMember(Name = "Cache")]
		private GPropCache cacheProp;
#endif

		private GBrushes brushes;

		[DataMember(Name = "HorizontalScroll")]
		protected GPropBool m_bHorizontalScroll;

		[DataMember(Name = "VerticalScroll")]
		protected GPropBool m_bVerticalScroll;

		private bool isCaching;

		private bool hasPendingChange;

		private bool isNotifying;

		private List<string> itemIds;

		private List<string> headerTexts;

		private List<string> childNames;

		private string headObjectsConstructors;

		private string headObjectsToLoad;

		private Dictionary<string, string> resourceMap;

		private Dictionary<GHotKeys, List<int>> hotKeyBindings;

		/// <summary>
		/// Static, so it is shared by every GTab in the process.
		/// </summary>
		internal static GTab CachedInstance;

		/// <summary>
		/// Lock-free add and remove: each loop retries until no other thread has swapped the
		/// handler between the read and the CompareExchange, so concurrent subscribers are not
		/// lost.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged
		{
			add
			{
				SelectionChangedEventHandler current = selectionChangedHandler;
				SelectionChangedEventHandler comparand;
				do
				{
					comparand = current;
					// Delegate.Combine copes with a null comparand, so the first subscriber needs
					// no special case.
					SelectionChangedEventHandler combined = (SelectionChangedEventHandler)Delegate.Combine(comparand, value);
					current = Interlocked.CompareExchange(ref selectionChangedHandler, combined, comparand);
				}
				while (current != comparand);
			}
			remove
			{
				SelectionChangedEventHandler current = selectionChangedHandler;
				SelectionChangedEventHandler comparand;
				do
				{
					comparand = current;
					// Removing a handler that was never added leaves the delegate unchanged, and
					// the loop still exits on the first pass.
					SelectionChangedEventHandler removed = (SelectionChangedEventHandler)Delegate.Remove(comparand, value);
					current = Interlocked.CompareExchange(ref selectionChangedHandler, removed, comparand);
				}
				while (current != comparand);
			}
		}

		/// <summary>
		/// Returns the live stored list, not a copy. Changes made by callers go straight into the
		/// saved data.
		/// </summary>
		[Browsable(false)]
		public List<ValueTuple<double, double>> TabSizes => tabSizes;

		/// <summary>
		/// Returns the live stored list, so changes made by callers are saved.
		/// </summary>
		[Browsable(false)]
		public List<ValueTuple<double, double>> TabLocations => tabLocations;

		[AttributeCategory("Category_Info")]
		[ExpandableObject]
		[OrderCategory((short)6)]
		[AttributeTooltip("PropertyGrid_Info_Cache")]
		[AttributeDisplayName("DisplayName_Cache")]
		[IsChildCategorized(false)]
		[AttributeDescription("Description_Cache")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public GPropCache Cache
		{
			get
			{
				return cacheProp;
			}
			set
			{
				// The value is stored without comparing it to the current one, so assigning the
				// same cache still records a change.
				cacheProp = value;
				SetChanged("Cache");
			}
		}

		[Browsable(false)]
		public override string NamePrefix => StringTable.GTab_NamePrefix;

		[Browsable(false)]
		[AttributeDisplayName("DisplayName_Foreground")]
		[AttributeDescription("Description_ForegroundColor")]
		[AttributeTooltip("PropertyGrid_Brushes_Foreground")]
		public GPropBrush Foreground
		{
			get
			{
				return foregroundBrush;
			}
			set
			{
				// Setting an equal brush returns early, so no change is recorded and nothing is
				// notified. This line dereferences the current brush, so that brush must be
				// non-null.
				if (foregroundBrush.CompareTo(value) == 0)
				{
					return;
				}
				// Called before the field is replaced, so it runs while the old brush is still in
				// place. SetChanged follows once the new brush is stored.
				SetChanging("GTabForeground");
				foregroundBrush = value;
				SetChanged("Foreground");
			}
		}

		[AttributeDescription("Description_BackgroundColor")]
		[AttributeDisplayName("DisplayName_BackgroundColor")]
		[AttributeTooltip("PropertyGrid_Brushes_Background")]
		[Browsable(false)]
		public GPropBrush Background
		{
			get
			{
				return backgroundBrush;
			}
			set
			{
				if (backgroundBrush.CompareTo(value) == 0)
				{
					return;
				}
				SetChanging("GTabBackground");
				backgroundBrush = value;
				SetChanged("Background");
			}
		}

		[AttributeDescription("Description_HeaderBackground")]
		[AttributeDisplayName("DisplayName_SelectedTabHeaderBackground")]
		[AttributeTooltip("PropertyGrid_Brushes_SelectedTabHeader")]
		[Browsable(false)]
		public GPropBrush BackgroundHeader
		{
			get
			{
				return backgroundHeaderBrush;
			}
			set
			{
				if (backgroundHeaderBrush.CompareTo(value) == 0)
				{
					return;
				}
				// The same order as Foreground: SetChanging with the old value, then assignment,
				// then SetChanged.
				SetChanging("BackgroundHeader");
				backgroundHeaderBrush = value;
				SetChanged("BackgroundHeader");
			}
		}

		[AttributeDescription("Description_GBrushes")]
		[OrderCategory(CategoryIndex.Brushes)]
		[AttributeCategory("Category_Brushes")]
		[AttributeDisplayName("DisplayName_GBrushes")]
		[AttributeTooltip("PropertyGrid_Brushes")]
		public GBrushes _Brushes
		{
			get
			{
				// After disposal the grid gets null instead of a new GBrushes that would keep this
				// object alive.
				if (disposed)
				{
					return null;
				}
				// Built lazily on first read and reused after that, so every read before disposal
				// returns the same wrapper.
				if (brushes == null)
				{
					brushes = new GBrushes(this);
				}
				return brushes;
			}
		}

		[AttributeDescription("Description_TabConfig")]
		[OrderCategory(1)]
		[AttributeDisplayName("DisplayName_TabConfig")]
		[AttributeCategory("Category_Configuration")]
		[AttributeTooltip("PropertyGrid_Config_TabConfig")]
		public GTabConfig TabConfig
		{
			get
			{
				return tabConfig;
			}
			set
			{
				tabConfig = value;
				// Replacing the configuration rebuilds the tab items at once, so the setter cost
				// grows with the tab count.
				RebuildTabs();
			}
		}

		[AttributeCategory("Category_Configuration")]
		[OrderCategory(2)]
		[AttributeTooltip("PropertyGrid_Config_Orientation")]
		[AttributeDisplayName("DisplayName_Orientation")]
		[AttributeDescription("Description_TabOrientation")]
		public GPropCombo Orientation
		{
			get
			{
				return orientationCombo;
			}
			set
			{
				// No equality check, unlike the brush setters. Every assignment is recorded as a
				// change.
				orientationCombo = value;
				SetChanged("Orientation");
			}
		}

		[AttributeDescription("Description_THorizontalScroll")]
		[AttributeDisplayName("DisplayName_THorizontalScroll")]
		[OrderCategory(3)]
		[AttributeCategory("Category_Configuration")]
		[AttributeTooltip("PropertyGrid_Config_HorizontalScroll")]
		[OrderAttribute(10)]
		public virtual GPropBool HorizontalScroll
		{
			get
			{
				return m_bHorizontalScroll;
			}
			set
			{
				m_bHorizontalScroll = value;
				SetChanged("HorizontalScroll");
			}
		}

		[AttributeCategory("Category_Configuration")]
		[OrderCategory(4)]
		[AttributeDisplayName("DisplayName_TVerticalScroll")]
		[AttributeDescription("Description_TVerticalScroll")]
		[AttributeTooltip("PropertyGrid_Config_VerticalScroll")]
		[OrderAttribute(11)]
		public virtual GPropBool VerticalScroll
		{
			get
			{
				return m_bVerticalScroll;
			}
			set
			{
				m_bVerticalScroll = value;
				SetChanged("VerticalScroll");
			}
		}

		[AttributeCategory("Category_Configuration")]
		[OrderCategory(5)]
		[AttributeDisplayName("DisplayName_ButtonCornerRadius")]
		[AttributeDescription("Description_ButtonCornerRadius")]
		[AttributeTooltip("PropertyGrid_Config_CornerRadius")]
		public GCornerRadius CornerRadius
		{
			get
			{
				return cornerRadius;
			}
			set
			{
				cornerRadius = value;
			}
		}

		[AttributeTooltip("PropertyGrid_Config_Spacing")]
		[OrderCategory(6)]
		[AttributeCategory("Category_Configuration")]
		[AttributeDisplayName("DisplayName_Spacing")]
		[AttributeDescription("Description_Spacing")]
		public GCornerRadius Spacing
		{
			get
			{
				return Spacing2;
			}
			set
			{
				Spacing2 = value;
			}
		}

		[AttributeCategory("Category_Configuration")]
		[OrderCategory(7)]
		[AttributeDisplayName("DisplayName_Font")]
		[AttributeDescription("Description_Font")]
		public GFont Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}

		[Browsable(false)]
		public bool IsCaching
		{
			get
			{
				return isCaching;
			}
			set
			{
				isCaching = value;
			}
		}
	}
}
