using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using MaxCustomControls;

// The module's CUI part that the host reaches through the native classes: the class descriptor and
// the plug-in instance it asks for, the action items made for the CUI entries (the host runs them and
// reads their state through the functions below), and the factory of the dockable frames.
internal partial class ModuleGlobals
    {
    internal static bool CuiEntriesPending = true;
    internal static unsafe ManagedBootstrap.ManagedCUIFrameFactory* CuiFrameFactoryInstance;
    internal static unsafe ManagedBootstrap.ManagedBootstrapClassDesc* ClassDescInstance;
    internal static unsafe ManagedBootstrap.ManagedBootstrapPlugin* PluginInstance;

    // The class descriptor of the plug-in, as the host asks for it when it loads the module.
    internal static unsafe ManagedBootstrap.ManagedBootstrapClassDesc* GetClassDesc()
    {
        if (ClassDescInstance == null)
        {
            ClassDescInstance = (ManagedBootstrap.ManagedBootstrapClassDesc*)Marshal.AllocHGlobal(sizeof(ManagedBootstrap.ManagedBootstrapClassDesc));
            ClassDescInstance->mActionItems = 0L;
        }
        return ClassDescInstance;
    }
    internal static unsafe ManagedBootstrap.ManagedBootstrapPlugin* GetPluginInstance()
    {
        if (PluginInstance == null)
        {
            PluginInstance = (ManagedBootstrap.ManagedBootstrapPlugin*)Marshal.AllocHGlobal(sizeof(ManagedBootstrap.ManagedBootstrapPlugin));
        }
        return PluginInstance;
    }
    // The host has started: the CUI entries are loaded and each does its start-up part.
    internal static unsafe void HandleStartup(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        EnsureCuiEntriesLoaded(i);
        int count = GetActionItemCount(i);
        for (int i2 = 0; i2 < count; i2++)
        {
            try
            {
                GetActionItemEntry(GetActionItem(i, i2)).ExecuteAtStartup();
            }
            catch (System.Exception e)
            {
                Debug.Assert(false, e.ToString());
            }
        }
    }
    // Makes the action item of a CUI entry and adds it to the class descriptor's action items; its id
    // is the short hash of the action's type name.
    internal static unsafe void RegisterCuiEntry(ManagedBootstrap.ManagedBootstrapClassDesc* i, ManagedBootstrap.ManagedCUIEntry aEntry)
    {
        ManagedBootstrap.ManagedBootstrapActionItem* item = (ManagedBootstrap.ManagedBootstrapActionItem*)Marshal.AllocHGlobal(sizeof(ManagedBootstrap.ManagedBootstrapActionItem));
        IntPtr inst = (IntPtr)GCHandle.Alloc(aEntry);
        item->mEntry = (long)inst;
        item->mId = ComputeHashShort(aEntry.Action.GetType().FullName);
        GetActionItems(i).Add((IntPtr)item);
    }
    internal static unsafe List<IntPtr> GetActionItems(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        if (i->mActionItems == 0L)
        {
            IntPtr inst = (IntPtr)GCHandle.Alloc(new List<IntPtr>());
            i->mActionItems = (long)inst;
        }
        GCHandle handle = (GCHandle)new IntPtr(i->mActionItems);
        return (List<IntPtr>)handle.Target;
    }
    internal static unsafe int GetActionItemCount(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        return GetActionItems(i).Count;
    }
    internal static unsafe ManagedBootstrap.ManagedBootstrapActionItem* GetActionItem(ManagedBootstrap.ManagedBootstrapClassDesc* i, int index)
    {
        return (ManagedBootstrap.ManagedBootstrapActionItem*)GetActionItems(i)[index];
    }
    internal static unsafe ManagedBootstrap.ManagedCUIEntry GetActionItemEntry(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        GCHandle handle = (GCHandle)new IntPtr(i->mEntry);
        return (ManagedBootstrap.ManagedCUIEntry)handle.Target;
    }
    internal static unsafe int GetActionItemId(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        return i->mId;
    }
    internal static unsafe string GetActionItemName(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        return GetActionItemEntry(i).Action.GetType().FullName;
    }
    internal static unsafe int ExecuteActionItem(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        GetActionItemEntry(i).Execute();
        return 1;
    }
    internal static unsafe int IsActionItemEnabled(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        return GetActionItemEntry(i).IsEnabled() ? 1 : 0;
    }
    internal static unsafe int IsActionItemChecked(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        return GetActionItemEntry(i).IsChecked() ? 1 : 0;
    }
    internal static unsafe int IsActionItemVisible(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        return GetActionItemEntry(i).IsVisible() ? 1 : 0;
    }
    // The factory of the dockable frames, made when a content first asks for its frame.
    internal static unsafe ManagedBootstrap.ManagedCUIFrameFactory* GetCuiFrameFactory()
    {
        if (CuiFrameFactoryInstance == null)
        {
            ManagedBootstrap.ManagedCUIFrameFactory* i = (ManagedBootstrap.ManagedCUIFrameFactory*)@new((ulong)sizeof(ManagedBootstrap.ManagedCUIFrameFactory));
            IntPtr inst = (IntPtr)GCHandle.Alloc(new Dictionary<string, IntPtr>());
            i->mFrames = (long)inst;
            CuiFrameFactoryInstance = i;
        }
        return CuiFrameFactoryInstance;
    }
    // The frame of a content by its window title: a frame window of the host with the content's
    // element in it, made the first time.
    internal static unsafe ManagedBootstrap.ManagedCUIFrame* CreateCuiFrameForContent(ManagedBootstrap.ManagedCUIFrameFactory* i, ICuiDockableContent aContent, string aTitle)
    {
        GCHandle handle = (GCHandle)new IntPtr(i->mFrames);
        Dictionary<string, IntPtr> frames = (Dictionary<string, IntPtr>)handle.Target;
        IntPtr found;
        if (frames.TryGetValue(aTitle, out found))
        {
            return (ManagedBootstrap.ManagedCUIFrame*)found;
        }
        FrameworkElement element = (FrameworkElement)Activator.CreateInstance(aContent.ContentType);
        ManagedBootstrap.WPFManagedCUIFrame* frame = (ManagedBootstrap.WPFManagedCUIFrame*)@new((ulong)sizeof(ManagedBootstrap.WPFManagedCUIFrame));
        IntPtr title = Marshal.StringToHGlobalAnsi(aTitle);
        frame->mHwnd = CreateCUIFrameWindow(GupMaxWindow((GUP*)GetPluginInstance()), (sbyte*)title, 0, 0, 250, 400);
        Marshal.FreeHGlobal(title);
        HwndSourceParameters parameters = new HwndSourceParameters(aTitle);
        parameters.ParentWindow = (IntPtr)frame->mHwnd;
        parameters.WindowStyle = 0x50000000; // WS_CHILD | WS_VISIBLE
        HwndSource source = new HwndSource(parameters);
        source.RootVisual = element;
        frame->mSource = (long)(IntPtr)GCHandle.Alloc(source);
        frame->mListener = (long)(IntPtr)GCHandle.Alloc(new ManagedBootstrap.WPFManagedElementListener(element, frame));
        frames[aTitle] = (IntPtr)frame;
        return (ManagedBootstrap.ManagedCUIFrame*)frame;
    }
    // Floats the frame where it is and lets the frame manager show it.
    internal static unsafe void ShowCuiFrame(ManagedBootstrap.WPFManagedCUIFrame* i)
    {
        tagRECT rect;
        GetWindowRect(i->mHwnd, &rect);
        CUIFrameMgr* mgr = GetCUIFrameMgr();
        CUIFrameMgrFloatWindow(mgr, i->mHwnd, &rect, 1);
        CUIFrameMgrRefresh(mgr, 1);
    }
    internal static unsafe void RecalcCuiFrameLayout(ManagedBootstrap.WPFManagedCUIFrame* i)
    {
        InvalidateRect(i->mHwnd, null, 1);
        CUIFrameMgrRecalcLayout(GetCUIFrameMgr(), 1);
    }
    internal static unsafe void DestroyCuiFrameFactory(ManagedBootstrap.ManagedCUIFrameFactory* i)
    {
        GCHandle handle = (GCHandle)new IntPtr(i->mFrames);
        Dictionary<string, IntPtr> frames = (Dictionary<string, IntPtr>)handle.Target;
        foreach (IntPtr frame in frames.Values)
        {
            DestroyCuiFrame((ManagedBootstrap.WPFManagedCUIFrame*)frame);
        }
        frames.Clear();
        handle.Free();
        i->mFrames = 0L;
    }
    internal static unsafe void DestroyCuiFrame(ManagedBootstrap.WPFManagedCUIFrame* i)
    {
        GCHandle listener = (GCHandle)new IntPtr(i->mListener);
        ((ManagedBootstrap.WPFManagedElementListener)listener.Target).Detach();
        listener.Free();
        GCHandle source = (GCHandle)new IntPtr(i->mSource);
        ((HwndSource)source.Target).Dispose();
        source.Free();
        DestroyWindow(i->mHwnd);
        DeleteObject((void*)i);
    }
}
