/*
 * Shows its single child at full natural width, or hides it completely when that width does not
 * fit the space offered.
 */
using System;

using System.Windows.Controls;
using System.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
	internal class AutoHideBorder : Border
	{
		protected override Size MeasureOverride(Size constraint)
		{
			Size desiredSize1 = new Size(Double.PositiveInfinity, constraint.Height);
			this.Child.Measure(desiredSize1);
			Size desiredSize2 = this.Child.DesiredSize;
			// Example: 100 available and the child wants 150, so the width becomes 0 while the
			// height is kept, and ArrangeOverride then collapses the child.
			if (desiredSize2.Width > constraint.Width)
			{
				desiredSize2.Width = 0.0;
			}
			return desiredSize2;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (this.DesiredSize.Width > 0)
			{
				return base.ArrangeOverride(finalSize);
			}
			this.Child.Arrange(new Rect(0, 0, 0, 0));
			return new Size(0, 0);
		}
	}
}
