/*
 * Two commands open web pages in the default browser: EXCHANGE opens the store home page from
 * ExchangeSettings, and OpenUrl opens an address typed at the command line. When the
 * ONLINEUSERNAME system variable is nonempty, the address first has its query string encoded by
 * EncodeQueryString and is then signed through WSUtils. An empty result at any step falls back to
 * the unsigned address.
 */
using System;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;
using Microsoft.Win32;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using System.Diagnostics;


namespace Autodesk.AutoCAD.ExchangeServices
{
    class Commands
    {
        [CommandMethod("EXCHANGE", CommandFlags.Transparent | CommandFlags.NoUndoMarker | CommandFlags.NoBlockEditor | CommandFlags.NoActionRecording)]
        public static void OpenExchangeHomePage()
        {
            // An empty home page address makes the command do nothing.
            string uri = ExchangeSettings.Instance.HomePageUrl;
            if(!string.IsNullOrEmpty(uri))
            {
                // Only add token if we are logged in
                if(!string.IsNullOrEmpty(Autodesk.AutoCAD.Ribbon.Util.GetSysVarSafely<string>("ONLINEUSERNAME", null)))
                {
                    string originalUri = EncodeQueryString(uri);
                    if(!string.IsNullOrEmpty(originalUri))
                    {
                        // If signing returns empty, uri keeps the original unsigned address, not
                        // the encoded one.
                        string signedUri = WSUtils.SignUrlForBrowser(originalUri, false);
                        if (!string.IsNullOrEmpty(signedUri))
                        {
                            uri = signedUri;
                        }
                    }
                }

                // Only open URI if it's valid (it should be...)
                if (!string.IsNullOrEmpty(uri))
                {
                    // Process.Start with a URL hands it to the shell, which opens the registered
                    // handler, normally the default browser.
                    Process.Start(uri);
                }
            }
        }

        [CommandMethod("OpenUrl", CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.NoActionRecording)]
        public static void OpenUrl()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The empty prompt prints no text; the address is read as the next string input, which
            // ends at a space, and a cancelled prompt ends the command with nothing opened.
            PromptResult pr = ed.GetString("");
            if (pr.Status == PromptStatus.OK)
            {
                string url = pr.StringResult;
                if (!string.IsNullOrEmpty(url))
                {
                    // Only add token if we are logged in
                    if (!string.IsNullOrEmpty(Autodesk.AutoCAD.Ribbon.Util.GetSysVarSafely<string>("ONLINEUSERNAME", null)))
                    {
                        // Encode the URL before signing it.
                        string originalUri = EncodeQueryString(url);
                        if (!string.IsNullOrEmpty(originalUri))
                        {
                            string signedUri = WSUtils.SignUrlForBrowser(originalUri, false);
                            if (!string.IsNullOrEmpty(signedUri))
                            {
                                url = signedUri;
                            }
                        }
                    }

                    // Only open URI if it's valid (it should be...)
                    if (!string.IsNullOrEmpty(url))
                    {
                        Process.Start(url);
                    }
                }
            }
        }

        /// <summary>
        /// Encodes a URL string so it can be used as the value for a token.
        /// This method checks the original URL for a query string. If there is none,
        /// the URL is returned unchanged.
        /// If there is a query string, it will encode only the QS, not the entire URL.
        /// </summary>
        /// <param name="url">The URL to encode.</param>
        private static string EncodeQueryString(string url)
        {
            // Null or empty input gives null, which both callers treat as a failure and keep the
            // unsigned address.
            if (string.IsNullOrEmpty(url))
                return null;

            // Look for the query string delimiter character
            int index = url.IndexOf('?');
            
            // If we didn't find it, return the original string
            if (index < 0)
                return url;

            // Extract the query string itself from the orginal URL, and 
            // encode that; then put it back together w/ the remainder of
            // the original URL
            string qs = url.Substring(index);
            string newUrl = url.Substring(0, index) + System.Web.HttpUtility.UrlEncode(qs);
            return newUrl;
        }

    }
}
