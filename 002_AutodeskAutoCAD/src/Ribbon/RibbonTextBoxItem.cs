/*
 * Holds a text value and a read-only flag, and each raises a property-changed notification only
 * when its value changes.
 */
using System.ComponentModel;

using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
	internal class RibbonTextBoxItem : RibbonItem
	{
		bool mIsReadOnly;
		string mTextBoxText;

		public RibbonTextBoxItem()
		{
		}

		[DefaultValue("")]
		public string TextBoxText
		{
			get
			{
				return mTextBoxText;
			}
			set
			{
				// Assigning an equal string skips the notification, since string equality compares
				// content.
				if (mTextBoxText == value) return;
				mTextBoxText = value;
				NotifyPropertyChanged("TextBoxText");
			}
		}

		[DefaultValue(false)]
		public bool IsReadOnly
		{
			get
			{
				return mIsReadOnly;
			}
			set
			{
				if (mIsReadOnly == value) return;
				mIsReadOnly = value;
				NotifyPropertyChanged("IsReadOnly");
			}
		}
	}
}
