using System.Reflection.Emit;
using System.ComponentModel.Design;

namespace ConfigSuite.AttributeHelper
{
    public enum UsageContextEnum
    {
        Alphabetical,
        Categorized,
        Both
    }

    /// <summary>
    /// Tag and Graphics members share numeric values, so the prefix alone tells which grid a value
    /// belongs to; casting a number back yields whichever name comes first.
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
        Graphics_CategoryDoc = 9
    };
}
