/*
 * Declares UsageContextEnum, which picks the alphabetical view, the categorized view or both, and
 * CategoryIndex, which maps category names to integer indexes; many CategoryIndex names share a
 * number, so they can only be told apart by value.
 */
using System.Reflection.Emit;
using System.ComponentModel.Design;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Values are 0, 1 and 2 with no flags attribute, so Both is its own value: Alphabetical |
    /// Categorized gives 1, which is Categorized, not Both.
    /// </summary>
    public enum UsageContextEnum
    {
        Alphabetical,
        Categorized,
        Both
    }

    /// <summary>
    /// The Tag_ series (0–2) and the Graphics_ series (0–9) both start at 0, so names from
    /// different series collide: Tag_CategoryAlarm and Graphics_CategoryScript are both 2. A value
    /// alone cannot tell them apart, and ToString on a shared value returns one of its names
    /// without defining which.
    /// </summary>
    public enum CategoryIndex
    {
        Tag_CategoryMisc = 0,
        Tag_CategoryTag = 1,
        Tag_CategoryAlarm = 2,
        Graphics_CategoryInfo = 0,
        Graphics_CategoryConfiguration = 1,
        Graphics_CategoryScript = 2,
        Graphics_CategoryAppearance = 3,
        Graphics_CategoryBrushes = 4,
        Graphics_CategoryHotKey = 5,
        Graphics_CategorySecurity = 6,
        Graphics_CategoryLayout = 7,
        Graphics_CategoryOthers = 8,
        Graphics_CategoryDoc = 9,

        // The names the property attributes use; those naming a grid category above share its number.
        ActionsMaster = 10,
        Alarm = Tag_CategoryAlarm,
        AlarmConfiguration = Tag_CategoryAlarm,
        Alarms = Tag_CategoryAlarm,
        BRUSHES = Graphics_CategoryBrushes,
        Brush = Graphics_CategoryBrushes,
        Brushes = Graphics_CategoryBrushes,
        /// <summary>
        /// Names outside both series get 10 to 19, one number each, clear of the 0–9 indexes.
        /// </summary>
        CAT_EXT_ACCESS = 11,
        CI_Brushes = Graphics_CategoryBrushes,
        CI_Styles = Graphics_CategoryAppearance,
        COLOR = Graphics_CategoryBrushes,
        CONFIGURATION_PARAMETERS = 12,
        Category_Appearance = Graphics_CategoryAppearance,
        Category_Brushes = Graphics_CategoryBrushes,
        Category_Brushes_PriorityValue = Graphics_CategoryBrushes,
        Category_Security_PriorityValue = Graphics_CategorySecurity,
        Config = Graphics_CategoryConfiguration,
        /// <summary>
        /// Literal numbers fall on whatever names share them: Configuration2 equals Alarm and
        /// Script at 2.
        /// </summary>
        Configuratio1 = 1,
        Configuration = Graphics_CategoryConfiguration,
        Configuration1 = 1,
        Configuration2 = 2,
        Configuration3 = 3,
        Configuration5 = 5,
        Configuration6 = 6,
        Configuration7 = 7,
        Configuration8 = 8,
        Configuration9 = 9,
        Configuration99 = 99,
        DISPLAY_GUID = 13,
        DeleteOrSelectCorrectGraph = 14,
        DesignNotEditable = 15,
        Esign = Graphics_CategorySecurity,
        Fourth = 4,
        GExpressions = 16,
        GExpressions1 = 17,
        General = Tag_CategoryMisc,
        Generic = Tag_CategoryMisc,
        INSTRUMENTATION_GUID = 18,
        Info = Graphics_CategoryInfo,
        ItemDimension = Graphics_CategoryLayout,
        Left = Graphics_CategoryLayout,
        MainCategory = Tag_CategoryMisc,
        Script = Graphics_CategoryScript,
        Self = Tag_CategoryMisc,
        Style = Graphics_CategoryAppearance,
        Tag = Tag_CategoryTag,
        TagName = Tag_CategoryTag,
        Third = 3,
        Two = 2,
        View = 19,
        _03Alarm = Tag_CategoryAlarm,
        alarm = Tag_CategoryAlarm,
        eLevel1 = 1,
        tag = Tag_CategoryTag
    };
}
