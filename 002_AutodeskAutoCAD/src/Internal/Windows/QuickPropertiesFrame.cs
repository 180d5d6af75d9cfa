/*
 * Builds a floating panel that does not take focus when shown, fills its title bar with copies of
 * shared command items, and attaches itself to the host's main window. Button commands from the
 * base frame become a ButtonClicked event carrying the item's Id. Expand and contract calls raise
 * Expanded or Collapsed once the base work finishes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.Internal.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{


	public class QuickPropertiesFrame : FloatingFrame
	{
		public event EventHandler<QuickPropertiesFrameEventArgs> ButtonClicked;

		public event EventHandler<EventArgs> Expanded;

		public event EventHandler<EventArgs> Collapsed;

		public QuickPropertiesFrame(FrameworkElement element)
		{
			base.ShowActivated = false;
			base.AllowsTransparency = false;
			Autodesk.Windows.RibbonCommandItemCollection ribbonCommandItemCollection = Autodesk.AutoCAD.Windows.Module.Resources["QuickPropertiesFrameButtons"] as Autodesk.Windows.RibbonCommandItemCollection;
			// If the resource is missing or not this collection type, the cast gives null and this
			// loop throws.
			foreach (Autodesk.Windows.RibbonCommandItem item in (Collection<Autodesk.Windows.RibbonCommandItem>)ribbonCommandItemCollection)
			{
				// Each frame gets its own clones, and items that are not ICloneable are skipped.
				ICloneable cloneable = item as ICloneable;
				if (cloneable != null)
				{
					((Collection<Autodesk.Windows.RibbonCommandItem>)base.FrameButtons).Add((Autodesk.Windows.RibbonCommandItem)cloneable.Clone());
				}
			}
			// The helper is not kept, because setting Owner is its only effect.
			new WindowInteropHelper(this)
			{
				Owner = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle
			};
			base.ContextMenu = new ContextMenu();
			base.Content = element;
			base.VerticalContentAlignment = VerticalAlignment.Stretch;
			element.Margin = new Thickness(1.0);
		}

		protected override void OnFrameButtonCommand(object parameter)
		{
			Autodesk.Windows.RibbonCommandItem ribbonCommandItem = parameter as Autodesk.Windows.RibbonCommandItem;
			// Any other parameter, including null, is rejected.
			if (ribbonCommandItem == null)
			{
				throw new InvalidOperationException("Unexpected. Command parameter must be RibbonCommandItem.");
			}
			if (this.ButtonClicked != null)
			{
				this.ButtonClicked(this, new QuickPropertiesFrameEventArgs(ribbonCommandItem.Id));
			}
		}

		protected override void Expand()
		{
			// Listeners hear of the change only after the base state change completes.
			base.Expand();
			if (this.Expanded != null)
			{
				this.Expanded(this, new EventArgs());
			}
		}

		protected override void Contract()
		{
			base.Contract();
			if (this.Collapsed != null)
			{
				this.Collapsed(this, new EventArgs());
			}
		}
	}
}
