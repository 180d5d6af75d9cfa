/*
 * Returns the default item list of whichever QuickViewControl was last passed to the static
 * SetUIControl.
 */
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    class QuickViewDefaultDataProvider
    {
        static QuickViewControl mQVCtrl;
        static public void SetUIControl(QuickViewControl qvCtrl)
        {
            mQVCtrl = qvCtrl;
        }

        public List<QuickViewData > GetQvDataList()
        {
            return mQVCtrl.QVDataDefaultList;
        }
    }
}
