/*
 * Keeps the enabled and checked state of ribbon command buttons that carry a DIESEL string up to
 * date with the system variables that string reads. AddButton pulls each getvar or getenv name out
 * of the string, files the button under that name and evaluates it. GetCollection subscribes once
 * per name to that variable's PropertyChanged, and the handler re-evaluates every button filed
 * under the changed variable. Reset drops all those subscriptions and empties the map.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;
using System.ComponentModel;
using Autodesk.AutoCAD.Internal;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;


namespace Autodesk.AutoCAD.Internal.Windows
{
    internal static class DieselEnabledCommandButtons
    {
        // For each SysVar we need to maintain a list of associate buttons 
        // that need to be evaluated if the sysvar changes.
        static Dictionary<string, Collection<RibbonCommandButton>> mButtons;
        /// <summary>
        /// Built on the first AddButton call that has a non-empty string, then reused for every
        /// later button.
        /// </summary>
        private static Regex mRegEx;

        static DieselEnabledCommandButtons()
        {
            // Keys compare ignoring case, so references to one variable in different casing share
            // one collection and one event subscription.
            mButtons = new Dictionary<string, Collection<RibbonCommandButton>>(StringComparer.OrdinalIgnoreCase);
        }

        internal static bool IsDieselExpression(string text)
        {
            // Null or empty text is never an expression, and this check also keeps text[0] below
            // from throwing.
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }
            if (Utils.IsDiesel(text) || text[0] == '!' || text[0] == '~')
            {
                return true;
            }
            return false;
        }

        internal static void AddButton(RibbonCommandButton button)
        {
            if (String.IsNullOrEmpty(button.DieselString))
            {
                return;
            }
            if (mRegEx == null)
            {
                // Matches text such as "$(getvar, GRIDMODE)" or "$(GETENV,Foo)", capturing the
                // word characters after the comma and optional spaces; the captured name may be
                // empty.
                mRegEx = new Regex(@"\$\((getenv|getvar),\s*(?<sysvarname>\w*)\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }

            Match m = mRegEx.Match(button.DieselString);
            while (m.Success)
            {
                string sysvar = m.Groups["sysvarname"].ToString();

                sysvar = sysvar.Trim();
                // An empty capture, as in "$(getvar,)", files nothing.
                if (!String.IsNullOrEmpty(sysvar))
                {
                    // A variable named twice in one string adds the button twice to its
                    // collection, so the button is re-evaluated twice on each change.
                    GetCollection(sysvar).Add(button);
                    EvaluateDieselExpression(button);
                }
                m = m.NextMatch();
            }
            // After the loop the last match has always failed, so this runs for every button with
            // a DIESEL string, including one with no getvar or getenv reference, and gives it an
            // initial state.
            if (m == null || m.Success == false)
            {
                EvaluateDieselExpression(button);
            }
        }

        internal static void Reset()
        {
            // Remove the the event handlers for sysvars in use.
            foreach (KeyValuePair<string, Collection<RibbonCommandButton>> entry in mButtons)
            {
                // Each key here was subscribed exactly once in GetCollection, so each handler is
                // removed once before the map is emptied.
                Application.UIBindings.SystemVariables[entry.Key].PropertyChanged -= DieselEnabledCommandButtons_PropertyChanged;
            }
            mButtons.Clear();
        }

        private static Collection<RibbonCommandButton> GetCollection(string sysvar)
        {
            Collection<RibbonCommandButton> buttons;

            if (!mButtons.TryGetValue(sysvar, out buttons))
            {
                buttons = new Collection<RibbonCommandButton>();
                mButtons.Add(sysvar, buttons);
                // Subscribing only when the key is new keeps one handler per variable, which
                // matches the single removal in Reset.
                Application.UIBindings.SystemVariables[sysvar].PropertyChanged += DieselEnabledCommandButtons_PropertyChanged;
            }
            return buttons;
        }

        private static void DieselEnabledCommandButtons_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Collection<RibbonCommandButton> buttons;
            SystemVariable sysvar = sender as SystemVariable;

            // The name lookup ignores case, and a variable with no filed buttons changes nothing.
            if (!mButtons.TryGetValue(sysvar.Name, out buttons))
            {
                return;
            }
            foreach (RibbonCommandButton button in buttons)
            {
                EvaluateDieselExpression(button);
            }
        }
        private static void EvaluateDieselExpression(RibbonCommandButton button)
        {
            bool runBadString = false;
            bool isChecked = false;
            Utils.GetDieselEvalString(button.DieselString, ref runBadString, ref isChecked);
            // A string that fails to evaluate disables the button; every evaluated button becomes
            // checkable, and its checked state comes from the evaluation result.
            button.IsEnabled = runBadString ? false : true;
            button.IsCheckable = true;
            button.IsChecked = isChecked ? true : false;
        }

    }
}
