/*
 * Runs work supplied by native code on the page's UI thread. The work is either queued and left to
 * run, or the caller is blocked until it finishes.
 */
using System;

// Phone specific libs
using System.Windows;
using System.Windows.Controls;


using System.Threading.Tasks;


using s3e_native;



namespace Evnoren.App
{
    internal class s3eThread : IManagedS3EThreadAPI
    {

        s3eAPIManager m_APIManager;
        s3eThreadShim m_Shim;
        s3eThreadNativeInterface m_Native;
        MainPage m_Page;


        public s3eThread(s3eAPIManager apiManager, MainPage mainPage)
        {
            m_Page = mainPage;
            m_APIManager = apiManager;
            m_APIManager.RegisterManagedAPI("s3eThread", this);

            m_Native = new s3eThreadNativeInterface();
            m_APIManager.RegisterNativeAPI("s3eThread", m_Native);

            m_Shim = new s3eThreadShim();
            m_Shim.Init(this);

        }


        public void RunOnUIThread(s3eUIThreadRunnable runnable, bool async)
        {
            // With no page the runnable is dropped without running, even when a synchronous call
            // was asked for.
            if (m_Page == null)
                return;

            // Already on the UI thread: a queued runnable could not run while this call waits for it.
            if (!async && m_Page.Dispatcher.CheckAccess())
            {
                runnable.Run();
                return;
            }

            var tcs = new TaskCompletionSource<int>();

            m_Page.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    runnable.Run();
                }
                finally
                {
                    // Completing inside finally releases a waiting caller even if Run throws; the
                    // exception still goes to the UI dispatcher.
                    if (!async)
                    {
                        tcs.SetResult(1);
                    }
                }
            });

            if (!async)
            {
                // Polls every 10 ms with no timeout. Asynchronous calls return as soon as the work
                // is queued.
                while (!tcs.Task.Wait(10))
                {
                };
            }

        }

    }

}
