/*
 * Presents a two-dimensional tag array as a property-grid object with a read-only tag name and a
 * selected member whose property object is built on demand. The constructor stores the array,
 * subscribes to the name's change events and builds the member view model from the array.
 * SelectedMember resolves the chosen view-model item against the array, caches the resulting
 * property and routes its changed, changing and update events to this object, so member edits
 * surface as SetChanged and OnUpdateProperty calls here. Dispose unhooks and disposes the name,
 * the cached member property and the member view model.
 */
namespace TagsEditor.PropertyObjects;

using System.ComponentModel;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using TagEditorReference = Kernel.Messages.TagEditorReference;
using EditorReference = Kernel.Messages.EditorReference;
using ExpandableObjectAttribute = Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObjectAttribute;
using ExpandableObjectConverter = System.ComponentModel.ExpandableObjectConverter;

public class TPropertyTagArray2Dim : TProperty, ITPropertyWithMembers, ITagsSettings
{
    protected PropReadOnly m_sTagName;
    readonly bool IsUDT;
    TagViewModel virtual_members;
    /// <summary>
    /// Display name of the item whose property is cached in m_oldProp; SelectedMember compares
    /// against it to decide whether to rebuild.
    /// </summary>
    protected string m_nOldSelectedItem = "";
    protected TProperty? m_oldProp;

    protected Vector2Dim m_TagArray;

    #region TProperty Members

    [AttributeCategory("Category_Tag")]
    [OrderCategory(CategoryIndex.Self)]
    [OrderAttribute(0)]
    [AttributeDisplayName("DisplayName_TagName")]
    [AttributeDescription("Description_TagName")]
    [AttributeTooltip("PropertyGrid_Tag_Name")]
    public virtual PropReadOnly TagName
    {
        get
        {
            return m_sTagName;
        }
        set
        {
            m_sTagName = value;

            SetChanged(nameof(TagName));
        }
    }

    [Browsable(false)]
    public TagViewModel Members => virtual_members;

