using System.Windows.Input;
using System.Windows;

// This Class allows us to bind the value of a ui attribute
// to the value of any given dependency property with the
// same type.
class CommandHandlerBindingTarget : DependencyObject
{
    internal static readonly DependencyProperty CommandHandlerProperty = DependencyProperty.Register("CommandHandler",
        typeof(ICommand), typeof(CommandHandlerBindingTarget), 
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
            null));

    // Property to provide access to the value
    internal ICommand CommandHandler
    {
        get
        {
            return (ICommand)GetValue(CommandHandlerProperty);
        }
        set
        {
            SetValue(CommandHandlerProperty, value);
        }
    }

}
