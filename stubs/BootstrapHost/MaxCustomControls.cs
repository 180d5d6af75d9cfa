// Stand-in for the 3D host's managed UI controls library (MaxCustomControls): the interfaces a managed
// CUI action or dockable panel implements, as the plug-in ManagedBootstrap reads them. Not the host.
using System;

namespace MaxCustomControls
{
    // An entry of the host's customizable UI (menus, toolbars, quad menus).
    public interface ICuiAction
    {
        bool IsChecked { get; }
        bool IsVisible { get; }
    }

    // An action that runs when the user picks it.
    public interface ICuiActionExecuteNotifier : ICuiAction
    {
        void Execute(object parameter);
        bool CanExecute(object parameter);
    }

    // An action that opens a dockable panel: ContentType is the panel's element type.
    public interface ICuiDockableContent : ICuiAction
    {
        Type ContentType { get; }
        string WindowTitle { get; }
    }

    public static class CuiActionAccessPoint
    {
        // Name of the public static method by which an action class hands out its single instance.
        public const string SingletonMethodAccessPoint = "Instance";
    }
}
