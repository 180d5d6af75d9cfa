using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Automation;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    class CommandLineBitmapCache
    {
    #region Singleton

    //This is a thread-safe single instance object. Any call to Instance() will not create the object, unless
    //its first access
    // Static constructor is guaranteed to run only once when the app starts
    public static CommandLineBitmapCache Instance { get; private set; }

    static CommandLineBitmapCache()
    {
      Instance = new CommandLineBitmapCache();
    }

    #endregion

    #region Properties

    private Dictionary<int, WeakReference> Cache {get; set;}
    #endregion

    private CommandLineBitmapCache()
    {
      Cache = new Dictionary<int, WeakReference>();
    }

    public ImageSource GetCommandImage(System.IntPtr imagePtr)
    {
      if (imagePtr == System.IntPtr.Zero)
      {
        return null;
      }

      int key = imagePtr.ToInt32();

      WeakReference valueRef;
      if (Cache.TryGetValue(key, out valueRef))
      {
        ImageSource img = valueRef.Target as ImageSource;

        if (img != null)
        {
          return img;
        }
        else
        {
          Cache.Remove(key);
        }
      }


      ImageSource image = Imaging.CreateBitmapSourceFromHBitmap(
                                 imagePtr,
                                 IntPtr.Zero,
                                 Int32Rect.Empty,
                                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

      Cache[key] = new WeakReference(image);

      return image;

    }

    //Haven't added any special logic to invalidate this cache, as this would be created again small amount of time. 
    //Leaving this here for future use.
    private void Invalidate()
    {
      Cache.Clear();
    }
  }

}
