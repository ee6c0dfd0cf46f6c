using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Devices;
using s3e_native;

namespace Evnoren.App
{
    /// <summary>
    /// Live camera preview. It creates a hidden canvas with a VideoBrush and pushes ARGB preview
    /// frames to native code on a 33 ms UI timer.
    /// </summary>
    public class s3eCamera : IManagedS3Es3eCameraAPI
    {
        #region Types and Constants

        const int S3E_CAMERA_AVAILABLE = 0;
        const int S3E_CAMERA_STATUS = 1;
        const int S3E_CAMERA_BUSY = 2;
        const int S3E_CAMERA_AUTO_FOCUS = 3;
        const int S3E_CAMERA_BRIGHTNESS = 4;
        const int S3E_CAMERA_CONTRAST = 5;
        const int S3E_CAMERA_QUALITY = 6;
        const int S3E_CAMERA_TYPE = 7;

        const int S3E_CAMERA_TYPE_REAR = 0;
        const int S3E_CAMERA_TYPE_FRONT = 1;

        #endregion Types and Constants

        #region Members

        IS3EAPIManager m_APIManager;
        PhoneApplicationPage m_MainPage;
        Panel m_MainPanel;

        private s3eCameraShim m_Shim;
        private s3eCameraNativeInterface m_Native;

        private Canvas canvas;
        private PhotoCamera camera;
        private VideoBrush videoBrush;
        private bool isCameraStarted;

        private TaskCompletionSource<bool> cameraInitializedTask;
        /// <summary>
        /// This field keeps its value between start and stop, so a type set while the camera is
        /// stopped applies at the next start.
        /// </summary>
        private CameraType cameraType = CameraType.Primary; // CameraType.Primary = rear, CameraType.FrontFacing = front

        private DispatcherTimer dispatcherTimer;
        private int[] previewBuffer;

        #endregion Members

        #region Constructor

        public s3eCamera(IS3EAPIManager apiManager, object mainPage)
        {
            m_APIManager = apiManager;
            m_MainPage = (mainPage as PhoneApplicationPage);
            m_MainPanel = VisualTreeHelper.GetChild(m_MainPage, 0) as Panel;

            // Register managed interface
            if (!m_APIManager.RegisterManagedAPI("s3eCamera", this))
            {
                throw new Exception("Can't register Managed API");
            }

            // Register native interface
            m_Native = new s3eCameraNativeInterface();
            if (!m_APIManager.RegisterNativeAPI("s3eCamera", m_Native))
            {
                throw new Exception("Can't register Native API");
            }

            // Create shim
            m_Shim = new s3eCameraShim();
            m_Shim.Init(this);
        }

        #endregion Constructor

        #region IManagedS3Es3eCameraAPI Members

        public void s3eCameraInit_managed()
        {
        }

        // Called by the app to get the value of a property
        public int s3eCameraGetInt_managed(int prop)
        {
            switch (prop)
            {
                case S3E_CAMERA_AVAILABLE: // Returns whether the device has a camera
                    return (Camera.IsCameraTypeSupported(CameraType.Primary) || Camera.IsCameraTypeSupported(CameraType.FrontFacing)) ? 1 : 0;
                case S3E_CAMERA_STATUS: // Returns the current status of the camera
                    return isCameraStarted ? 1 : 0;
                case S3E_CAMERA_BUSY: // Returns whether the camera is busy setting the auto-focus
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_AUTO_FOCUS: // Returns whether the camera auto-focus is on or off
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_BRIGHTNESS: // Returns the current brightness value
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_CONTRAST: // Returns the current contrast value
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_QUALITY: // Returns the current quality value
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_TYPE: // Returns the current camera type
                    {
                        // Any other camera type is reported as rear.
                        if (cameraType == CameraType.Primary)
                            return S3E_CAMERA_TYPE_REAR;
                        else if (cameraType == CameraType.FrontFacing)
                            return S3E_CAMERA_TYPE_FRONT;
                        else
                            return S3E_CAMERA_TYPE_REAR;
                    }
                default:
                    return 0;
            }
        }

        // Called by the app to set the value of a property
        public int s3eCameraSetInt_managed(int prop, int value)
        {
            switch (prop)
            {
                case S3E_CAMERA_AUTO_FOCUS: // Requests that the camera autofocus should be switched on or off
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_BRIGHTNESS: // Specifies what the camera brightness should be
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_CONTRAST: // Specifies what the camera contrast should be
                    return 0; // C# doesn't provide this functionality
                case S3E_CAMERA_TYPE: // Change the camera type; this will restart the camera, if it's already running
                    {
                        // An unknown value leaves the type unchanged and still returns 1.
                        CameraType cameraTypeBackup = cameraType;
                        if (value == S3E_CAMERA_TYPE_REAR)
                            cameraType = CameraType.Primary;
                        else if (value == S3E_CAMERA_TYPE_FRONT)
                            cameraType = CameraType.FrontFacing;

                        // Restart camera - if running
                        if (isCameraStarted && cameraType != cameraTypeBackup)
                        {
                            s3eCameraStop_managed();
                            s3eCameraStart_managed(0, 0, 0);
                        }
                        return 1;
                    }
                default:
                    return 0;
            }
        }

