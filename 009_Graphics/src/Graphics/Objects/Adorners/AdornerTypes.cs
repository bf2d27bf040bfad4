/*
 * Adorner enums for placement and selection state, plus a style-change callback taking an int.
 */
namespace Graphics.Objects.Adorners;

public enum AdornerPlacement
{
	Inside = 0,
	Outside = 1
}

public delegate void OnStyleChangeHandler(int style);

public enum SelectedObjectState
{
	Normal = 0,
	Grouped = 1,
	LastSelected = 2,
	SelectedInGroup = 3
}
