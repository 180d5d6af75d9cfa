/*
 * Scans the assembly directory for DLLs, loads each one and turns its concrete types into menu
 * entries. A type that implements ICuiDockableContent becomes a content entry. Failing that, a
 * type that implements ICuiActionExecuteNotifier becomes an action entry. The instance comes from
 * a public static method named by CuiActionAccessPoint.SingletonMethodAccessPoint, or else from a
 * public parameterless constructor. Entries pile up in mEntryList in the order they are found. The
 * constructor sets the directory, LoadCUIEntries fills the list, and GetCUIEntries copies it out.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using CSharpUtilities;
using MaxCustomControls;

namespace ManagedBootstrap
{
    partial class ManagedBootstrapLoader
    {
        /// <summary>
        /// Entries are never cleared here, so calling LoadCUIEntries twice adds each type a second
        /// time.
        /// </summary>
        List<ManagedCUIEntry> mEntryList = new List<ManagedCUIEntry>();
        String mAssemblyDirectory;

        public ManagedBootstrapLoader()
        {
             new CultureDataWorkaround();

            InitAssemblyDirectory();
        }

        // Finds all assemblies in the directory that define a suitable entry
        public void LoadCUIEntries()
        {
            // A missing directory yields no entries rather than an exception.
            if (Directory.Exists(mAssemblyDirectory))
            {
                string[] files = Directory.GetFiles(mAssemblyDirectory, "*.dll");
                for (int i = 0; i < files.Length; ++i)
                {
                    string file = files[i];
                    ProcessFileEntry(file);
                }
            }
        }

        public ManagedCUIEntry[] GetCUIEntries()
        {
            return ArrayProducer.ToArray<ManagedCUIEntry>(mEntryList);
        }

        void ProcessFileEntry(string aFile)
        {
            if (null != aFile)
            {
                try
                {
                    // A throw from loading, from GetTypes, or from a type's singleton method,
                    // constructor or cast ends up in the catch below. That abandons the file's
                    // remaining types but keeps the entries already added.
                    System.Type[] types = Assembly.LoadFile(aFile).GetTypes();
                    TypeFilter dockableFilter = new TypeFilter(InterfaceFilter<MaxCustomControls.ICuiDockableContent>.FilterMethod);
                    TypeFilter actionExecuteNotifyFilter = new TypeFilter(InterfaceFilter<MaxCustomControls.ICuiActionExecuteNotifier>.FilterMethod);

                    foreach (System.Type type in types)
                    {
                        // Dockable content is tried first, so a type that implements both
                        // interfaces becomes only a content entry. If its instance comes back
                        // null, the type is then tried as an action.
                        if (ProcessDockableEntry(type, dockableFilter))
                        {
                        }
                        else if (ProcessActionEntry(type, actionExecuteNotifyFilter))
                        {
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // The assert only fires in debug builds, so release builds skip a failing file
                    // without notice.
                    Debug.Assert(false, e.ToString());
                }
            }
        }

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ProcessDockableEntry(System.Type aType, TypeFilter aFilter)
        {
            if ((null != aType) && (!aType.IsAbstract))
            {
                // FindInterfaces lists every interface the type implements, inherited ones
                // included, and keeps only those the filter accepts.
                System.Type[] interfaces = aType.FindInterfaces(aFilter, null);
                if (0 < interfaces.Length)
                {
                    ICuiDockableContent c = null;

                    // Create the instance
                    MethodInfo mi = aType.GetMethod(CuiActionAccessPoint.SingletonMethodAccessPoint);
                    // A singleton method takes precedence over the constructor, and a null result
                    // from it leaves no entry.
                    if (null != mi)
                    {
                        c = (ICuiDockableContent)mi.Invoke(null, null);
                    }
                    else
                    {
                        // Types with neither a singleton method nor a public parameterless
                        // constructor produce nothing.
                        ConstructorInfo ci = aType.GetConstructor(System.Type.EmptyTypes);
                        if (null != ci)
                        {
                            c = (ICuiDockableContent)ci.Invoke(null);
                        }
                    }

                    if (null != c)
                    {
                        ManagedCUIContentEntry e = new ManagedCUIContentEntry(c);
                        mEntryList.Add(e);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool ProcessActionEntry(System.Type aType, TypeFilter aFilter)
        {
            if ((null != aType) && (!aType.IsAbstract))
            {
                // The instance is created the same way as in ProcessDockableEntry, but it is
                // wrapped as an action entry.
                System.Type[] interfaces = aType.FindInterfaces(aFilter, null);
                if (0 < interfaces.Length)
                {
                    ICuiActionExecuteNotifier an = null;

                    // Create the instance
                    MethodInfo mi = aType.GetMethod(CuiActionAccessPoint.SingletonMethodAccessPoint);
                    if (null != mi)
                    {
                        an = (ICuiActionExecuteNotifier)mi.Invoke(null, null);
                    }
                    else
                    {
                        ConstructorInfo ci = aType.GetConstructor(System.Type.EmptyTypes);
                        if (null != ci)
                        {
                            an = (ICuiActionExecuteNotifier)ci.Invoke(null);
                        }
                    }

                    if (null != an)
                    {
                        ManagedCUIActionEntry e = new ManagedCUIActionEntry(an);
                        mEntryList.Add(e);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }

    class InterfaceFilter<T>
    {
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool FilterMethod(Type typeObj, Object criteriaObj)
        {
            // This is an exact type match and the criteria object is ignored, so only the
            // interface T itself passes.
            return (typeof(T) == typeObj);
        }
    }
}