    [ExpandableObject]
    [AttributeCategory("Category_Tag")]
    [OrderCategory(CategoryIndex.Self)]
    [AttributeDisplayName("DisplayName_SelectedMember")]
    [AttributeDescription("Description_SelectedMember")]
    [AttributeTooltip("PropertyGrid_Tag_SelectedMember")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public TProperty SelectedMember
    {
        get
        {
            // With nothing selected, a temporary view model named after the tag is used, so the
            // lookup is made with the tag's own name.
            TagViewModel selectedItem = Members.SelectedItem ?? new(TagName.Text);
            object? selected = GetSelectedItem(selectedItem.DisplayName, TagObject);
            // A new property is built only when none is cached or the selection's display name
            // differs from the cached one; otherwise the cached instance is returned, so repeated
            // grid reads reuse one object.
            if (m_oldProp == null || m_nOldSelectedItem != selectedItem.DisplayName)
            {
                TProperty? p = null;
                if (selected != null)
                {
                    // The previous member's handlers are removed before it is replaced, so it no
                    // longer raises notifications on this object.
                    if (m_oldProp != null)
                    {
                        m_oldProp.UnregisterOnPropertyChanged(OnMemberPropertyChanged);
                        m_oldProp.UnregisterOnPropertyChanging(OnPropertyChanging);
                        m_oldProp.UnregisterOnUpdateProperty(OnUpdatePropertyDelegate);
                    }

                    p = TView.getPropertyForTagObject(selected, IsUDT);
                    if (p != null)
                    {
                        p.RegisterOnPropertyChanged(OnMemberPropertyChanged);
                        p.RegisterOnPropertyChanging(OnPropertyChanging);
                        p.RegisterOnUpdateProperty(OnUpdatePropertyDelegate);
                    }
                    m_oldProp = p;
                    m_nOldSelectedItem = selectedItem.DisplayName;
                }
                // When the lookup finds nothing, null is returned and the cached property and name
                // stay as they were.
                return p!;
            }
            return m_oldProp;
        }
    }

    [Browsable(false)]
    public bool IsDataType
    {
        get
        {
            if (m_TagArray == null)
            {
                return false;
            }
            // Walks up the parent chain to the topmost ancestor, which decides whether the array
            // belongs to a data type.
            var tvar = m_TagArray.GetParent();
            while (tvar != null && tvar.GetParent() != null)
            {
                tvar = tvar.GetParent();
            }
            if (tvar == null)
            {
                return false;
            }
            // A version of 0 defers to IsCreatingUdt; otherwise the root's upper-cased name is
            // looked up in TagManager.UDTs, e.g. a root named "Motor" is checked as "MOTOR".
            if (tvar.Version == 0)
            {
                return tvar.IsCreatingUdt;
            }
            else if (tvar.Name == null)
            {
                return false;
            }
            return TagManager.UDTs != null && TagManager.UDTs.ContainsKey(tvar.Name.ToUpper());
        }
    }

    public void SelectAlarmsSettings()
    {
        SetChanged("AlarmsSettings");
    }

    void OnUpdatePropertyDelegate(TProperty a)
    {
        // An update raised by the member property is re-raised as an update of this object, after
        // marking it changed.
        Changed = true;

        OnUpdateProperty(this);
    }

    #endregion

    #region ITagsSettings Members

    [Browsable(false)]
    public ITypeString? SampleTag => m_TagArray.getSample();

    #endregion

    public TPropertyTagArray2Dim(string sTagName, Vector2Dim tagArray, bool IsUDT)
    {
        m_sTagName = new PropReadOnly();
        m_TagArray = tagArray;

        m_sTagName.Text = sTagName;
        m_sTagName.RegisterOnPropertyChanging(OnPropertyChanging);
        m_sTagName.RegisterOnPropertyChanged(OnPropertyChanged);

        // Built after m_TagArray is set because TagObject returns that array; passing
        // OnPropertyChanged routes item changes into its view-model branch.
        virtual_members = UpdateComboViewItems(TagObject, OnPropertyChanged)!;
        this.IsUDT = IsUDT;
    }
    private void OnMemberPropertyChanged(object? a, PropertyChangedEventArgs c)    // member property changed
    {
        // Alarm settings changes are reported under their own name only; any other member change
        // also refreshes SelectedMember before reporting the member's property name.
        if (c.PropertyName == "AlarmSettings")
        {
            SetChanged("AlarmSettings");
            return;
        }
        SetChanged("SelectedMember");
        SetChanged(c.PropertyName);
    }

    private void OnPropertyChanged(object? a, PropertyChangedEventArgs c)
    {
        // Own property changed
        if (a == m_sTagName)
        {
            SetChanged("TagName");

            return;
        }

        // Subproperty changed
        if (a is TagViewModel && Members.Contains(a))
        {
            // A change on one of the member view-model items marks this object changed, signals an
            // update and refreshes SelectedMember so the grid reads the new selection.
            Changed = true;

            OnUpdateProperty(this);

            SetChanged("SelectedMember");
        }
    }

    private void OnPropertyChanging(object? a, PropertyChangingEventArgs c)
    {
        SetChanging(c.PropertyName);
    }

    #region Properties Member

    [Browsable(false)]
    public override object TagObject => m_TagArray;

    #endregion

    #region Values Member

    [Browsable(false)]
    public string? LayoutValue
    {
        // No value is stored: reads give null and writes are ignored.
        get => null;
        set { }
    }

    #endregion

    public string? GetAlarmsSettingsName()
    {
        // The name comes from the array's sample element; an empty array, or a sample that is
        // neither a tag nor a UDT with flattened tags, gives null.
        if (m_TagArray is not null && m_TagArray.Count > 0)
        {
            var sampleObject = m_TagArray.getSample();
            if (sampleObject is ITag sampleTag)
            {
                return ((ITypeString)sampleTag).AtomicName;
            }
            if (sampleObject is TagManager udt)
            {
                var tagCollection = udt.FlatTags;
                if (tagCollection.Count > 0)
                {
                    string name = tagCollection[0].Name.ValueString;
                    if (name.Contains('/'))
                    {
                        // Only the segment after the first '/' is returned, e.g. "Pump/Speed"
                        // gives "Speed" and "A/B/C" gives "B".
                        return name.Split('/', StringSplitOptions.None)[1];
                    }
                    return name;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// An array without a parent gets an empty parent name in the reference.
    /// </summary>
    public override EditorReference GetEditorReference() => new TagEditorReference(m_TagArray.GetParent() is { } parent ? parent.Name! : "", m_TagArray.AtomicName, false);
    public override string getIndex() => "TagDimension.htm"; 

    #region IDispose Members

    protected override void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // Handlers are removed before each object is disposed so it cannot call back into
                // this one, and the fields are cleared so later code finds nothing left to
                // release.
                if (m_sTagName != null)
                {
                    m_sTagName.UnregisterOnPropertyChanging(OnPropertyChanging);
                    m_sTagName.UnregisterOnPropertyChanged(OnPropertyChanged);
                    m_sTagName.Dispose();
                    m_sTagName = null!;
                }

                if (m_oldProp != null)
                {
                    m_oldProp.UnregisterOnPropertyChanged(OnMemberPropertyChanged);
                    m_oldProp.UnregisterOnPropertyChanging(OnPropertyChanging);
                    m_oldProp.UnregisterOnUpdateProperty(OnUpdatePropertyDelegate);
                    m_oldProp.Dispose();
                    m_oldProp = null;
                }

                if (virtual_members != null)
                {
                    if (virtual_members != root)
                    {
                        virtual_members.Dispose();
                        virtual_members = null!;
                    }
                }
            }

            base.Dispose(disposing);
        }
    }

    #endregion

}
