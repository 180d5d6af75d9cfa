/*
 * Holds one layout's name and thumbnail for the document switcher and turns hovers and menu
 * commands into calls to the PerformThumbnailAction callback. Each call passes a
 * ThumbnailActionData that holds an action type and the preview's Name. Hovering raises
 * PreviewActivateLayout right away only when FILETABTHUMBHOVER is nonzero and the layout is
 * initialized. For the first or last tab, the hover is also remembered in one static pending slot
 * that all instances share. A static handler watches FILETABTHUMBHOVER and previews that pending
 * layout once the sysvar becomes 1, so previewing can start without moving the mouse again.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Acap = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    // Helper class for the Thumbnail Preview functionality of the Document Switcher
    internal class ThumbnailPreview : DependencyObject
    {
        // The preview image
        public static readonly DependencyProperty ThumbnailProperty = 
            DependencyProperty.Register("Thumbnail", typeof(BitmapSource), typeof(ThumbnailPreview));

        // Property to get or set the image.
        // Wrapper for DependencyProperty because DependencyProperty can be accessed only through
        // DependencyObject's GetValue and SetValue methods.
        public BitmapSource Thumbnail
        {
            get { return (BitmapSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        // Thumbnail name property
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(ThumbnailPreview));

        // Property to get name of the thumbnail
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        // Property to indicate whether the layout has been initialized.
        public bool IsInitialized { get; private set; }

        // Property to indicate whether this is the first or the last layout in tab order 
        // (it affects the way pending preview is removed). 
        public bool IsFirstOrLast { get; set; }

        // This property tracks mouse hover over the control
        public static readonly DependencyProperty IsMouseOverOnPreviewProperty =
            DependencyProperty.Register("IsMouseOverOnPreview", typeof(bool), typeof(ThumbnailPreview), 
            new PropertyMetadata(false, OnMouseOverChanged));

        // Property to get or set whether mouse is hovering
        public bool IsMouseOverOnPreview
        {
            get { return (bool)GetValue(IsMouseOverOnPreviewProperty); }
            set { SetValue(IsMouseOverOnPreviewProperty, value); }
        }

        // A callback which specifies action that should be taken for this 
        // preview element (activate layout/plot/publish). 
        public ThumbnailActionDelegate PerformThumbnailAction { get; set; }
        
        // Publish & Plot menu option required string properties and callback handlers
        private ICommand mPublishCommand;
        /// <summary>
        /// Created on first read and cached, so every binding to PublishCommand gets the same
        /// instance, which runs Publish.
        /// </summary>
        public ICommand PublishCommand
        {
            get
            {
                if (mPublishCommand == null)
                {
                    mPublishCommand = Util.CreateDelegateCommand(Publish);
                }
                return mPublishCommand;
            }
        }
        
        private ICommand mPlotCommand;
        /// <summary>
        /// Created on first read and cached in the same way, and runs Plot.
        /// </summary>
        public ICommand PlotCommand
        {
            get
            {
                if (mPlotCommand == null)
                {
                    mPlotCommand = Util.CreateDelegateCommand(Plot);
                }
                return mPlotCommand;
            }
        }

        private ICommand mActivateLayoutCommand;
        /// <summary>
        /// Created on first read and cached in the same way, and runs ActivateLayout.
        /// </summary>
        public ICommand ActivateLayoutCommand
        {
            get
            {
                if (mActivateLayoutCommand == null)
                {
                    mActivateLayoutCommand = Util.CreateDelegateCommand(ActivateLayout);
                }
                return mActivateLayoutCommand;
            }
        }


        // Variable to store current pending preview.
        // Current pending preview will get activated when FILETABTHUMBHOVER set to 1.
        private static ThumbnailPreview mPendingPreview;

        // Constructor to initialize an empty preview element
        public ThumbnailPreview()
        {
            // IsInitialized keeps its default of false here, so hovering over this element never
            // raises a preview in OnMouseOverChanged.
            Thumbnail = null;
            Name = "Model";
        }

        // Constructor to create a preview element.
        public ThumbnailPreview(string name, BitmapSource thumbnail, bool initialized)
        {
            Name = name;
            Thumbnail = thumbnail;
            // This constructor is the only place IsInitialized is set, because its setter is
            // private.
            IsInitialized = initialized;
        }
        
        // Static constructor to handle system variable changed event
        static ThumbnailPreview()
        {
            // A static constructor runs once, before the type is first used, so all instances
            // share one subscription. It is never removed, so the handler stays for the life of
            // the application.
            Acap.SystemVariableChanged += AcadApplication_SystemVariableChanged;
            mPendingPreview = null;
        }
        
        // Every time a system variable changes, we listen to it.
        // This is needed to determine whether the FILETABTHUMBHOVER sysvar value has changed.
        private static void AcadApplication_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // Notifications whose Changed flag is false are ignored.
            if (e.Changed)
            {
                if (e.Name.Equals("FILETABTHUMBHOVER", StringComparison.InvariantCultureIgnoreCase))
                {
                    // If FILETABTHUMBHOVER is set to 1
                    //   if there's a pending preview
                    //     activate it                    
                    if ((short)Acap.GetSystemVariable("FILETABTHUMBHOVER") == 1)
                    {
                        // Traced example: with FILETABTHUMBHOVER at 0, the mouse enters the first
                        // tab. OnMouseOverChanged stores that preview as pending and returns
                        // before any preview. While the mouse is still there, the sysvar is set to
                        // 1, so this block sends PreviewActivateLayout for that tab's Name.
                        if (mPendingPreview != null)
                        {
                            ThumbnailActionData threadData = new ThumbnailActionData();
                            threadData.Action = ThumbnailActionData.ActionType.PreviewActivateLayout;
                            threadData.ActionTargetName = mPendingPreview.Name;

                            if (mPendingPreview.PerformThumbnailAction != null)
                            {
                                mPendingPreview.PerformThumbnailAction(threadData);
                            }
                            // Clearing the slot means a pending preview is activated at most once
                            // per hover.
                            mPendingPreview = null;
                        }
                    }
                }
            }            
        }

        // Static event handler for when IsMouseOverOnPreview property changes.
        // It tracks the current pending preview.
        private static void OnMouseOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ThumbnailPreview layout = sender as ThumbnailPreview;
            if (layout == null)
            {
                return;
            }

            // This runs before the FILETABTHUMBHOVER check, so a hover is recorded even while
            // previews are off. Because the slot is static, any change on a tab that is not first
            // or last clears it, and it holds one preview at most.
            if (layout.IsFirstOrLast)
            {
                // If this layout is the first or last layout in tab order, 
                // we set pending preview.
                mPendingPreview = layout;
            }
            else if (mPendingPreview != null)
            {
                // If this layout is not the first or last layout in the tab order.
                // Pending preview is removed immediately.
                mPendingPreview = null;
            }

            // We do everything above regardless of FILETABTHUMBHOVER.
            // But below we respect FILETABTHUMBHOVER
            bool isMouseOver = (bool)e.NewValue;
            // When the mouse leaves, the slot is cleared, even if the lines above had just set it
            // for a first or last tab. A later sysvar change then cannot preview a tab that is no
            // longer under the mouse.
            if (!isMouseOver)
            {
                mPendingPreview = null;
            }

            // If FILETABTHUMBHOVER set to 0, don't proceed.
            if ((short)Acap.GetSystemVariable("FILETABTHUMBHOVER") == 0)
            {
                // Returning here leaves any pending preview in place, so the system variable
                // handler can still activate it.
                return;
            }

            // If mouse is over the preview and the current layout is initialized,
            // perform preview.
            if (isMouseOver && layout.IsInitialized)
            {
                // A layout that is not initialized, or that has no callback, gets no preview even
                // when the sysvar is on.
                if (layout.PerformThumbnailAction != null)
                {
                    ThumbnailActionData threadData = new ThumbnailActionData();
                    threadData.Action = ThumbnailActionData.ActionType.PreviewActivateLayout;
                    threadData.ActionTargetName = layout.Name;

                    layout.PerformThumbnailAction(threadData);
                }
            }
        }

        // Helper method to invoke Publish callback
        private void Publish()
        {
            // Without a callback this does nothing. Otherwise it sends a Publish action that names
            // this preview's layout.
            if (PerformThumbnailAction == null)
            {
                return;
            }

            ThumbnailActionData threadData = new ThumbnailActionData();
            threadData.Action = ThumbnailActionData.ActionType.Publish;
            threadData.ActionTargetName = Name;

            PerformThumbnailAction(threadData);
        }

        // Helper method to invoke Plot callback
        private void Plot()
        {
            // This follows the same pattern as Publish, with the Plot action type.
            if (PerformThumbnailAction == null)
            {
                return;
            }

            ThumbnailActionData threadData = new ThumbnailActionData();
            threadData.Action = ThumbnailActionData.ActionType.Plot;
            threadData.ActionTargetName = Name;

            PerformThumbnailAction(threadData);
        }

        // Helper method to invoke ActivateLayout callback
        private void ActivateLayout()
        {
            // This follows the same pattern with ActivateLayout, which is a separate action type
            // from the hover-driven PreviewActivateLayout.
            if (PerformThumbnailAction == null)
            {
                return;
            }

            ThumbnailActionData threadData = new ThumbnailActionData();
            threadData.Action = ThumbnailActionData.ActionType.ActivateLayout;
            threadData.ActionTargetName = Name;

            PerformThumbnailAction(threadData);
        }
    }
}
