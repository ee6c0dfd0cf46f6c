/*
 * Reads a line of text from the user for native code that waits for the answer. The managed method
 * queues a ReadStringDialog on the page's UI thread together with a TaskCompletionSource, then
 * blocks its own thread until that task completes. A non-null string counts as input.
 */
using System;

// Phone specific libs
using System.Windows;
using System.Windows.Controls;


using System.Threading.Tasks;


using s3e_native;



namespace Evnoren.App
{
    internal class s3eOSReadString : IManagedS3EOSReadStringAPI
    {

        s3eAPIManager m_APIManager;
        s3eOSReadStringShim m_Shim;
        s3eOSReadStringNativeInterface m_Native;
        MainPage m_Page;


        public s3eOSReadString(s3eAPIManager apiManager, MainPage mainPage)
        {
            m_Page = mainPage;
            m_APIManager = apiManager;
            m_APIManager.RegisterManagedAPI("s3eOSReadString", this);

            m_Native = new s3eOSReadStringNativeInterface();
            m_APIManager.RegisterNativeAPI("s3eOSReadString", m_Native);

            m_Shim = new s3eOSReadStringShim();
            m_Shim.Init(this);

        }

        /// <summary>
        /// Every value other than the default is a separate bit, so values can be ORed: PASSWORD
        /// with NUMBER gives 9.
        /// </summary>
        public enum s3eKeypadStyles
        {
            S3E_OSREADSTRING_FLAG_DEFAULT = 0,          /*!< Default Readstring Layout */
            S3E_OSREADSTRING_FLAG_PASSWORD = 1,         /*!< Readstring layout for entering passwords */
            S3E_OSREADSTRING_FLAG_EMAIL = 2,            /*!< Readstring layout for entering email addresss */
            S3E_OSREADSTRING_FLAG_URL = 4,              /*!< Readstring layout for entering URLs */
            S3E_OSREADSTRING_FLAG_NUMBER = 8            /*!< Readstring layout for entering numbers */
        }


        public bool s3eOSReadStringUTF8_managed(string prompt, string defaultValue, int flags, out string result)
        {
            bool             ret = false;
        
            result = "";
            try
            {
                var tcs = new TaskCompletionSource<string>();
                m_Page.Dispatcher.BeginInvoke(() =>
                {

                    new ReadStringDialog(prompt, defaultValue, flags, m_Page.DrawingSurface, tcs);

                });

                // Polls every 50 ms with no timeout. The caller must not be the UI thread, because
                // the queued dialog could never be created while that thread waits here.
                while (!tcs.Task.Wait(50))
                {
                };
                // A null result gives false and leaves result as the empty string set above.
                ret = (tcs.Task.Result != null);
                if (ret)
                    result = tcs.Task.Result;

            }
            catch (SystemException)
            {
                // already closed
            }

            return ret;
        }
    }

}
