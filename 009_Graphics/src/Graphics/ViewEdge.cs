/*
 * Each non-zero value is a distinct power of two, so edges can be combined bitwise.
 */
namespace Graphics;

public enum ViewEdge
{
	None = 0,
	Top = 1,
	Left = 2,
	Bottom = 4,
	Right = 8,
	InnerTop = 16,
	InnerLeft = 32,
	InnerBottom = 64,
	InnerRight = 128
}
