/*
 * Enums for text alignment, hot key phase and window opening type.
 */
namespace Graphics.Objects.Properties;

public enum AlignTypes
{
	Left = 0,
	Right = 1,
	Center = 2
}

public enum HotKeyExecuteAction
{
	KeyDown = 0,
	KeyWhile = 1,
	KeyUp = 2
}

public enum WindowType
{
	Regular = 0,
	WithTag = 1
}
