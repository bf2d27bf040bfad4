using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.Properties.BrushControl;

/// <summary>
/// Each template is set from outside; an unset one yields null for its case.
/// </summary>
public class DisplayTemplateSelector : DataTemplateSelector
{
    #region Template

    /// <summary>
    /// Template for display only the text of a color.
    /// </summary>
    private DataTemplate _onlyText;

    /// <summary>
    /// Template for display   both <see cref="Color"/> and its text.
    /// </summary> 
    private DataTemplate _colorAndText;

    /// <summary>
    /// Template for display only <see cref="Color"/>.
    /// </summary> 
    private DataTemplate _onlyColor;

    public DataTemplate OnlyText
    {
        get => _onlyText;
        set => _onlyText = value;
    }

    public DataTemplate ColorAndText
    {
        get => _colorAndText;
        set => _colorAndText = value;
    }

    public DataTemplate OnlyColor
    {
        get => _onlyColor;
        set => _onlyColor = value;
    }
    #endregion

    /// <summary>
    /// Gets template by information of <see cref="BasicColorPicker"/>.
    /// </summary> 
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Only a ContentPresenter container is searched for its picker; any other container gets
        // text only.
        if (container is not ContentPresenter colorPresenter)
        {
            return OnlyText;
        }
        // Walks up the visual tree from the presenter, so the picker whose DisplayType applies is
        // the nearest BasicColorPicker ancestor; an entry not yet inside one falls back to text
        // only.
        if (WPFHelpers.WPFHelper.GetVisualParent<BasicColorPicker>(colorPresenter) is not BasicColorPicker colorPicker)
        {
            return OnlyText;
        }

        if (colorPicker.DisplayType is BasicColorPicker.DisplayTypes.ColorAndText)
        {
            return ColorAndText;
        }

        if (colorPicker.DisplayType is BasicColorPicker.DisplayTypes.OnlyColor)
        {
            return OnlyColor;
        }

        // Any DisplayType other than ColorAndText or OnlyColor shows text only.
        return OnlyText;
    }
}
