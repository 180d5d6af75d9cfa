using System.Collections.Generic;
using Autodesk.AutoCAD.Ribbon;
using Xunit;
using Util = Autodesk.AutoCAD.Ribbon.Util;

namespace Tests.AcWindows
{
    // The plain part of 002's file tabs and quick views: a document name less its extension. The tabs'
    // data cannot be made under Mono (DocumentSwitchUtility, which titles a drawing's tab, has a WPF-typed
    // field); the tab strip and its drag are WPF. Both are followed through the code only.
    [Collection("AcWindows")]
    public class FileTabsTests
    {
        [Fact]
        public void OnlyTheLastNonEmptyExtensionIsStripped()
        {
            var extensions = new List<string> { ".dwg", "" };
            Assert.Equal("a.dwg", Util.GetFileNameWithoutExtension("a.dwg.dwg", extensions));
            Assert.Equal("name", Util.GetFileNameWithoutExtension("name", extensions));
            Assert.Equal("a.dwg", QuickViewManagerUtility.GetFileNameWithoutExtension("a.dwg.dwg"));
            Assert.Equal("name", QuickViewManagerUtility.GetFileNameWithoutExtension("name"));
        }
    }
}
