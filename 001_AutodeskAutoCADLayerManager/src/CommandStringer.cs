/*
 * Turns palette actions into command-line input for -LAYER, its Filter option, -LAYMRG and
 * VPLAYER. A public method writes either the four piece fields, through the two-argument Layer,
 * Filter or Vplayer, or command_, through the one-argument forms or directly. It leaves the other
 * kind as it was, so an instance reused for a second command can still carry the first one's other
 * part. Private helpers turn names, colors, viewport choices and column names into prompt answers.
 * Linetype, lineweight, transparency and plot style values are inserted as given; only names go
 * through Item. LayerColor and VplayerColor return false and write nothing when the color has no
 * command form.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Builds the command lines by which the modeless palette changes layers and layer
    /// filters: -LAYER (with its Filter option for the layer filters) and VPLAYER, each
    /// input ending with "\n". A command that takes a list of names is given in pieces:
    /// CmdPrefix + Prefix + "=name1,name2\n" + Suffix + CmdSuffix (CommandPiper.BuildCommands
    /// puts the names in); a command with its names known is given whole in Command.
    /// </summary>
    internal class CommandStringer
    {
        #region Command pieces

        /// <summary>
        /// The leading underscore on commands and options asks for the English names whatever the
        /// language of AutoCAD.
        /// </summary>
        private const string layerCmd_ = "_-LAYER\n";
        private const string vplayerCmd_ = "_VPLAYER\n";
        private const string filterOption_ = "_Filter\n";
        private const string end_ = "\n";

        /// <summary>
        /// All five fields start empty. A piece method overwrites the four piece fields, and a
        /// whole-command method overwrites only command_.
        /// </summary>
        private string command_ = "";
        private string cmdPrefix_ = "";
        private string prefix_ = "";
        private string suffix_ = "";
        private string cmdSuffix_ = "";

        public string Command { get { return command_; } }
        public string CmdPrefix { get { return cmdPrefix_; } }
        public string Prefix { get { return prefix_; } }
        public string Suffix { get { return suffix_; } }
        public string CmdSuffix { get { return cmdSuffix_; } }

        // a name as the name prompts take it
        static string Item(string name)
        {
            // Example: Item("Walls") gives "=Walls\n".
            return "=" + name + "\n";
        }

        /// <summary>
        /// Example: with Layer("_Freeze\n", "") and names A and B, the sent input is "_-LAYER\n" +
        /// "_Freeze\n" + "=A,B\n" + "" + "\n".
        /// </summary>
        void Layer(string prefix, string suffix)
        {
            cmdPrefix_ = layerCmd_;
            prefix_ = prefix;
            suffix_ = suffix;
            cmdSuffix_ = end_;
        }

        void Layer(string body)
        {
            command_ = layerCmd_ + body + end_;
        }

        void Filter(string prefix, string suffix)
        {
            cmdPrefix_ = layerCmd_ + filterOption_;
            prefix_ = prefix;
            suffix_ = suffix;
            // Ends with two Enters where -LAYER alone ends with one, so the Filter option's prompt
            // is closed as well as the main -LAYER prompt.
            cmdSuffix_ = end_ + end_;
        }

        void Filter(string body)
        {
            command_ = layerCmd_ + filterOption_ + body + end_ + end_;
        }

        void Vplayer(string prefix, string suffix)
        {
            cmdPrefix_ = vplayerCmd_;
            prefix_ = prefix;
            suffix_ = suffix;
            cmdSuffix_ = end_;
        }

        static string Viewports(bool all)
        {
            return all ? "_All\n" : "_Current\n";
        }

        /// <summary>
        /// FrozenAll answers _All and FrozenVP answers _Except; every other VPType falls to
        /// _Current.
        /// </summary>
        static string Viewports(CommandPiper.VPType type)
        {
            switch (type)
            {
                case CommandPiper.VPType.FrozenAll:
                    return "_All\n";
                case CommandPiper.VPType.FrozenVP:
                    return "_Except\n";
                default:
                    return "_Current\n";
            }
        }

        // the color answer of a Color prompt; null for a color a layer cannot have
        static string ColorValue(Color value)
        {
            if (value == null)
                return null;
            // A color-book color is checked first, so it is named by book and color name even if
            // it also has RGB values.
            if (value.HasBookName)
                return "_COlorbook\n" + value.BookName + "\n" + value.ColorName + "\n";
            // Example: red 255, green 128 and blue 0 give "_Truecolor\n255,128,0\n".
            if (value.ColorMethod == ColorMethod.ByColor)
                return string.Format("_Truecolor\n{0},{1},{2}\n", value.Red, value.Green, value.Blue);
            // Only indexes 1 to 255 are written as a bare number; for example, 7 gives "7\n".
            // Index 0 or 256, and any other color method, fall through to null.
            if (value.ColorMethod == ColorMethod.ByAci && value.ColorIndex > 0 && value.ColorIndex < 256)
                return value.ColorIndex.ToString() + "\n";
            return null;
        }

        static string PropertyOption(string property)
        {
            switch (property)
            {
                case "Color":
                    return "_Color\n";
                case "LinetypeName":
                    return "_Ltype\n";
                case "LineWeight":
                    return "_LWeight\n";
                case "Transparency":
                    return "_TRansparency\n";
                case "PlotStyleName":
                    return "_PStyle\n";
                // Any name not listed, null included, maps to _All.
                default:
                    return "_All\n";
            }
        }

        #endregion

        #region -LAYER

        public void LayerClose()
        {
            command_ = "_LAYERCLOSE\n";
        }

        public void LayerCurrent(string layerName)
        {
            Layer("_Set\n" + Item(layerName));
        }

        public void LayerNew(string layerName)
        {
            Layer("_New\n" + Item(layerName));
        }

        // a new layer with the properties of protoName; showUsed marks it used when usage is not shown
        public void LayerTemplate(string protoName, string layerName, bool showUsed, bool freezeInAllVPs)
        {
            // Without a prototype the layer is made plain. Example: protoName "A" and layerName
            // "B" give "_Template\n=A\n=B\n".
            string body = protoName == null ? "_New\n" + Item(layerName) : "_Template\n" + Item(protoName) + Item(layerName);
            // _Used is a further -LAYER option in the same command, answered with the new layer's
            // name.
            if (showUsed)
                body += "_Used\n" + Item(layerName);
            Layer(body);
            // Appended after the -LAYER command's closing Enter, so Command runs -LAYER and then a
            // VPLAYER that freezes the new layer in all viewports.
            if (freezeInAllVPs)
                command_ += vplayerCmd_ + "_Freeze\n" + Item(layerName) + "_All\n" + end_;
        }

        public void LayerDelete()
        {
            Layer("_Delete\n", "");
        }

        public void LayerRename(string value, string layerName)
        {
            Layer("_Rename\n" + Item(layerName) + Item(value));
        }

        public void LayerOn(bool value)
        {
            Layer(value ? "_On\n" : "_Off\n", "");
        }

        // the current layer is turned off only when the question is answered
        public void LayerOffCurrent(string layerName)
        {
            // Unlike LayerOn(false), which goes through the pieces, this names the layer itself
            // and gives the _Yes answer in advance.
            Layer("_Off\n" + Item(layerName) + "_Yes\n");
        }

        public void LayerFrozen(bool value)
        {
            Layer(value ? "_Freeze\n" : "_Thaw\n", "");
        }

        public void LayerLocked(bool value)
        {
            Layer(value ? "_Lock\n" : "_Unlock\n", "");
        }

        public bool LayerColor(Color value)
        {
            string color = ColorValue(value);
            // Returns false and leaves every piece field as it was when ColorValue has no answer
            // for the color.
            if (color == null)
                return false;
            Layer("_Color\n" + color, "");
            return true;
        }

        public void LayerLinetype(string value)
        {
            Layer("_Ltype\n" + value + "\n", "");
        }

        public void LayerLineWeight(string value)
        {
            Layer("_LWeight\n" + value + "\n", "");
        }

        public void LayerTransparency(string value)
        {
            Layer("_TRansparency\n" + value + "\n", "");
        }

        public void LayerPlotStyle(string value)
        {
            Layer("_PStyle\n" + value + "\n", "");
        }

        public void LayerPlot(bool value)
        {
            // The first _Plot picks the option and the second answers it, which turns plotting on;
            // _No as the answer turns it off.
            Layer(value ? "_Plot\n_Plot\n" : "_Plot\n_No\n", "");
        }

        // a description already there is replaced only when the question is answered
        public void LayerDescription(string value, bool existingValueEmpty, bool quote)
        {
            // With quote set, the value is wrapped in double quote marks; for example, Wall notes
            // becomes "Wall notes" with the marks.
            string text = quote ? "\"" + value + "\"" : value;
            // The _Yes goes in the suffix, after the names, so it answers the question asked when
            // a description already exists.
            Layer("_Description\n" + text + "\n", existingValueEmpty ? "" : "_Yes\n");
        }

        public void LayerReconcile()
        {
            Layer("_REconcile\n", "");
        }

        // the layer-merge command takes each layer by name; the target layer is left to its prompt
        public void LayerMerge(ArrayList layerNames)
        {
            // Built whole, with one _Name entry per layer; an empty list gives just
            // "_-LAYMRG\n\n". The foreach casts each item to string, so a non-string element
            // throws InvalidCastException.
            command_ = "_-LAYMRG\n";
            foreach (string name in layerNames)
                command_ += "_Name\n" + Item(name);
            command_ += end_;
        }

        #endregion

        #region Layer filters

        public void LayerFilterRename(string value, string filterName)
        {
            Filter("_Rename\n" + Item(filterName) + Item(value));
        }

        public void LayerFilterSet(string filterName)
        {
            Filter("_Set\n" + Item(filterName));
        }

        public void LayerFilterNewProperty(string filterName, string filterExpression, string parentName)
        {
            // A null parent answers the parent prompt with a bare Enter. Example: name F,
            // expression E and no parent give "_New\n_Property\n\n=F\nE\n" inside the Filter
            // wrapper.
            Filter("_New\n_Property\n" + (parentName == null ? "\n" : Item(parentName)) + Item(filterName) + filterExpression + "\n");
        }

        public void LayerFilterEditPropertyDef(string filterName, string filterExpression)
        {
            // The expression is written as given, with no Item wrapper and no quoting.
            Filter("_Edit\n" + Item(filterName) + filterExpression + "\n");
        }

        // a property filter becomes a group of the layers it lets through
        public void LayerFilterEditPropertyConvert(string filterName)
        {
            Filter("_Convert\n" + Item(filterName));
        }

        public void LayerFilterNewGroup(string filterName, string parentName)
        {
            Filter("_New\n_Group\n" + (parentName == null ? "\n" : Item(parentName)) + Item(filterName));
        }

        public void LayerFilterEditGroup(bool add, string filterName)
        {
            // Piece form: the layer names to add or remove go in after the filter name and the
            // _Add or _Remove option.
            Filter("_Edit\n" + Item(filterName) + (add ? "_Add\n" : "_Remove\n"), "");
        }

        public void LayerFilterEditGroupReplace(string filterName, string parentName)
        {
            // The parent answer comes before the filter name, as in the New forms, and the name
            // list follows _Replace.
            Filter("_Edit\n" + (parentName == null ? "\n" : Item(parentName)) + Item(filterName) + "_Replace\n", "");
        }

        public void LayerFilterDelete()
        {
            Filter("_Delete\n", "");
        }

        #endregion

        #region VPLAYER

        public void VplayerFrozen(bool value, CommandPiper.VPType type)
        {
            // The names go between the freeze or thaw option and the viewport answer chosen from
            // VPType.
            Vplayer(value ? "_Freeze\n" : "_Thaw\n", Viewports(type));
        }

        public bool VplayerColor(Color value, bool all)
        {
            string color = ColorValue(value);
            if (color == null)
                return false;
            Vplayer("_Color\n" + color, Viewports(all));
            return true;
        }

        public void VplayerLinetype(string value, bool all)
        {
            Vplayer("_Ltype\n" + value + "\n", Viewports(all));
        }

        public void VplayerLineWeight(string value, bool all)
        {
            Vplayer("_LWeight\n" + value + "\n", Viewports(all));
        }

        public void VplayerTransparency(string value, bool all)
        {
            Vplayer("_TRansparency\n" + value + "\n", Viewports(all));
        }

        public void VplayerPlotStyle(string value, bool all)
        {
            Vplayer("_PStyle\n" + value + "\n", Viewports(all));
        }

        // frozen or thawed in viewports made from now on (not a property of a viewport)
        public void VplayerViewportVisibilityDefault(bool bFrozen, bool all)
        {
            // After the names, the suffix answers Frozen or Thawed instead of choosing viewports.
            Vplayer("_Vpvisdflt\n", bFrozen ? "_Frozen\n" : "_Thawed\n");
        }

        public void VplayerReset(bool all)
        {
            Vplayer("_Reset\n", Viewports(all));
        }

        // property is a column name (Color, LinetypeName, ...); null removes every override
        public void VplayerRemoveOverrides(bool all, string property)
        {
            // Null gives the same pieces as VplayerReset. Example: "LineWeight" gives the prefix
            // "_Remove\n_LWeight\n".
            Vplayer(property == null ? "_Reset\n" : "_Remove\n" + PropertyOption(property), Viewports(all));
        }

        #endregion
    }
}
