/*
 * Lets the native side put text on the system clipboard. The constructor registers this object and
 * a native interface under "s3eClipboard" and binds a shim to it.
 */
using System;
using System.Windows;
using s3e_native;

namespace Evnoren.App
{
    internal class s3eClipboard : IManagedS3EClipboardAPI
    {
        #region Members

        s3eAPIManager  m_APIManager;
        private s3eClipboardShim m_Shim;
        private s3eClipboardNativeInterface m_Native;
        private MainPage m_Page;

        #endregion Members


        #region Constructor

        public s3eClipboard(s3eAPIManager apiManager, MainPage mainPage)
        {
            m_Page = mainPage;
            m_APIManager = apiManager;

            // Register Managed interface
            m_APIManager.RegisterManagedAPI("s3eClipboard", this);

            // Register the Native interface
            m_Native = new s3eClipboardNativeInterface();
            m_APIManager.RegisterNativeAPI("s3eClipboard", m_Native);

            // Create the SHIM
            m_Shim = new s3eClipboardShim();
            m_Shim.Init(this);
        }

        #endregion Constructor

        #region IManagedS3EClipboardAPI Members

        /// <summary>
        /// The copy is queued to the page's UI thread and runs later, so true only means the call
        /// was queued. An exception from Clipboard.SetText on that thread never reaches this catch.
        /// </summary>
        public bool SetText(string text)
        {
            try
            {
                m_Page.Dispatcher.BeginInvoke(() =>
                {
                    Clipboard.SetText(text);
                });
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion IManagedS3EClipboardAPI Members
    };
}
