/*
 * Presents a two-dimensional tag vector as an object in the property grid, showing its read-only
 * name and one chosen member. The constructor builds the member list from the vector and hooks the
 * name's change events. SelectedMember builds a property for the chosen item on demand and caches
 * it under that item's display name. When the choice changes, it moves the changed, changing and
 * update handlers from the old property to the new one. Those handlers re-raise child changes as
 * changes of this object. Dispose unhooks and releases the name, the cached member property and
 * the member list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using ConfigSuite;
using ConfigSuite.AttributeHelper;

using Kernel.Messages;
using Kernel.Tag;

using Microsoft.Windows.Controls.PropertyGrid.Attributes;

namespace TagsEditor.PropertyObjects;

public class TPropertyTagArray2Dim : TProperty, ITPropertyWithMembers, ITagsSettings
{
  [SuppressMessage( "Style", "IDE1006:Naming Styles" )]
  protected PropReadOnly m_sTagName;

  private bool m_bIsUdt;

  protected Vector2Dim m_TagArray;

  [Order( 0 )]
  [AttributeDisplayName( "DisplayName_TagName" )]
  [AttributeDescription( "Description_TagName" )]
  [AttributeTooltip( "PropertyGrid_Tag_Name" )]
  [AttributeCategory( "Category_Tag" )]
  [OrderCategory( AttributeHelper.CategoryIndex.Tag )]
  public virtual PropReadOnly TagName
  {
    get { return m_sTagName; }
    set
    {
      m_sTagName = value;
      SetChanged( "TagName" );
    }
  }

  private TagViewModel m_members;

  [Browsable( false )]
  public TagViewModel Members
  {
    get { return m_members; }
  }

  [ExpandableObject]
  [AttributeCategory( "Category_Tag" )]
  [OrderCategory( AttributeHelper.CategoryIndex.Tag )]
  [AttributeDisplayName( "DisplayName_SelectedMember" )]
  [AttributeDescription( "Description_SelectedMember" )]
  [AttributeTooltip( "PropertyGrid_Tag_SelectedMember" )]
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  public TProperty SelectedMember
  {
    get
    {
      // With no item selected, a view model named after the tag itself stands in, so the lookup
      // still runs.
      TagViewModel tagViewModel = Members.SelectedItem;
      TProperty result;

      if( tagViewModel == null )
        tagViewModel = new TagViewModel( TagName.Text );

      object selectedItem = GetSelectedItem( tagViewModel.DisplayName, TagObject );
      // A repeat request for the same display name returns the cached property, so handlers are
      // not registered twice.
      if( m_oldProp != null && m_nOldSelectedItem == tagViewModel.DisplayName )
        return m_oldProp;

      result = null;
      if( selectedItem == null )
        return result;

      // The old property is unhooked before it is replaced, so it stops pushing changes into this
      // object.
      if( m_oldProp != null )
      {
        m_oldProp.UnregisterOnPropertyChanged( OnSelectedMemberPropertyChanged );
        m_oldProp.UnregisterOnPropertyChanging( OnItemPropertyChanging );
        m_oldProp.UnregisterOnUpdateProperty( OnSelectedMemberUpdateProperty );
      }

      result = TView.getPropertyForTagObject( selectedItem, m_bIsUdt );
      if( result != null )
      {
        result.RegisterOnPropertyChanged( OnSelectedMemberPropertyChanged );
        result.RegisterOnPropertyChanging( OnItemPropertyChanging );
        result.RegisterOnUpdateProperty( OnSelectedMemberUpdateProperty );
      }

      // When no property is built, the cache stays empty, so the next call builds again instead of
      // returning null from the cache.
      m_oldProp = result;
      m_nOldSelectedItem = tagViewModel.DisplayName;
      return result;
    }
  }

  /// <summary>
  /// Display name of the member whose property is cached in m_oldProp.
  /// </summary>
  protected string m_nOldSelectedItem;

  protected TProperty m_oldProp;

  [Browsable( false )]
  public bool IsDataType
  {
    get
    {
      if( m_TagArray == null )
        return false;

      TagManager tagManager = m_TagArray.GetParent();

      // Climbs to the topmost manager, which holds the name and version checked below.
      while( tagManager != null && tagManager.GetParent() != null )
        tagManager = tagManager.GetParent();

      if( tagManager == null )
        return false;

      // check for dynamically created UDTs,
      // which do not yet exist in the UDT list
      // but are currently being created
      if( tagManager.Version == 0 )
        return tagManager.IsCreatingUdt;

      if( tagManager.Name == null || TagManager.UDTs == null )
        return false;

      // Registry keys are compared in upper case, so a root named "Motor" is looked up as "MOTOR".
      return TagManager.UDTs.ContainsKey( tagManager.Name.ToUpper() );
    }
  }

  public void SelectAlarmsSettings()
  {
    SetChanged( "AlarmsSettings" );
  }

  private void OnSelectedMemberUpdateProperty( TProperty a )
  {
    Changed = true;
    OnUpdateProperty( this );
  }

  [Browsable( false )]
  public ITypeString SampleTag
  {
    get
    {
      return m_TagArray.getSample();
    }
  }

  public TPropertyTagArray2Dim( string sTagName, Vector2Dim tagArray, bool IsUDT )
  {
    // The constructor starts with no cached member, so this empty name never produces a cache hit.
    m_nOldSelectedItem = "";

    m_sTagName = new PropReadOnly();
    TagName.Text = sTagName;
    TagName.RegisterOnPropertyChanging( OnItemPropertyChanging );
    TagName.RegisterOnPropertyChanged( OnItemPropertyChanged );

    m_bIsUdt = IsUDT;

    m_TagArray = tagArray;

    // Runs after m_TagArray is set, because TagObject returns that field.
    m_members = UpdateComboViewItems( TagObject, OnItemPropertyChanged );
  }

  private void OnSelectedMemberPropertyChanged( object a, PropertyChangedEventArgs c )
  {
    // Alarm settings changes are passed on alone, without refreshing SelectedMember.
    if( c.PropertyName == "AlarmSettings" )
    {
      base.SetChanged( "AlarmSettings" );
      return;
    }

    base.SetChanged( "SelectedMember" );
    base.SetChanged( c.PropertyName );
  }

  private void OnItemPropertyChanged( object a, PropertyChangedEventArgs c )
  {
    // Only events from the name or from a view model in Members count; anything else returns
    // before the update is raised.
    if( a == m_sTagName )
    {
      base.SetChanged( "TagName" );
    }
    else if( a is TagViewModel
    && Members.Contains( a ) )
    {
      Changed = true;
    }
    else
    {
      return;
    }

    OnUpdateProperty( this );
    base.SetChanged( "SelectedMember" );
  }

  private void OnItemPropertyChanging( object a, PropertyChangingEventArgs c )
  {
    base.SetChanging( c.PropertyName );
  }

  [Browsable( false )]
  public override object TagObject
  {
    get { return m_TagArray; }
  }

  [Browsable( false )]
  public string LayoutValue
  {
    get { return null; }
    set { }
  }

  /// <summary>
  /// Returns the name of the alarms settings for this tag
  /// </summary>
  public string GetAlarmsSettingsName()
  {
    string text = null;
    // A sample is read only from a non-empty vector; a null or empty vector yields a null name.
    object sample = m_TagArray != null && m_TagArray.Count > 0 ? m_TagArray.getSample() : null;
    if( sample is ITag iTag )
    {
      text = iTag.AtomicName;
    }
    else if( sample is TagManager tagManager )
    {
      IList<ITag> flatTags = tagManager.FlatTags;
      if( flatTags.Count > 0 )
      {
        text = flatTags[0].Name.ValueString;
        if( text.Contains( '/' ) )
        {
          // Keeps the part after the first slash, e.g. "A/B/C" yields "B".
          text = text.Split( '/' )[1];
        }
      }
    }

    return text;
  }

  public override EditorReference GetEditorReference()
  {
    // The reference uses the parent manager's name, or an empty string when the vector has no
    // parent.
    string udtName = m_TagArray.GetParent() == null
      ? ""
      : m_TagArray.GetParent().Name;

    return new TagEditorReference( udtName, m_TagArray.AtomicName, false );
  }

  public override string getIndex()
  {
    return "TagDimension.htm";
  }

  protected override void Dispose( bool disposing )
  {
    // Repeated Dispose calls return here, so handlers are not unhooked twice.
    if( _disposed )
    {
      return;
    }

    if( disposing )
    {
      if( m_sTagName != null )
      {
        m_sTagName.UnregisterOnPropertyChanged( OnItemPropertyChanged );
        m_sTagName.UnregisterOnPropertyChanging( OnItemPropertyChanging );
        m_sTagName.Dispose();
        m_sTagName = null;
      }

      if( m_oldProp != null )
      {
        m_oldProp.UnregisterOnPropertyChanged( OnSelectedMemberPropertyChanged );
        m_oldProp.UnregisterOnPropertyChanging( OnItemPropertyChanging );
        m_oldProp.UnregisterOnUpdateProperty( OnSelectedMemberUpdateProperty );
        m_oldProp.Dispose();
        m_oldProp = null;
      }

      // The member list is skipped when it is the same object as root.
      if( m_members != null && !ReferenceEquals( m_members, root ) )
      {
        m_members.Dispose();
        m_members = null;
      }
    }

    base.Dispose( disposing );
  }
}
