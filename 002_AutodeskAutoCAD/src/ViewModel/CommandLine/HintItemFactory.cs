using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Class that is capable of instantiating a HintItem object based off of
    /// an enum value and a data type.
    /// </summary>
    class HintItemFactory
    {
        /// <summary>
        /// Method to create a hint item type specific to the item data.
        /// </summary>
        /// <param name="itemType">The specific type of hint item to create</param>
        /// <param name="itemData">The data specific to the hint item</param>
        static public HintItem CreateHintItem(HintItemType itemType, object itemData)
        {
            HintItem newHintItem = null;

            switch (itemType)
            {
                case HintItemType.AutoComplete:
                case HintItemType.AutoCorrect:
                case HintItemType.InternalCommands:
                    newHintItem = new CommandSysvarHintItem(itemData as CommandLineItem);
                    break;
                case HintItemType.Block:
                    newHintItem = new BlockContentHintItem(itemData as INamedValue);
                    break;
                case HintItemType.Hatch:
                    newHintItem = new HatchContentHintItem(itemData as string);
                    break;
                case HintItemType.Layer:
                    newHintItem = new LayerContentHintItem(itemData as INamedValue);
                    break;
                case HintItemType.TextStyle:
                    newHintItem = new TextStyleContentHintItem(itemData as INamedValue);
                    break;
                case HintItemType.VisualStyle:
                    newHintItem = new VisualStyleContentHintItem(itemData as INamedValue);
                    break;
                case HintItemType.DimStyle:
                    newHintItem = new DimStyleContentHintItem(itemData as INamedValue);
                    break;
            }

            return newHintItem;
        }
    }
}
