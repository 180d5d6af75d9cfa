using System;
using System.Windows.Input;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.Ribbon
{
	// One entry of HatchCommands: forwards to the host's hatch command of that
	// name. A key the host has no command for gives a command that never runs.
	// 
	internal class HatchCommand : ICommand
	{
		ICommand mCommand;
		String mKey;

		public HatchCommand(ICommand command)
		{
			mCommand = command;
			if (mCommand != null)
			{
				mCommand.CanExecuteChanged += new EventHandler(Command_CanExecuteChanged);
			}
		}

		public HatchCommand(String key)
		{
			mKey = key;
		}

		public event EventHandler CanExecuteChanged;

		public String Key
		{
			get { return mKey; }
		}

		public bool CanExecute(object parameter)
		{
			return mCommand != null && mCommand.CanExecute(parameter);
		}

		public void Execute(object parameter)
		{
			if (mCommand != null)
			{
				mCommand.Execute(parameter);
			}
		}

		void Command_CanExecuteChanged(object sender, EventArgs e)
		{
			if (CanExecuteChanged != null)
			{
				CanExecuteChanged(this, e);
			}
		}
	}
}
