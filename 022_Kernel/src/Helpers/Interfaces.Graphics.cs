namespace Kernel.Helpers
{
    /// <summary>
    /// A property object whose property-grid tooltips follow the project's "show tooltip" setting
    /// (009's graphic properties, 065's RImage): UpdateTooltip raises the change of its tooltip texts.
    /// </summary>
    public interface ITooltip
    {
        void UpdateTooltip();
    }

    /// <summary>
    /// Marks an object whose common properties the property grid edits together over a multiple selection
    /// (009's graphic objects). No caller reads a member through it.
    /// </summary>
    public interface ICommomProperties
    {
    }

    /// <summary>
    /// Marks an object that the property grid may show as a user object's property (009's graphic objects).
    /// No caller reads a member through it.
    /// </summary>
    public interface IPGUserObject
    {
    }

    /// <summary>
    /// An item whose tag pickers also offer the screen's tags (009's GAlarmItem; 005's alarm tag
    /// configuration gives a picker the dictionary of its data context: name to type).
    /// </summary>
    public interface ScreenTagDic
    {
        System.Collections.Generic.Dictionary<string, string> ScreenTagDic { get; }
    }
}
