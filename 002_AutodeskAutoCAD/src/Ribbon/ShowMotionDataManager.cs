using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;


namespace Autodesk.AutoCAD.Ribbon
{
    class ShowMotionDataManager : QuickViewDataManager
    {
        private ShowMotionManager mSMManager;

        public ShowMotionDataManager( ShowMotionManager sm )
        {
            mSMManager = sm;
        }

        //
        // Returns a list of data for use by the list box in the quick view control.
        // Retrieve the data based on where we are in the hierarchy.
        //
        public override List<QuickViewData> GetListBoxData( int iLevel, int iPrevLevelItem )
        {
            List<QuickViewData> qvdList = new List<QuickViewData>( );

            if ( iLevel == 0 )
            {
                List<String> cat = new List<String>( );

                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                bool done = true;
                while ( done )
                {
                    done = false;
                    qvdList.Clear();
                    cat.Clear();
                    int categoryIndex = 0;
                    foreach ( ObjectId id in SMManager.GetSequenceIds( ) )
                    {
                        ViewTableRecord vtr = null;
                        bool id_open = false;
                        try
                        {
                            vtr = (ViewTableRecord)id.Open( OpenMode.ForRead );
                            id_open = true;

                            cat.Add( vtr.CategoryName );

                            QuickViewData qvd = new QuickViewData( iLevel, categoryIndex++ );
                            if ( vtr.CategoryName.Length == 0 )
                                qvd.ImageName = ResxResource.GetString(@"QV_ShowMotion_Cat_None");
                            else
                                qvd.ImageName = vtr.CategoryName;

                            qvd.HasChild = true;
                            qvdList.Add( qvd );

                            Bitmap thumbnailImage = vtr.Thumbnail;
                            qvd.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap( thumbnailImage );
                            qvd.Image.Freeze( ); // make the Bitmap cross-thread accessible
                            qvd.IsImageNameEditable = true;

                            BitmapImage bi = new BitmapImage( );
                            bi.BeginInit( );
                            bi.UriSource = new Uri( @"/AcWindows;component/Resources/Images/SMPlay.ico", UriKind.Relative );
                            bi.EndInit( );
                            qvd.LeftButtonImage = bi;

                            bi = new BitmapImage( );
                            bi.BeginInit( );
                            bi.UriSource = new Uri( @"/AcWindows;component/Resources/Images/SMGo.ico", UriKind.Relative );
                            bi.EndInit( );
                            qvd.RightButtonImage = bi;
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                        	if (ex.ErrorStatus == ErrorStatus.NotOpenForRead)
                            {
                                // the ObjectId is valid but probably because the object's pointer has a stale address. Update the pointer and try again.
                                SMManager.UpdateCachedData( );
                                done = true;
                                break; // start over from beginning of this foreach
                            }
                        }
                        catch (NullReferenceException) {}
                        finally
                        {
                            if ( id_open )
                                vtr.Close( );
                        }
                    }
                }
            }
            else if ( iLevel == 1 )
            {
                SMManager.PlayMode playMode = default( SMManager.PlayMode );
                SMManager.PlayAction playAction = default( SMManager.PlayAction );
                string playState = null;
                string playCategory = null;
                bool duration = false;
                SMManager.GetPlayStatus( ref playState, ref playCategory, ref playMode, ref playAction, ref duration );

                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                ShowMotionViewsControl smc = (ShowMotionViewsControl)this.mSMManager.SMControl;

                Array ids = SMManager.GetShotIds( smc.ActiveCategoryName );
                if ( ids.Length == 0 )
                {
                    // this means there are no shots on the active category. Probably the user deleted the last shot. Active category has been removed too.

                    // this is a pathalogical scenario so do something silly, land on the first category.
                    smc.NodeIndexArray = 0;

                    ids = SMManager.GetSequenceIds();

                    // it is possible that the user removed all of the shots. Handle that gracefully.
                    if ( ids.Length != 0 )
                    {
                        // Make first category active.
                        ObjectId id = (ObjectId)ids.GetValue( 0 );

                        ViewTableRecord vtr = null;
                        bool id_open = false;
                        try
                        {
                            vtr = (ViewTableRecord)id.Open( OpenMode.ForRead );
                            id_open = true;
                            ids = SMManager.GetShotIds( vtr.CategoryName );
                            smc.ActiveCategoryName = vtr.CategoryName;
                        }
                        catch
                        // this one is already empty. Let AutoCAD decide what it should do with it.
                        { }
                        finally
                        {
                            if ( id_open )
                                vtr.Close();
                        }
                    }
                }

                bool done = true;
                while ( done )
                {
                    done = false;
                    qvdList.Clear();
                    int shotIndex = 0;
                    foreach (ObjectId id in ids)
                    {
                        ViewTableRecord vtr = null;
                        bool id_open = false;
                        try
                        {
                            vtr = (ViewTableRecord)id.Open( OpenMode.ForRead );
                            id_open = true;

                            QuickViewData qvd = new QuickViewData( iLevel, shotIndex++ );
                            qvd.ImageName = vtr.Name;
                            qvd.HasChild = false;
                            qvd.IsImageNameEditable = true;
                            qvdList.Add( qvd );

                            // create a custom thumbnail if we are playing and the item is in the play state
                            if ( playState == qvd.ImageName &&
                                 playAction != SMManager.PlayAction.Pause ) // excluding the paused one. Paused one needs to be tappable. It wouldn't be if we show the playmask on it.
                            {
                                // Use a custom thumbnail
                                const int width = 256;
                                const int height = 256;

                                Bitmap bmp = new Bitmap( width, height, PixelFormat.Format32bppArgb );
                                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage( bmp );

                                Bitmap thumbnailImage = vtr.Thumbnail;

                                // draw the thumbnail in the middle
                                int x = 0;
                                int y = 0;
                                int w = 0;
                                int h = 0;
                                double ratio = (double)thumbnailImage.Width / thumbnailImage.Height;
                                double dRatio = (double)width / height;
                                if ( ratio > dRatio )
                                {
                                    w = width;
                                    h = (int)(w * thumbnailImage.Height / thumbnailImage.Width);
                                    y = (height - h) / 2;
                                }
                                else
                                {
                                    h = height;
                                    w = (int)(h * ratio);
                                    x = (width - w) / 2;
                                }
                                graphics.DrawImage( thumbnailImage, x, y, w, h );
                                qvd.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap( bmp );

                                // now overlay the play mask
                                graphics.DrawImage( smc.GetPlayMaskImage(), 0, 0, width, height );

                                qvd.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap( bmp );
                                graphics.Dispose( );
                                bmp.Dispose( );

                                BitmapImage bi = new BitmapImage( );
                                bi.BeginInit( );
                                bi.UriSource = new Uri( @"/AcWindows;component/Resources/Images/SMPlay.ico", UriKind.Relative );
                                bi.EndInit( );
                                qvd.LeftButtonImage = bi;

                                bi = new BitmapImage( );
                                bi.BeginInit( );
                                bi.UriSource = new Uri( @"/AcWindows;component/Resources/Images/SMGo.ico", UriKind.Relative );
                                bi.EndInit( );
                                qvd.RightButtonImage = bi;
                            }
                            else
                            {
                                Bitmap thumbnailImage = vtr.Thumbnail;
                                qvd.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap( thumbnailImage );
                            }
                            qvd.Image.Freeze( ); // make the Bitmap cross-thread accessible
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            if (ex.ErrorStatus == ErrorStatus.NotOpenForRead)
                            {
                                // the ObjectId is valid but probably because the object's pointer has a stale address. Update the pointer and try again.
                                SMManager.UpdateCachedData();
                                done = true;
                                break; // start over from beginning of this foreach
                            }
                        }
                        catch ( NullReferenceException ) {}
                        finally
                        {
                            if ( id_open )
                                vtr.Close( );
                        }
                    }
                }
            }
            return qvdList;
        }
    }
}