        // Returns whether the given format is available.
        public bool s3eCameraIsFormatSupported_managed()
        {
            return false; // C# doesn't provide this functionality
        }

        // Called when the camera is initialised
        private void OnCameraInitialised(object sender, CameraOperationCompletedEventArgs e)
        {
            // The camera raises Initialized off the UI thread. The timer must be created on the UI
            // thread, so the work is marshalled there.
            m_MainPage.Dispatcher.BeginInvoke(() =>
            {
                if (!e.Succeeded)
                {
                    cameraInitializedTask.SetResult(false);
                    return;
                }
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(33); // Camera supports preview frame at 30fps, 33ms interval
                dispatcherTimer.Tick += new EventHandler(GetPreviewFrame);
                dispatcherTimer.Start();

                // Complete the OnTaskInitialised call to return control to the app
                cameraInitializedTask.SetResult(true);
            });
        }

        // Retrieve the camera preview
        private void GetPreviewFrame(object sender, EventArgs e)
        {
            // Errors are swallowed so that one failed frame does not stop the timer.
            try
            {
                int previewWidth = (int)camera.PreviewResolution.Width;
                int previewHeight = (int)camera.PreviewResolution.Height;
                int previewBufferSize = previewWidth * previewHeight;
                // The buffer is reused and reallocated only when the preview resolution changes,
                // for example 640x480 gives 307200 ints.
                if (previewBuffer == null || previewBuffer.Length != previewBufferSize)
                    previewBuffer = new int[previewBufferSize];
                camera.GetPreviewBufferArgb32(previewBuffer);
                // Turns the angle in degrees into quarter turns, with negatives wrapped first. For
                // example, -90 becomes 270, and 270/90+0.5 floors to 3; 45 gives 1.
                int orientation = (int)Math.Floor(((Math.Sign(camera.Orientation) == -1) ? camera.Orientation + 360.0 : camera.Orientation) / 90.0 + 0.5);
                m_Native.s3eCameraPreviewCallback(previewBuffer, previewWidth, previewHeight, orientation);
            }
            catch (Exception)
            {
            }
        }

        // Called by the app to start the camera
        public int s3eCameraStart_managed(int size, int format, int quality)
        {
            // Starting an already running camera returns 0 without restarting it.
            if (isCameraStarted)
                return 0;
            // Created before the UI work is queued, because both the catch and OnCameraInitialised
            // complete it.
            cameraInitializedTask = new TaskCompletionSource<bool>();

            // Update the UI
            this.m_MainPage.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // Create the canvas
                    canvas = new Canvas();
                    // The canvas is added collapsed; it is there only to host the VideoBrush.
                    this.m_MainPanel.Children.Add(canvas);
                    canvas.Visibility = Visibility.Collapsed;

                    // Create a video brush
                    videoBrush = new VideoBrush();
                    canvas.Background = videoBrush;

                    // Create camera
                    camera = new Microsoft.Devices.PhotoCamera(cameraType);
                    // The handler is attached before SetSource so the Initialized event is not
                    // missed.
                    camera.Initialized += OnCameraInitialised;

                    // Set the camera as the video brush's source
                    CameraVideoBrushExtensions.SetSource(videoBrush, camera);
                }
                catch
                {
                    // Camera failed to start
                    cameraInitializedTask.SetResult(false);
                }
            });

            // Wait for the callback handler to be called
            cameraInitializedTask.Task.Wait();
            // Returns 0 on success and 1 on failure.
            int result = cameraInitializedTask.Task.Result ? 0 : 1;
            cameraInitializedTask = null;
            // Set even when startup failed, so that stop releases what the failed start made.
            isCameraStarted = true;
            if (result != 0)
                s3eCameraStop_managed();
            return result;
        }

        // Called by the app to stop the camera
        public int s3eCameraStop_managed()
        {
            if (!isCameraStarted)
                return 0;
            // Disposed on the calling thread before the UI cleanup is queued. It is null when
            // creating it failed.
            if (camera != null)
                camera.Dispose();
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            this.m_MainPage.Dispatcher.BeginInvoke(() =>
            {
                if (dispatcherTimer != null)
                {
                    dispatcherTimer.Tick -= new EventHandler(GetPreviewFrame);
                    dispatcherTimer.Stop();
                    dispatcherTimer = null;
                }
                this.m_MainPanel.Children.Remove(canvas);
                canvas.Background = null;
                canvas = null;
                videoBrush = null;
                if (camera != null)
                    camera.Initialized -= OnCameraInitialised;
                camera = null;
                previewBuffer = null;
                isCameraStarted = false;
                tcs.SetResult(true); // signal the UI update has been completed
            });
            // Blocks until the UI cleanup has run, so a start straight afterwards sees
            // isCameraStarted false.
            tcs.Task.Wait(); // wait for the UI update to be completed
            return 0;
        }
        #endregion IManagedS3Es3eCameraAPI Members
    };
}
