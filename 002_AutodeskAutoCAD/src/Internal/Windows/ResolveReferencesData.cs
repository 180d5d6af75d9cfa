/*
 * Carries the inputs for resolving references in a menu group: its name, file name and a preview
 * flag, plus either menu group data or a dictionary of customization menu macros, depending on
 * which constructor built it.
 */
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Internal.Windows
{
    internal class ResolveReferencesData
    {
        Dictionary<string, Autodesk.AutoCAD.Customization.MenuMacro> mCUIMenuMacros;
        MenuGroupData mMenuGroupData;
        string msMenuGroupName;
        string msFileName;
        bool mbPreview;

        /// <summary>
        /// CUIMenuMacros stays null for instances built by this constructor.
        /// </summary>
        public ResolveReferencesData(string menuGroupName, string fileName, MenuGroupData menuGroupData, bool preview)
        {
            msMenuGroupName = menuGroupName;
            msFileName = fileName;
            mMenuGroupData = menuGroupData;
            mbPreview = preview;
        }

        /// <summary>
        /// MenuGroupData stays null for instances built here, and the macro dictionary is kept by
        /// reference, so later changes to it are visible through CUIMenuMacros.
        /// </summary>
        public ResolveReferencesData(string menuGroupName, string fileName, Dictionary<string, Autodesk.AutoCAD.Customization.MenuMacro> menuMacros, bool preview)
        {
            msMenuGroupName = menuGroupName;
            msFileName = fileName;
            mCUIMenuMacros = menuMacros;
            mbPreview = preview;
        }

        public MenuGroupData MenuGroupData
        {
            get { return mMenuGroupData; }
        }

        public Dictionary<string, Autodesk.AutoCAD.Customization.MenuMacro> CUIMenuMacros
        {
            get { return mCUIMenuMacros; }
        }

        public string MenuGroupName
        {
            get { return msMenuGroupName; }
        }
        public string FileName
        {
            get { return msFileName; }
        }
        public bool Preview
        {
            get { return mbPreview; }
        }
    }
}
