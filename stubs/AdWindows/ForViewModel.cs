// Stand-in for the UI library AdWindows: the InfoCenter product data and help request that the InfoCenter
// connector of 002 (AcWindows) uses. Only the
// members those callers use; objects keep the values set on them. Compiled only (WPF); not the library.
using System;
using System.Globalization;

namespace Autodesk.Internal.InfoCenter
{
    // What the InfoCenter knows of the product it runs in.
    public class ProductProfile
    {
        public string UserDataFilePath { get; set; }
        public string ProductHKCUPath { get; set; }
        public string ProductHKLMPath { get; set; }
        public string Locale { get; set; }
        public string SerialNumber { get; set; }
        public string ProductPath { get; set; }
        public string ProductMsiGuid { get; set; }
        public string ProductNameVersion { get; set; }
        public string ProductName { get; set; }
        public string ProductLine { get; set; }
        public string Release { get; set; }
    }

    // The product side of the communication center, handed to the InfoCenter when it is made.
    public interface ICommunicationCenterConnector
    {
        ProductProfile GetProductProfile();
        string ProductRootKey { get; }
        string SubAwareClientInfo { get; }
        void LaunchSubAwareModule(short resReqId, string courseId, string moduleId);
        CultureInfo CurrentUICulture();
        string CurrentProfileKey { get; }
        string SubAwareServiceUrl { get; }
        string SearchServiceUrl { get; }
        event EventHandler<EventArgs> CurrentProfileChanged;
    }

    // A help request from the InfoCenter: a topic of a help file, or an address.
    public class HelpEventArgs : EventArgs
    {
        public bool IsChmFile { get; set; }
        public string ChmFilename { get; set; }
        public string Topic { get; set; }
        public string Uri { get; set; }
    }
}
