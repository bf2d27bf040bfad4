/*
 * Enums for alarm sort order and source, an object kind, and slider vertical alignment.
 */
namespace Graphics.Objects;

public enum AlarmOrder
{
	Date = 0,
	Priority = 1
}

public enum AlarmTypes
{
	Online = 0,
	History = 1,
	Event = 2,
	EventAndHistory = 3
}

public enum EnumObjects
{
	GButton = 0
}

public enum SliderVerticalAlignment
{
	Center = 0,
	Top = 1,
	Botton = 2
}
