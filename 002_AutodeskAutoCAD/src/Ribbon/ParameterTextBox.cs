/*
 * Ribbon text box that registers class-wide handlers on WPF TextBox and acts only on boxes whose
 * DataContext is a ParameterTextBox. Escape sets a per-instance flag and moves focus. When focus
 * leaves, the text is compared with DisplayText, and if it is unchanged or Escape was pressed, the
 * focus event is marked handled and the box is disabled and re-enabled. OnKeyboardFocusChanged
 * clears the flag on each focus gain or loss.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
namespace Autodesk.AutoCAD.Ribbon
{
	internal class ParameterTextBox : Autodesk.Windows.RibbonTextBox
	{
		/// <summary>
		/// True from an Escape press until the next keyboard focus change clears it.
		/// </summary>
		protected bool mEscapeKeyHit;
		/// <summary>
		/// Class handlers fire for every WPF TextBox, not just ribbon ones, so each handler filters
		/// by DataContext.
		/// </summary>
		static ParameterTextBox()
		{
			EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.TextBox), global::System.Windows.UIElement.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(ParameterTextBox.OnGotKeyboardFocus));
			EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.TextBox), global::System.Windows.UIElement.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(ParameterTextBox.OnLostKeyboardFocus));
			EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.TextBox), global::System.Windows.UIElement.KeyDownEvent, new KeyEventHandler(ParameterTextBox.OnKeyDown));
			EventManager.RegisterClassHandler(typeof(global::System.Windows.Controls.TextBox), global::System.Windows.UIElement.LostFocusEvent, new RoutedEventHandler(ParameterTextBox.OnLostFocus));
		}
		private static void OnLostFocus(object sender, RoutedEventArgs e)
		{
			if (e.Source != null)
			{
				global::System.Windows.Controls.TextBox textBox = e.Source as global::System.Windows.Controls.TextBox;
				if (textBox != null)
				{
					ParameterTextBox parameterTextBox = textBox.DataContext as ParameterTextBox;
					if (parameterTextBox != null)
					{
						// Same test as OnLostKeyboardFocus, but it reads the flag live; if
						// OnKeyboardFocusChanged already ran for this focus loss, the flag is
						// cleared and only the text comparison counts.
						if (textBox.Text == parameterTextBox.DisplayText || parameterTextBox.mEscapeKeyHit)
						{
							e.Handled = true;
							textBox.IsEnabled = false;
							textBox.IsEnabled = true;
						}
					}
				}
			}
		}
		private static void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Source != null && e.Key == global::System.Windows.Input.Key.Escape)
			{
				DebugUtil.Assert(e.Source is global::System.Windows.Controls.TextBox);
				global::System.Windows.FrameworkElement frameworkElement = e.Source as global::System.Windows.FrameworkElement;
				if (frameworkElement != null)
				{
					ParameterTextBox parameterTextBox = frameworkElement.DataContext as ParameterTextBox;
					if (parameterTextBox != null)
					{
						// Only reached for Escape, so the flag becomes true here, set before focus
						// moves so the focus-loss handlers can see it.
						parameterTextBox.mEscapeKeyHit = (e.Key == global::System.Windows.Input.Key.Escape);
						if (e.Key == global::System.Windows.Input.Key.Escape)
						{
							Utils.SetFocusToDwgView();
						}
					}
				}
			}
			else
			{
				DebugUtil.Assert(e.Source != null);
			}
		}
		private static void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			DebugUtil.Assert(e.Source is global::System.Windows.Controls.TextBox);
			global::System.Windows.Controls.TextBox textBox = e.Source as global::System.Windows.Controls.TextBox;
			if (textBox != null)
			{
				ParameterTextBox parameterTextBox = textBox.DataContext as ParameterTextBox;
				if (parameterTextBox != null)
				{
					parameterTextBox.OnKeyboardFocusChanged(textBox, true);
				}
			}
		}
		private static void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			DebugUtil.Assert(e.Source is global::System.Windows.Controls.TextBox);
			global::System.Windows.Controls.TextBox textBox = e.Source as global::System.Windows.Controls.TextBox;
			if (textBox != null)
			{
				ParameterTextBox parameterTextBox = textBox.DataContext as ParameterTextBox;
				if (parameterTextBox != null)
				{
					// Both values are captured first because the base OnKeyboardFocusChanged
					// clears mEscapeKeyHit and an override may change what DisplayText returns.
					string displayText = parameterTextBox.DisplayText;
					bool mEscapeKeyHit = parameterTextBox.mEscapeKeyHit;
					parameterTextBox.OnKeyboardFocusChanged(textBox, false);
					if (mEscapeKeyHit || textBox.Text == displayText)
					{
						e.Handled = true;
						textBox.IsEnabled = false;
						textBox.IsEnabled = true;
					}
				}
			}
		}
		/// <summary>
		/// Called on both gain and loss, with isFocused telling which; an override that skips base
		/// leaves the Escape flag set.
		/// </summary>
		protected virtual void OnKeyboardFocusChanged(global::System.Windows.Controls.TextBox control, bool isFocused)
		{
			this.mEscapeKeyHit = false;
		}
		/// <summary>
		/// Text the box counts as unchanged; defaults to TextValue.
		/// </summary>
		public virtual string DisplayText
		{
			get
			{
				return base.TextValue;
			}
		}
	}
}
