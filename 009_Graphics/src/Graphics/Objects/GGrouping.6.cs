/*
 * Computes the group's bounding box from its children, writing the top, left, bottom and right
 * edges into the ref arguments and recording in firstMember, leftItem, bottomItem and rightItem
 * which child set each edge. The edges start from the stored edge items, or from the first child,
 * then widen per child: rotated children by the points from CalculateVisualValue, others by their
 * unrotated rectangle. Finally Down and Right become a height and width.
 */
using Editors;

using ConfigSuite.AttributeHelper;

using System.Collections.Generic;
namespace Graphics.Objects
{
	public partial class GGrouping : AbstractGObjectWithActionRotatable
	{
		private void ComputeGroupBounds(ref double Up, ref double Left, ref double Down, ref double Right)
		{
			// childObjects must hold at least one child whenever any of the four stored edge items
			// is null.
			if (firstMember != null)
				Up = firstMember.Location._Top;
			else
				Up = childObjects[0].Location._Top;
			if (bottomItem != null)
				Down = bottomItem.Location._Top + bottomItem.Size._Height;
			else
				Down = childObjects[0].Size._Height + childObjects[0].Size._Width;
			if (leftItem != null)
				Left = leftItem.Location._Left;
			else
				Left = childObjects[0].Location._Left;
			if (rightItem != null)
				Right = rightItem.Location._Left + rightItem.Size._Width;
			else
				Right = childObjects[0].Location._Left + childObjects[0].Size._Width;
			var childEnumerator = childObjects.GetEnumerator();
			try
			{
				while (childEnumerator.MoveNext())
				{
					var _child = childEnumerator.Current;
					if (_child is AbstractGObjectWithActionRotatable)
					{
						// Only a nonzero angle takes the point-based path; angle 0 falls through
						// to the rectangle checks below.
						if (((AbstractGObjectWithActionRotatable)_child).GAngle.DoubleAngle != 0)
						{
							List<double> _pom = CalculateVisualValue(_child, ((AbstractGObjectWithActionRotatable)_child).GAngle.DoubleAngle);
							// The first half of the returned values is compared against Left and
							// Right, the second half against Up and Down; with 8 values, indices
							// 0–3 and 4–7.
							for (int _idx = 0; _idx < _pom.Count / 2; _idx += 1)
							{
								if (_pom[_idx] < Left || leftItem == null)
								{
									leftItem = _child;
									Left = _pom[_idx];
								}

								if (_pom[_idx] > Right || rightItem == null)
								{
									rightItem = _child;
									Right = _pom[_idx];
								}
							}

							for (int _idx = _pom.Count / 2; _idx < _pom.Count; _idx += 1)
							{
								if (_pom[_idx] < Up || firstMember == null)
								{
									firstMember = _child;
									Up = _pom[_idx];
								}

								if (_pom[_idx] > Down || bottomItem == null)
								{
									bottomItem = _child;
									Down = _pom[_idx];
								}
							}

							// Skips the rectangle checks, so a rotated child's unrotated box never
							// widens the bounds.
							continue;
						}
					}

					if (_child.Location._Top < Up || firstMember == null)
					{
						firstMember = _child;
						Up = firstMember.Location._Top;
					}

					if (_child.Location._Left < Left || leftItem == null)
					{
						leftItem = _child;
						Left = leftItem.Location._Left;
					}

					if (_child.Location._Top + _child.Size._Height > Down || bottomItem == null)
					{
						bottomItem = _child;
						Down = bottomItem.Location._Top + bottomItem.Size._Height;
					}

					if (_child.Location._Left + _child.Size._Width > Right || rightItem == null)
					{
						rightItem = _child;
						Right = rightItem.Location._Left + rightItem.Size._Width;
					}
				}
			}
			finally
			{
				// Runs even when an exception ends the loop, so the enumerator is always disposed.
				if (childEnumerator != null)
					childEnumerator.Dispose();
			}

			// Turns Down and Right into a height and width measured from Up and Left; for example,
			// Up 10 and Down 60 give Down 50.
			Down = Down - Up;
			Right = Right - Left;
		}
	}
}
