/*
 * Shows a blocking assert dialog for the native side. ShowAssertDialog builds an ErrorDialog
 * inside a Popup on the page's UI thread and hands the dialog a completion source. It then holds
 * the calling thread until that source receives a result, and that result becomes the return
 * value. The constructor registers this object and a native interface under "s3eDebug" and binds a
 * shim.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using s3e_native;
using Microsoft.Phone.Controls;

namespace Evnoren.App
{
    internal class s3eDebug : IManagedS3EDebugAPI
    {
        #region Members

        s3eAPIManager  m_APIManager;
        private s3eDebugShim m_Shim;
        private s3eDebugNativeInterface m_Native;
        private MainPage m_Page;

        #endregion Members


        #region Constructor

        public s3eDebug(s3eAPIManager apiManager, MainPage mainPage)
        {
            m_Page = mainPage;
            m_APIManager = apiManager;

            // Register Managed interface
            m_APIManager.RegisterManagedAPI("s3eDebug", this);

            // Register the Native interface
            m_Native = new s3eDebugNativeInterface();
            m_APIManager.RegisterNativeAPI("s3eDebug", m_Native);

            // Create the SHIM
            m_Shim = new s3eDebugShim();
            m_Shim.Init(this);
        }

        #endregion Constructor

        #region IManagedS3EDebugAPI Members

        /// <summary>
        /// The calling thread waits on work queued to the UI thread, so this must not run on the UI
        /// thread, where the queued dialog would never be built.
        /// </summary>
        public int ShowAssertDialog(string msg, int dlgtype)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            m_Page.Dispatcher.BeginInvoke(() =>
            {
                Popup c_Popup = new Popup();
                // The dialog receives both the completion source and its popup; the int returned
                // below is whatever value is set on that source.
                var errorDialog = new ErrorDialog(tcs, c_Popup);
                errorDialog.Width = Application.Current.Host.Content.ActualWidth;
                errorDialog.Height = Application.Current.Host.Content.ActualHeight;
                errorDialog.ErrorText.Text = msg;
                // All three buttons start visible and the message type only hides some.
                // Continue-stop hides Ignore, continue-only hides Ignore and Stop, and any other
                // value keeps all three.
                errorDialog.btnContinue.Visibility = Visibility.Visible;
                errorDialog.btnIgnore.Visibility = Visibility.Visible;
                errorDialog.btnStop.Visibility = Visibility.Visible;
                switch ((s3eMessageType)dlgtype)
                {
                    case s3eMessageType.S3E_MESSAGE_CONTINUE_STOP:
                        errorDialog.btnIgnore.Visibility = Visibility.Collapsed;
                        break;
                    case s3eMessageType.S3E_MESSAGE_CONTINUE:
                        errorDialog.btnIgnore.Visibility = Visibility.Collapsed;
                        errorDialog.btnStop.Visibility = Visibility.Collapsed;
                        break;
                    case s3eMessageType.S3E_MESSAGE_CONTINUE_STOP_IGNORE:
                    default:
                        break;
                }

                // set next popup rotation
                double rotateAngel = 0.0;
                // The popup is turned to match the page: Landscape and LandscapeLeft give 90
                // degrees, LandscapeRight gives -90, and portrait keeps 0.
                switch (m_Page.Orientation)
                {
                    case PageOrientation.Landscape:
                    case PageOrientation.LandscapeLeft:
                        rotateAngel = 90.0;
                        break;
                    case PageOrientation.LandscapeRight:
                        rotateAngel =  -90.0;
                        break;
                    case PageOrientation.PortraitUp:
                    default:
                        break;
                }
                // Rotating about the centre of the host content keeps the full-size dialog on
                // screen; on a 480 by 800 host the centre is (240, 400).
                c_Popup.RenderTransform = new CompositeTransform() { Rotation = rotateAngel, CenterX = Application.Current.Host.Content.ActualWidth / 2, CenterY = Application.Current.Host.Content.ActualHeight / 2 };
                c_Popup.Child = errorDialog;
                c_Popup.IsOpen = true;
            });

            // F***ing S3E kills the Deployment thread when it quits,
            // so we need to wait to stay inside the call for the time
            // the dialog is on the screen
            // Waits in 10 ms slices instead of one blocking Wait.
            do
            {
                // Wait for the callback handler to be called
            } while (!tcs.Task.Wait(10));

            return tcs.Task.Result;
        }
        #endregion IManagedS3EDebugAPI Members
    };
}
