/*
 * Binding converter that fills a command format string with a bound value and sends the result for
 * execution, either when a value is written back or when Apply runs for the active document.
 */
using System;
using System.Globalization;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows.Data;
namespace Autodesk.AutoCAD.Ribbon
{
	internal class OptimizeCommandConverter : OptimizeBaseConverter
	{
		public string Command { get; set; }

		public bool IsMenuMacro { get; set; }

		protected override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			DoCommand(value);
			// UnsetValue tells the binding that no value comes back, so nothing is written to the
			// source.
			return DependencyProperty.UnsetValue;
		}

		protected override void Apply(object value, Type targetType, object parameter, CultureInfo culture, Document document)
		{
			if (document == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
			{
				DoCommand(value);
			}
		}

		private void DoCommand(object value)
		{
			if (value != DependencyProperty.UnsetValue && value != DataBindings.DoNothing && value != null)
			{
				INamedValue obj = value as INamedValue;
				if (obj != null)
				{
					value = obj.Value;
				}
				// Command is a format string, so with "_ZOOM {0}" and a value of 2 the result is
				// "_ZOOM 2".
				string cmd = string.Format(Command, value.ToString());
				Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
				RibbonUtil.SendStringToExecute(cmd, true, false, false, IsMenuMacro);
			}
		}
	}
}
