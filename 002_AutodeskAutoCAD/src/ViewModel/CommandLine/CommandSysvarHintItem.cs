/*
 * A hint for a command, system variable, alias or subcommand offered by the host's completion
 * lists. It keeps the host item, shows and matches its name, knows the command it stands for, and
 * takes its icon from the host's bitmap through the shared bitmap cache.
 */
using System;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class CommandSysvarHintItem : AcHintItem
    {
        private CommandLineItem mItem;

        public CommandSysvarHintItem(CommandLineItem item)
        {
            mItem = item;
            if (item != null)
            {
                this.Name = item.Value;
                this.Value = item.Value;
                // An alias or a subcommand names the command it belongs to; a command stands for
                // itself.
                this.UnderlyingCommand = string.IsNullOrEmpty(item.UnderlyingCommand) ? item.Value : item.UnderlyingCommand;
                if (item.ItemType == CommandLineItemType.SystemVariable)
                    this.Type = HintCategoryType.SysVar;
                else if (item.ItemType == CommandLineItemType.SubCommand)
                    this.Type = HintCategoryType.SubCommand;
                else
                    this.Type = HintCategoryType.Command;
                if (item.Image != IntPtr.Zero)
                    SetImage(item.Image);
            }
        }

        /// <summary>
        /// The host's bitmaps are shared through the cache, so the icon is taken when the hint is
        /// made.
        /// </summary>
        private void SetImage(IntPtr bitmap)
        {
            this.Image = CommandLineBitmapCache.Instance.GetCommandImage(bitmap);
        }

        public CommandLineItem Item
        {
            get { return mItem; }
        }

        public string UnderlyingCommand { get; private set; }
    }
}
