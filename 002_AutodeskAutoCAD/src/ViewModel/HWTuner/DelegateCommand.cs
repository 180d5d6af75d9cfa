/*
 * An ICommand that runs a parameterless Action and can take an optional validator. The validator
 * is called on every CanExecute, and its result is cached so that CanExecuteChanged is raised only
 * when the answer flips. With no validator, CanExecute always returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.HWTuner
{
    /// <summary>
    /// Simple Relay command.
    /// </summary>
    public class DelegateCommand : ICommand
	{
		private readonly Action m_action;
		private readonly Func<object, bool> m_validator;

		/// <summary>
		/// The empty delegate means the event is never null, even with no subscribers.
		/// </summary>
		public event EventHandler CanExecuteChanged = delegate { };

		// ICommand does not always reflect new value, so this is the
		// current function target ..
		private bool m_bCanExecute = true;

		// This constructor takes Func that can be used to define if the function is valid (Button should be disabled, etc)
		public DelegateCommand( Action action, Func<object, bool> validator = null )
		{
			m_action = action;
			m_validator = validator;
		}

		// method returns bool on whether command should execute or not
		public bool CanExecute(object parameter)
		{
			// update and test external validator.
			if ( m_validator != null)
			{
				bool bOld = m_bCanExecute;
				// The validator gets the command parameter, but Execute never passes the parameter
				// on to the action.
				m_bCanExecute = m_validator( parameter );
				
				// check to see if the value changed and if so
				// fire the event ....
				if (bOld != m_bCanExecute && this.CanExecuteChanged != null)
				{
					this.CanExecuteChanged( this, new EventArgs() );
				}
			}

			// Just return as it was initialized (or updated via validator above).
			return m_bCanExecute;
		}

		// Fires off to invoke method defined as m_action, it is identical to Delegate usage.
		public void Execute(object parameter)
		{
			if ( m_action != null )
			{
				m_action();
			}
		}
	}
}
