/*
 * Declares the contract a layer manager control expects from its host window, plus the delegate
 * types used for UI-update and missing-description notifications.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    using System;
    using System.Windows.Forms;

    public interface ILayerManagerControlHost
    {
        bool Visible { get; set; }
        string ConfigSectionName { get; }
        void Persistence(bool bSave);
        bool KeepFocus { get; set; }
        LayerManagerControl.Flavor Flavor { get; }
    }

    public delegate void UpdateUIHandler(Object sender, UpdateUIEventArgs e);

    public delegate void LayerDescriptionMissingHandler(Object sender, LayerDescriptionMissingEventArgs e);
}
