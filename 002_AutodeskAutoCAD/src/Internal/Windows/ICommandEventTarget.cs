namespace Autodesk.AutoCAD.Internal.Windows
{
    using Autodesk.AutoCAD.ApplicationServices;

    /// <summary>
    /// This is implemented by objects that need to register with the command Dispatcher for 
    /// events on commands.
    /// </summary>
    internal interface ICommandEventTarget
    {
        /// <summary>
        /// This method is called before a command starts. Nested commands
        /// are not subject to this callback.
        /// </summary>
        /// <param name="doc">The document in which the command is about to be executed</param>
        /// <param name="commandName">The command name</param>
        void CommandWillStart(Document doc, string commandName);

        /// <summary>
        /// This method is called when a command finishes
        /// </summary>
        /// <param name="doc">The document in which the command was executed</param>
        /// <param name="commandName">The command name</param>
        void CommandEnded(Document doc, string commandName);

        /// <summary>
        /// This method is called when a command is cancelled
        /// </summary>
        /// <param name="doc">The document in which the command was executed</param>
        /// <param name="commandName">The command name</param>
        void CommandCancelled(Document doc, string commandName);

        /// <summary>
        /// This method is called when a command fails
        /// </summary>
        /// <param name="doc">The document in which the command was executed</param>
        /// <param name="commandName">The command name</param>
        void CommandFailed(Document doc, string commandName);
    }
}
