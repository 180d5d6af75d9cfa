/*
 * Split button whose CopyFrom, after the base copy, also takes SynchronizeOption when the source
 * is a RibbonListButton.
 */
using Autodesk.Windows;
namespace Autodesk.AutoCAD.Ribbon
{
	public class FixedRibbonSplitButton : Autodesk.Windows.RibbonSplitButton
	{
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);
			RibbonListButton ribbonListButton = source as RibbonListButton;
			if (ribbonListButton == null)
			{
				return;
			}
			base.SynchronizeOption = ribbonListButton.SynchronizeOption;
		}
	}
}
