/*
 * Freezes, thaws and clears property overrides for layers in layout viewports of the manager's
 * current database. Initialize must run first: it caches the ids of every viewport and the current
 * viewport id. The single-viewport methods use the current viewport, and the all-viewport methods
 * loop over the cached list. Each freeze or thaw runs in its own transaction on
 * mgr_.CurrentDatabase. The override methods work by pointing the LayerRecord's EditingViewportId
 * at one viewport, changing its per-viewport flags, and then setting it back to Null.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Runtime;

    /// <summary>
    /// Encapsulates layer operations on the viewports of a database.
    /// </summary>

    class ViewportProxy
    {
        public ViewportProxy(LayerViewManager mgr)
        {
            mgr_ = mgr;
        }

        public void Initialize(Database db)
        {
            // Until this runs, viewports_ is null and every all-viewport method returns without
            // doing anything.
            viewports_ = db.GetViewports(true);

            getCurrViewport(db);
        }

        /// <summary>
        /// Only TileMode is read from db; the viewport id comes from the active document's editor,
        /// whatever database was passed.
        /// </summary>
        public void getCurrViewport(Database db)
        {
            if (!db.TileMode)
            {
                // Get viewport from the doc
                realViewportId_ = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentViewportObjectId;
            }
            else {

                // In model space there is no current viewport, so IsLayerFrozen returns false and
                // FreezeLayer and ThawLayer do nothing.
                realViewportId_ = ObjectId.Null;
            }
        }

        public ObjectId RealViewportId
        {
            get
            {
                return realViewportId_;
            }
        }

        public bool IsLayerFrozen(LayerTableRecord layer)
        {
            bool bRes = false;

            if (layer == null)
            {
                return bRes;
            }

            // A Null id means model space or that Initialize was never called; in both cases the
            // answer is false.
            if (realViewportId_.IsNull)
            {
                return bRes;
            }

            TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                // Arguments are: do not open erased objects, and do open objects on locked layers.
                Viewport vp = (Viewport)tm.GetObject(
                    realViewportId_,
                    OpenMode.ForRead,
                    false,
                    true
                );
                if (null != vp)
                {
                    bRes = vp.IsLayerFrozenInViewport(layer.ObjectId);
                    vp.Dispose();
                }
                trans.Commit();
            }

            return bRes;
        }

        public void FreezeLayer(LayerTableRecord layer)
        {
            if (layer == null)
            {
                return;
            }

            if (realViewportId_.IsNull)
            {
                return;
            }

            // FreezeLayersInViewport takes an IEnumerator of ids, so the single layer id is
            // wrapped in a one-element array.
            ObjectId[] layerIds = new ObjectId[] {layer.ObjectId};

            TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                Viewport vp = (Viewport)tm.GetObject(
                    realViewportId_,
                    OpenMode.ForWrite,
                    false,
                    true
                );
                if (null != vp)
                {
                    vp.FreezeLayersInViewport(layerIds.GetEnumerator());
                    vp.Dispose();
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Takes a LayerRecord rather than a LayerTableRecord. With excludeCurrent true, the
        /// current viewport is left untouched, so the layer stays visible there and is frozen
        /// everywhere else.
        /// </summary>
        public void FreezeLayerInAllViewports(LayerRecord layer, bool excludeCurrent)
        {
            if (layer == null || viewports_ == null)
            {
                return;
            }

            ObjectId[] layerIds = new ObjectId[] {layer.ObjectId};

            TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                LayerTableRecord ltr = (LayerTableRecord)tm.GetObject(
                    layer.ObjectId,
                    OpenMode.ForRead,
                    false,
                    true
                );

                // Every viewport is opened in the same transaction, so all the changes are
                // committed together by the one Commit below.
                foreach (ObjectId vpid in viewports_)
                {
                    if (vpid.IsValid)
                    {
                        // When realViewportId_ is Null, as in model space, no viewport id matches
                        // it, so excludeCurrent skips nothing.
                        if (!excludeCurrent || vpid != realViewportId_)
                        {
                            Viewport vp = (Viewport)tm.GetObject(
                                vpid,
                                OpenMode.ForWrite,
                                false,
                                true
                            );
                            vp.FreezeLayersInViewport(layerIds.GetEnumerator());
                            if (vp != null)
                            {
                                vp.Dispose();
                            }
                        }
                    }
                }
                trans.Commit();
            }
        }

        public void ThawLayer(LayerTableRecord layer)
        {
            if (layer == null)
            {
                return;
            }
            if (realViewportId_.IsNull)
            {
                return;
            }

            ObjectId[] layerIds = new ObjectId[] {layer.ObjectId};

            TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                Viewport vp = (Viewport)tm.GetObject(
                    realViewportId_,
                    OpenMode.ForWrite,
                    false,
                    true
                );
                if (null != vp)
                {
                    vp.ThawLayersInViewport(layerIds.GetEnumerator());
                    vp.Dispose();
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Unlike FreezeLayerInAllViewports, this has no exclusion option: the current viewport is
        /// thawed too.
        /// </summary>
        public void ThawLayerInAllViewports(LayerRecord layer)
        {
            if (layer == null || viewports_ == null)
            {
                return;
            }

            ObjectId[] layerIds = new ObjectId[] {layer.ObjectId};

            TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                LayerTableRecord ltr = (LayerTableRecord)tm.GetObject(
                    layer.ObjectId,
                    OpenMode.ForRead,
                    false,
                    true
                );

                foreach (ObjectId vpid in viewports_)
                {
                    if (vpid.IsValid)
                    {
                        Viewport vp = (Viewport)tm.GetObject(
                            vpid,
                            OpenMode.ForWrite,
                            false,
                            true
                        );
                        vp.ThawLayersInViewport(layerIds.GetEnumerator());
                        if (vp != null)
                        {
                            vp.Dispose();
                        }
                    }
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// A null property sets all five override flags. Otherwise the name must exactly match one
        /// of the five, case included; an unknown name changes nothing. For example, property
        /// "Color" with ovr false clears only the colour override for vpId.
        /// </summary>
        public void SetIsOverriden(ObjectId vpId, LayerRecord layer, string property, bool ovr)
        {
            if (layer == null)
            {
                return;
            }

            // The per-viewport flags below act on whichever viewport EditingViewportId names, so
            // it has to be set first.
            layer.EditingViewportId = vpId;

            if (property == null)
            {
                layer.ViewportColorIsOverride = ovr;
                layer.ViewportLinetypeNameIsOverride = ovr;
                layer.ViewportLineWeightIsOverride = ovr;
                layer.ViewportTransparencyIsOverride = ovr;
                layer.ViewportPlotStyleNameIsOverride = ovr;
            }
            else if (string.Compare(property, "Color") == 0)
            {
                layer.ViewportColorIsOverride = ovr;
            }
            else if (string.Compare(property, "LinetypeName") == 0)
            {
                layer.ViewportLinetypeNameIsOverride = ovr;
            }
            else if (string.Compare(property, "LineWeight") == 0)
            {
                layer.ViewportLineWeightIsOverride = ovr;
            }
            else if (string.Compare(property, "Transparency") == 0)
            {
                layer.ViewportTransparencyIsOverride = ovr;
            }
            else if (string.Compare(property, "PlotStyleName") == 0)
            {
                layer.ViewportPlotStyleNameIsOverride = ovr;
            }

            // Clearing the id afterwards stops later property writes on this record from landing
            // on the viewport.
            layer.EditingViewportId = ObjectId.Null;
        }

        /// <summary>
        /// Invalid ids in the cached list are skipped, and each remaining viewport gets its own
        /// SetIsOverriden call.
        /// </summary>
        public void SetIsOverridenInAllViewports(LayerRecord layer, string property, bool ovr)
        {
            if (layer == null || viewports_ == null)
            {
                return;
            }

            foreach (ObjectId vpid in viewports_)
            {
                if (vpid.IsValid)
                {
                    SetIsOverriden(vpid, layer, property, ovr);
                }
            }
        }

        /// <summary>
        /// Works like SetIsOverriden with ovr false, and also recomputes the summary IsOverride
        /// flag when the record is a LayerRecordImmediate.
        /// </summary>
        public void ResetIsOverridenModeless(ObjectId viewportId, LayerRecord layer, string property)
        {
            if (layer == null)
            {
                return;
            }

            layer.EditingViewportId = viewportId;

            if (property == null)
            {
                layer.ViewportColorIsOverride = false;
                layer.ViewportLinetypeNameIsOverride = false;
                layer.ViewportLineWeightIsOverride = false;
                layer.ViewportTransparencyIsOverride = false;
                layer.ViewportPlotStyleNameIsOverride = false;
            }
            else if (string.Compare(property, "Color") == 0)
            {
                layer.ViewportColorIsOverride = false;
            }
            else if (string.Compare(property, "LinetypeName") == 0)
            {
                layer.ViewportLinetypeNameIsOverride = false;
            }
            else if (string.Compare(property, "LineWeight") == 0)
            {
                layer.ViewportLineWeightIsOverride = false;
            }
            else if (string.Compare(property, "Transparency") == 0)
            {
                layer.ViewportTransparencyIsOverride = false;
            }
            else if (string.Compare(property, "PlotStyleName") == 0)
            {
                layer.ViewportPlotStyleNameIsOverride = false;
            }

            // This has to run before EditingViewportId is cleared, because the flags are read back
            // for this same viewport. For example, clearing "Color" while the LineWeight override
            // remains leaves IsOverride true.
            if (layer is LayerRecordImmediate)
            {
                LayerRecordImmediate layeri = (LayerRecordImmediate) layer;
                layeri.IsOverride =
                    layer.ViewportColorIsOverride ||
                    layer.ViewportLinetypeNameIsOverride ||
                    layer.ViewportLineWeightIsOverride ||
                    layer.ViewportTransparencyIsOverride ||
                    layer.ViewportPlotStyleNameIsOverride;
            }

            layer.EditingViewportId = ObjectId.Null;
        }

        /// <summary>
        /// Clears overrides viewport by viewport from the list cached by Initialize; a null layer
        /// or a missing Initialize makes this do nothing.
        /// </summary>
        public void ResetIsOverridenInAllViewportsModeless(LayerRecord layer, string property)
        {
            if (layer == null || viewports_ == null)
            {
                return;
            }

            foreach (ObjectId vpid in viewports_)
            {
                if (vpid.IsValid)
                {
                    ResetIsOverridenModeless(vpid, layer, property);
                }
            }
        }

        /// <summary>
        /// Ids of every viewport, filled in by Initialize.
        /// </summary>
        ObjectIdCollection viewports_;
        /// <summary>
        /// The current layout viewport, or Null in model space.
        /// </summary>
        ObjectId          realViewportId_;
        /// <summary>
        /// Supplies CurrentDatabase, whose transaction manager every freeze, thaw and query uses.
        /// </summary>
        LayerViewManager  mgr_;
    }
}
