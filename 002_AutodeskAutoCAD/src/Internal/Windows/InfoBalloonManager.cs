/*
 * Keeps one shared manager and one queue, both created together on the first GetManager call, so
 * the queue exists before any request can arrive. Queued requests keep their order and are
 * delivered first in, first out once FlushQueue runs with a listener attached.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
    // A Singleton responsible for managing the info balloon. Requests made while nobody
    // listens to OnShowInfoBalloon are queued, and FlushQueue passes them on once a
    // listener is attached.
    public class InfoBalloonManager
    {
        // Singleton
        public static InfoBalloonManager GetManager()
        {
            if (mInstance == null)
            {
                mInstance = new InfoBalloonManager();
                mQueue = new Queue<InfoBalloonEventArgs>();
            }

            return mInstance;
        }
        
        // Raises OnShowInfoBalloon if there is a listener,
        // otherwise the request is queued
        public void ShowInfoBalloon(InfoBalloonEventArgs args)
        {
            if(OnShowInfoBalloon != null)
                OnShowInfoBalloon(this, args);
            else
                mQueue.Enqueue(args);
        }

        public void FlushQueue()
        {
            // A listener that detaches during delivery makes ShowInfoBalloon queue that request
            // again at the back, and the loop stops on its next check.
            while (OnShowInfoBalloon != null && mQueue.Count > 0)
            {
                    InfoBalloonEventArgs args = mQueue.Dequeue();
                    ShowInfoBalloon(args);
            }
        }

        public event ShowInfoBalloonDelegate OnShowInfoBalloon;

        private static InfoBalloonManager mInstance;
        private static Queue<InfoBalloonEventArgs> mQueue;
        
        private InfoBalloonManager()
        {
        }
    }
}
