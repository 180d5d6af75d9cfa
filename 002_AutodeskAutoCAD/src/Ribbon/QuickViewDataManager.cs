/*
 * Supplies quick-view list data by level through an abstract provider whose free and idle hooks do
 * nothing by default. The layouts provider builds thumbnail entries for the active document's
 * layouts only at level 0. It caches that list so RefreshLayoutData can later update the same
 * entries. It raises the owning manager's GettingListBoxData flag around each build or update.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    internal abstract class QuickViewDataManager
    {
        public abstract List<Autodesk.AutoCAD.Windows.QuickViewData> GetListBoxData(int iLevel, int iPrevLevelItem);

        public virtual void FreeData()
        {
        }

        public virtual void OnIdle()
        {
        }
    }


    internal class LayoutsQuickViewDataManager : QuickViewDataManager
    {
        private List<QuickViewData> mLayoutDataList;
        private LayoutsQuickViewManager mLayoutsQuickViewManager;
        /// <summary>
        /// Exposes the cached list itself, so FreeData or a refresh affects what callers hold.
        /// </summary>
        public List<QuickViewData> LayoutDataList { get { return this.mLayoutDataList; } }

        public LayoutsQuickViewDataManager(LayoutsQuickViewManager layoutsQuickViewManager)
        {
            this.mLayoutsQuickViewManager = layoutsQuickViewManager;
        }

        public override void FreeData()
        {
            base.FreeData();
            if (this.mLayoutDataList != null)
            {
                // Clears in place, so the list last returned by GetListBoxData is emptied too; the
                // field is null until the first level-0 call.
                this.mLayoutDataList.Clear();
            }
        }

        public void RefreshLayoutData(bool bRegenAll)
        {
            this.mLayoutsQuickViewManager.GettingListBoxData = true;
            // we only create the thumbnails for the current active document
            Document currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Works on whatever list the last level-0 call cached.
            QuickViewManagerUtility.UpdateQVDataForLayoutImages(this.mLayoutDataList, currentDoc, bRegenAll);
            this.mLayoutsQuickViewManager.GettingListBoxData = false;
        }

        public override List<QuickViewData> GetListBoxData(int iLevel, int iPrevLevelItem)
        {
            List<QuickViewData> listQVData = new List<QuickViewData>();
            // Any other level returns an empty list and leaves the cache untouched; for example,
            // iLevel 1 yields zero items.
            if (iLevel == 0)
            {
                this.mLayoutsQuickViewManager.GettingListBoxData = true;
                // we only create the thumbnails for the current active document
                Document currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                QuickViewManagerUtility.AddQVDataForLayoutImages(listQVData, currentDoc, iLevel);
                if (this.mLayoutsQuickViewManager.UpdateData)
                {
                    // Regeneration is never forced here (false), unlike RefreshLayoutData, where
                    // the caller chooses.
                    QuickViewManagerUtility.UpdateQVDataForLayoutImages(listQVData, currentDoc, false);
                }
                this.mLayoutDataList = listQVData;
                this.mLayoutsQuickViewManager.GettingListBoxData = false;
            }
            return listQVData;
        }
    }
}
