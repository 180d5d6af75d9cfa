// Stand-in for the CAD host's side of the InfoCenter and web services, as the InfoCenter connector and
// the Exchange commands of 002 (AcWindows) use them: the host's InfoCenter object
// (Autodesk.AutoCAD.AcInfoCenterConn), web-service helpers, download services and usage logging
// (Autodesk.AutoCAD.Internal), and start-up events
// (Autodesk.AutoCAD.Diagnostics). Plain: values are the ones a test sets; calls are recorded.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public delegate void InfoToolbarMoveDelegate();

    public delegate void InfoToolbarResizeTo(int width);

    // The host's InfoCenter object: its start width, frame delegates, focus flag and product data.
    public partial class InfoCenter
    {
        internal readonly List<bool> SizeChanges = new List<bool>();
        internal readonly List<string> SubAwareLaunches = new List<string>();

        public int mInitWidth;
        public InfoToolbarMoveDelegate m_pToolbarMoveDelegate;
        public InfoToolbarResizeTo m_pToolbarResizeDelegate;

        public object Host { get; set; }
        public bool KeepFocus { get; set; }
        public string SubAwareClientInfo { get; set; }
        public string UPIXMLData { get; set; }

        public void InfoToolbarSizeChanged(bool expanded) { SizeChanges.Add(expanded); }

        public void LaunchSubAwareModule(short resReqId, string courseId, string moduleId)
        {
            SubAwareLaunches.Add(resReqId + "|" + courseId + "|" + moduleId);
        }
    }
}

namespace Autodesk.AutoCAD.InfoCenter
{
    // Named only by a using directive of the InfoCenter connector.
    internal static class InfoCenterNamespace
    {
    }
}

namespace Autodesk.AutoCAD.Internal.ExchangeXamlPalette
{
    // Named only by a using directive of the InfoCenter connector.
    internal static class ExchangeXamlPaletteNamespace
    {
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using Autodesk.AutoCAD.AcInfoCenterConn;

    public static partial class Application
    {
        internal static readonly List<string> SearchQueries = new List<string>();

        public static InfoCenter InfoCenter { get; } = new InfoCenter();

        public static void PostSearchQuery(string query) { SearchQueries.Add(query); }
    }
}

namespace Autodesk.AutoCAD.Diagnostics
{
    public static partial class PERF_PROVIDER_AUTOCAD
    {
        internal static int Events;

        public static void EventWriteStartLoadInfoCenterEvent() { Events++; }

        public static void EventWriteEndLoadInfoCenterEvent() { Events++; }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public delegate void UiCallback();

    public enum FalseTrueType
    {
        FalseType = 0,
        TrueType = 1,
    }

    public enum WebServicesRequestUrlCode
    {
        ExchangeServices,
    }

    // The host's web services: sign-in state, service addresses and signed browser addresses. A test
    // sets the addresses and the signing prefix.
    public static partial class WSUtils
    {
        internal static bool LoggedIn;
        internal static int Logins;
        internal static readonly Dictionary<WebServicesRequestUrlCode, string> Urls = new Dictionary<WebServicesRequestUrlCode, string>();
        internal static string SignPrefix;

        public static bool IsLoggedIn() => LoggedIn;

        public static bool Login()
        {
            Logins++;
            return LoggedIn;
        }

        public static string GetUrl(WebServicesRequestUrlCode code)
        {
            string url;
            return Urls.TryGetValue(code, out url) ? url : string.Empty;
        }

        public static string SignUrlForBrowser(string url, bool encode) => string.IsNullOrEmpty(SignPrefix) ? string.Empty : SignPrefix + url;
    }

    public partial class Utils
    {
        internal static bool LangPackSupported;
        internal static readonly List<UiCallback> StartupUiCallbacks = new List<UiCallback>();

        public static bool IsLangPackSupported() => LangPackSupported;

        // Keeps the callback for the host to run once its UI is up.
        public static bool RegisterStartupUiCallback(double delaySeconds, UiCallback callback, int interval)
        {
            StartupUiCallbacks.Add(callback);
            return true;
        }

        public static IntPtr GetApplicationFrameHWnd() => IntPtr.Zero;
    }

    public partial class CipUtils
    {
        internal readonly List<string> IcLogged = new List<string>();

        public void LogIcQuery(string query, int paletteIndex) { IcLogged.Add("IcQuery|" + query + "|" + paletteIndex); }

        public void LogIcLaunch(object type, string group, string category, string title, string url)
        {
            IcLogged.Add("IcLaunch|" + type + "|" + group + "|" + category + "|" + title + "|" + url);
        }

        public void SetUaLaunchType(string launchType) { IcLogged.Add("UaLaunchType|" + launchType); }
    }

    // The host's material-library download service: its state and sizes as a test sets them.
    public static partial class MLibDownloadUtils
    {
        internal static string State = "";
        internal static double TotalSize;
        internal static double CurrentSize;
        internal static UiCallback TimerCallback;
        internal static readonly List<string> Calls = new List<string>();

        public static void RegisterTimerCallback(UiCallback callback) { TimerCallback = callback; }
        public static void CancelDownloadJob() { Calls.Add("Cancel"); }
        public static bool IsMLibDownloading() => State == "Downloading";
        public static bool IsMLibDownloadComplete() => State == "DownloadComplete";
        public static bool IsMLibExtracting() => State == "Extracting";
        public static bool IsMLibReadyToInstall() => State == "ReadyToInstall";
        public static bool IsMLibError() => State == "Error";
        public static bool IsMLibCancelled() => State == "Cancelled";
        public static double DownloadTotalSize() => TotalSize;
        public static double DownloadCurrentSize() => CurrentSize;
        public static void BeginToExtract() { Calls.Add("BeginToExtract"); }
        public static void DownloadServiceStartUp() { Calls.Add("StartUp"); }
        public static void DownloadServicEndUp() { Calls.Add("EndUp"); }
        public static void ShowErrorTaskDialog() { Calls.Add("ShowErrorTaskDialog"); }
    }

    // The host's plug-in download service: the jobs cancelled.
    public static partial class AppLoaderDownloadUtils
    {
        internal static readonly List<uint> Cancelled = new List<uint>();

        public static void CancelDownloadJob(uint token) { Cancelled.Add(token); }
    }
}
