/*
 * Wraps an ICuiActionExecuteNotifier so that Execute and IsEnabled forward to it with a null
 * parameter. Nothing runs at startup for these entries.
 */
using CSharpUtilities;
using MaxCustomControls;
using System.Runtime.InteropServices;

namespace ManagedBootstrap
{
    class ManagedCUIActionEntry : ManagedCUIEntry
    {
        private ICuiActionExecuteNotifier mAction;
        public ManagedCUIActionEntry(ICuiActionExecuteNotifier anAction) : base(anAction) 
        {
            mAction = anAction;
        }

        public override void Execute()
        {
            mAction.Execute(null);
        }

        public override void ExecuteAtStartup()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsEnabled()
        {
            return mAction.CanExecute(null);
        }
    }
}
