/*
 * Ribbon context rules that test the current selection of surfaces. A lazily created single
 * instance answers each query. The type-specific checks match when the selection holds only one
 * surface class, and several of them also require a given CreationActionBodyType value. Every
 * match sets a shared flag that makes GenericSurfaceSelected return false. The flag is cleared
 * only by ExtrudedSurfaceSelected, so the generic rule reflects the specific rules evaluated since
 * that call. A separate check opens a selected block reference in a read-only transaction and
 * reports whether its definition holds exactly one solid or surface.
 */
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Ribbon
{
    public class SurfaceRules
    {
        private static SurfaceRules mSurfaceRules = null;

        /// <summary>
        /// Created on first access without locking and then shared by all callers, so the
        /// generic-rule flag is global state.
        /// </summary>
        public static SurfaceRules Instance
        {
            get
            {
                if (mSurfaceRules == null)
                    mSurfaceRules = new SurfaceRules();
                return mSurfaceRules;
            }
        }

        /// <summary>
        /// Set once any specific rule matches, and stays set until Reset.
        /// </summary>
        private bool mbGenericSurfaceRule = false;

        private void Reset()
        {
            mbGenericSurfaceRule = false;
        }

        public bool ExtrudedSurfaceSelected(Selection selection)
        {
            // This is the only place where the flag is cleared before a rule is evaluated.
            Reset();
            return GetRuleValue(selection.ContainsOnly(new string[] {"ExtrudedSurface"}) );
        }
        public bool OffsetSurfaceSelected(Selection selection)
        {

            // Plain Surface selections are told apart by the CreationActionBodyType common
            // property, here 1 for an offset surface, as the inline note says.
            bool bRule = (selection.ContainsOnly(new string[] { "Surface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 1);    //OffsetSurface = 1

            return GetRuleValue(bRule);

        }
        public bool BlendSurfaceSelected(Selection selection)
        {

            // Blend and network surfaces are LoftedSurface objects with body types 2 and 5;
            // LoftedSurfaceSelected takes body type 0.
            bool bRule = (selection.ContainsOnly(new string[] { "LoftedSurface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 2); //BlendSurface = 2

            return GetRuleValue(bRule);
        }
        public bool PatchSurfaceSelected(Selection selection)
        {

            bool bRule = (selection.ContainsOnly(new string[] { "Surface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 3);  //PatchSurface = 3

            return GetRuleValue(bRule);
        }
        public bool FilletSurfaceSelected(Selection selection)
        {

            bool bRule = (selection.ContainsOnly(new string[] { "Surface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 4);  //FilletSurface = 4

            return GetRuleValue(bRule);
        }
        public bool NetworkSurfaceSelected(Selection selection)
        {

            bool bRule = (selection.ContainsOnly(new string[] { "LoftedSurface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 5); ////NetworkSurface = 5

            return GetRuleValue(bRule);
        }
        public bool ExtendSurfaceSelected(Selection selection)
        {

            bool bRule = (selection.ContainsOnly(new string[] { "Surface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 6); ////ExtendSurface = 6

            return GetRuleValue(bRule);
        }
        public bool SweptSurfaceSelected(Selection selection)
        {
            // The swept, revolved, planar and NURBS rules need only the object class.
            return GetRuleValue(selection.ContainsOnly(new string[] { "SweptSurface" }));
        }
        public bool RevolvedSurfaceSelected(Selection selection)
        {

            return GetRuleValue(selection.ContainsOnly(new string[] { "RevolvedSurface" }));

        }
        public bool PlanarSurfaceSelected(Selection selection)
        {

            return GetRuleValue(selection.ContainsOnly(new string[] { "PlaneSurface" }));

        }
        public bool NurbSurfaceSelected(Selection selection)
        {
            return GetRuleValue(selection.ContainsOnly(new string[] { "NurbSurface" }));
        }
        public bool LoftedSurfaceSelected(Selection selection)
        {

            bool bRule = (selection.ContainsOnly(new string[] { "LoftedSurface" }) &&
                  (int)selection.CommonProperties["CreationActionBodyType"].GetValue() == 0 );  //LoftedSurface = 0

            return GetRuleValue(bRule);

        }
        public bool GenericSurfaceSelected(Selection selection)
        {
            // Returns false whenever a specific rule matched since the last reset, so it holds
            // only for surface selections that no specific rule claimed. For example, after
            // ExtrudedSurfaceSelected matches an all-extruded selection, this returns false even
            // though its class list includes ExtrudedSurface.
            if (mbGenericSurfaceRule)
                return false;

            return selection.ContainsOnly(new string[] { "Surface", "LoftedSurface", "ExtrudedSurface", "SweptSurface", "RevolvedSurface", "PlaneSurface", "NurbSurface" });
        }

        private bool GetRuleValue(bool bRule)
        {
            // Records a match but never clears one, so a later false result leaves an earlier true
            // in place.
            if (false == mbGenericSurfaceRule && bRule)
                mbGenericSurfaceRule = true;

            return bRule;
        }

        /// <summary>
        /// Check to see if a selected block is exactly 1 Solid or Surface
        /// </summary>
        public bool BlockWithSolidOrSurfaceSelected(object dataItem)
        {
            try
            {
                // A dataItem that is not an IDataItem throws here. Like any exception below, it
                // ends in the catch and returns false.
                ObjectId objId = ((Autodesk.AutoCAD.Windows.Data.IDataItem)dataItem).ObjectId;
                if (objId.IsNull)
                    return false;

                Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null == document) { return false; }
                Database db = document.Database;
                if (null == db) { return false; }
                Autodesk.AutoCAD.DatabaseServices.TransactionManager transMgr = db.TransactionManager;
                Transaction trans = transMgr.StartTransaction();
                if (null == trans) { return false; }
                using (trans)
                {
                    bool hasOnlyOne = false;
                    // An object that is not a block reference leaves br null and the result false.
                    BlockReference br = transMgr.GetObject(objId, OpenMode.ForRead, false) as BlockReference;
                    using (br)
                    {
                        if (null != br)
                        {
                            BlockTableRecord btr = transMgr.GetObject(br.BlockTableRecord, OpenMode.ForRead, false) as BlockTableRecord;
                            using (btr)
                            {
                                // only enable button if one is the contents of our block, and it's a Solid or Surface
                                BlockTableRecordEnumerator enumer = btr.GetEnumerator();
                                int nSolidCount = 0;

                                // Each entity of the block definition is examined. The first
                                // Solid3d or Surface sets the result to true; a second one, or any
                                // nested BlockReference, forces false and stops the scan; other
                                // entities are ignored. For example, a line plus one Solid3d gives
                                // true, and two surfaces give false.
                                while (enumer.MoveNext())
                                {
                                    DBObject obj = transMgr.GetObject(enumer.Current, OpenMode.ForRead, false);
                                    using (obj)
                                    {
                                        if (obj is Solid3d || obj is Surface)
                                        {
                                            if (nSolidCount >= 1)
                                            {
                                                hasOnlyOne = false;
                                                break;
                                            }
                                            else
                                            {
                                                hasOnlyOne = true;
                                                ++nSolidCount;
                                            }
                                        }
                                        else if (obj is Surface)
                                        {
                                            hasOnlyOne = true;
                                        }
                                        else if (obj is BlockReference)
                                        {
                                            hasOnlyOne = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Everything was opened for read only, and aborting the transaction
                        // commits nothing.
                        trans.Abort();
                    }

                    return hasOnlyOne;
                }
            }
            catch
            {
            }
            return false;
        }

    }
}
