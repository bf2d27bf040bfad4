using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using ConfigSuite;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
#if false // repeat of GTab.16.cs
	[ DataContractAttribute( Name = "GTab", Namespace = "Graphics.Objects" ), AttributeDisplayName( "DisplayName_GTab" ) ]
#endif
	public partial class GTab : AbstractGObjectWithoutAction, System.ICloneable
	{
#if false // repeat of GTab.16.cs
		private ObservableCollection<TabItem> tabItems = null;
		/// <summary>
		/// Starting with an empty handler means raising the event never meets a null delegate.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged = delegate { };

		public TabControlSV m_oTab;
		public int m_iLastSelectedIndex;

		/// <summary>
		/// The Name strings are the keys in saved files. The field names can change, but changing a
		/// Name makes older saved values unreadable.
		/// </summary>
		[ DataMember( Name = "Background" ) ] private Properties.GPropBrush backgroundBrush;
		[ DataMember( Name = "Foreground" ) ] private Properties.GPropBrush foregroundBrush;
		[ DataMember( Name = "Orientation" ) ] private Properties.GPropCombo orientationCombo;
		[ DataMember( Name = "Config" ) ] private Properties.GTabConfig tabConfig;
		[ DataMember( Name = "BackgroundHeader" ) ] private Properties.GPropBrush backgroundHeaderBrush;
		[ DataMember( Name = "CornerRadius" ) ] private Properties.GCornerRadius cornerRadius;
#endif
		[ DataMember( Name = "Spacing" ) ] private Properties.GCornerRadius spacing;
#if false // repeat of GTab.16.cs
		[ DataMember( Name = "Format" ) ] private Properties.GFont format;
		/// <summary>
		/// Tuple element names like iWidth exist only at compile time. The data contract writes the
		/// fields as Item1 and Item2, so renaming them leaves saved data readable.
		/// </summary>
		[ DataMember( Name = "TabSizes" ) ] private System.Collections.Generic.List< ( double iWidth, double iHeight ) > tabSizes;

		[ DataMember( Name = "TabLocations" ) ] private System.Collections.Generic.List< ( double iX, double iY ) > tabLocations;

		[ BrowsableAttribute( false ) ]
		public System.Collections.Generic.List<(double iWidth, double iHeight)> TabSizes => tabSizes;

		[ BrowsableAttribute( false ) ]
		public System.Collections.Generic.List<(double iX, double iY)> TabLocations => tabLocations;
#endif

		[ DataMember( Name = "Cache" ) ] private Properties.GPropCache cache;

#if false // repeat of GTab.16.cs
		[ TypeConverter( typeof(ExpandableObjectConverter) ),
			Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject,
			AttributeCategory( "Category_Info" ), AttributeDisplayName( "DisplayName_Cache" ),
			AttributeDescription( "Description_Cache" ), AttributeTooltip( "PropertyGrid_Info_Cache" ),
			IsChildCategorized( false ), OrderCategory( (short)6 ) ]
		public Properties.GPropCache Cache
		{
			get => cache;
			set
			{
				// This signals a change even when the same cache is assigned again.
				cache = value;
				SetChanged( "Cache" );
			}
		}

		[ BrowsableAttribute( false ) ]
		public override string NamePrefix => ConfigSuite.Internationalization.StringTable.GTab_NamePrefix;
#endif

		#region Brushes

#if false // repeat of GTab.16.cs
		[ BrowsableAttribute( false ), AttributeDisplayName( "DisplayName_Foreground" ),
			AttributeDescription( "Description_ForegroundColor" ), AttributeTooltip( "PropertyGrid_Brushes_Foreground" ) ]
		public Properties.GPropBrush Foreground
		{
			get => foregroundBrush;
			set
			{
				// The current brush must be non-null before this runs, because CompareTo is called
				// on it. When the values compare equal, nothing is assigned and no change is
				// signalled.
				if (foregroundBrush.CompareTo(value) != 0)
				{
				    // SetChanging runs before the field is replaced and SetChanged runs after, so
				    // the two calls bracket the change.
				    this.SetChanging($"GTabForeground");
                    foregroundBrush = value;
                    SetChanged("Foreground");
                }
			}
		}

		[ BrowsableAttribute( false ), AttributeDisplayName( "DisplayName_BackgroundColor" ),
			AttributeDescription( "Description_BackgroundColor" ),
			AttributeTooltip( "PropertyGrid_Brushes_Background" ) ]
		public Properties.GPropBrush Background
		{
			get => backgroundBrush;
			set
			{
				if (backgroundBrush.CompareTo(value) != 0)
				{ 
				    SetChanging($"GTabBackground");
                    backgroundBrush = value;
					SetChanged( "Background" );
				}
			}
		}

		[ BrowsableAttribute( false ), AttributeDisplayName( "DisplayName_SelectedTabHeaderBackground" ),
			AttributeDescription( "Description_HeaderBackground" ),
			AttributeTooltip( "PropertyGrid_Brushes_SelectedTabHeader" ) ]
		public Properties.GPropBrush BackgroundHeader
		{
			get => backgroundHeaderBrush;
			set
			{
				if (backgroundHeaderBrush.CompareTo(value) != 0)
				{
					SetChanging("BackgroundHeader");
                    backgroundHeaderBrush = value;
					SetChanged( "BackgroundHeader" );
				}
			}
		}

		[ AttributeCategory( "Category_Brushes" ), OrderCategory( CategoryIndex.BRUSHES ),
			AttributeDisplayName( "DisplayName_GBrushes" ), AttributeDescription( "Description_GBrushes" ),
			AttributeTooltip( "PropertyGrid_Brushes" ) ]
		public Properties.GBrushes _Brushes => disposed ? null : m_oBrushes ??= new Properties.GBrushes(this);
#endif

		private Properties.GBrushes m_oBrushes;

		#endregion

		#region configuration

#if false // repeat of GTab.16.cs
		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL ),
			AttributeDisplayName( "DisplayName_TabConfig" ), AttributeDescription( "Description_TabConfig" ),
			AttributeTooltip( "PropertyGrid_Config_TabConfig" ) ]
		public Properties.GTabConfig TabConfig
		{
			get => tabConfig;
			set
			{
				// There is no equality check, so even the same config signals a change. The change
				// is signalled before ChangeTabConfig applies it.
				tabConfig = value;
				SetChanged( "TabConfig" );
				ChangeTabConfig();
			}
		}

		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL + 1 ),
			AttributeDisplayName( "DisplayName_Orientation" ), AttributeDescription( "Description_TabOrientation" ),
			AttributeTooltip( "PropertyGrid_Config_Orientation" ) ]
		public Properties.GPropCombo Orientation
		{
			get => orientationCombo;
			set
			{
				orientationCombo = value;
				SetChanged( "Orientation" );
			}
		}

		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL + 2 ),
			AttributeDisplayName( "DisplayName_THorizontalScroll" ),
			AttributeDescription( "Description_THorizontalScroll" ),
			AttributeTooltip( "PropertyGrid_Config_HorizontalScroll" ), OrderAttribute( 10 ) ]
		public virtual Properties.GPropBool HorizontalScroll
		{
			get => m_bHorizontalScroll;
			set
			{
				m_bHorizontalScroll = value;
				SetChanged( "HorizontalScroll" );
			}
		}

		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL + 3 ),
			AttributeDisplayName( "DisplayName_TVerticalScroll" ),
			AttributeDescription( "Description_TVerticalScroll" ),
			AttributeTooltip( "PropertyGrid_Config_VerticalScroll" ), OrderAttribute( 11 ) ]
		public virtual Properties.GPropBool VerticalScroll
		{
			get => m_bVerticalScroll;
			set
			{
				m_bVerticalScroll = value;
				SetChanged( "VerticalScroll" );
			}
		}

		/// <summary>
		/// These are saved under the property names, not the field names.
		/// </summary>
		[ DataMember( Name = "HorizontalScroll" ) ] protected Properties.GPropBool m_bHorizontalScroll;
		[ DataMember( Name = "VerticalScroll" ) ] protected Properties.GPropBool m_bVerticalScroll;


		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL + 4 ),
			AttributeDisplayName( "DisplayName_ButtonCornerRadius" ),
			AttributeDescription( "Description_ButtonCornerRadius" ),
			AttributeTooltip( "PropertyGrid_Config_CornerRadius" ) ]
		public Properties.GCornerRadius CornerRadius
		{
			get => cornerRadius;
			// Unlike the brush and config setters, assigning here signals no change.
			set => cornerRadius = value;
		}

		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL + 5 ),
			AttributeDisplayName( "DisplayName_Spacing" ), AttributeDescription( "Description_Spacing" ),
			AttributeTooltip( "PropertyGrid_Config_Spacing" ) ]
		public Properties.GCornerRadius Spacing
		{
			get => spacing;
			// Assigning here signals no change.
			set => spacing = value;
		}

		[ AttributeCategory( "Category_Configuration" ), OrderCategory( CategoryConfiguration.GENERAL + 6 ),
			AttributeDisplayName( "DisplayName_Font" ), AttributeDescription( "Description_Font" ) ]
		public Properties.GFont Format
		{
			get => format;
			// Assigning here signals no change.
			set => format = value;
		}
#endif


		#endregion


		#region misc

		/// <summary>
		/// None of these fields is marked DataMember, so none is saved with the element.
		/// </summary>
		private bool caching;
		private bool isLoaded;
		private bool isResetting;
		private System.Collections.Generic.List<string> backgroundNames;
		private System.Collections.Generic.List<string> foregroundNames;
#if false // repeat of GTab.16.cs
		private System.Collections.Generic.List<string> childNames;
#endif
		private string backgroundKey;
		private string foregroundKey;
		private System.Collections.Generic.Dictionary<string, string> usedItems;
#if false // repeat of GTab.16.cs
		private System.Collections.Generic.Dictionary<Properties.GHotKeys, System.Collections.Generic.List<int>> hotKeyBindings;
#endif
		/// <summary>
		/// Static, so this one reference is shared by every GTab.
		/// </summary>
		internal static GTab Instance;

#if false // repeat of GTab.16.cs
		[ BrowsableAttribute( false ) ] public bool IsCaching { get => caching; set => caching = value; }
#endif

		#endregion
	}
}
