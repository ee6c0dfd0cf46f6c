/*
 * Runs the phone's camera capture chooser for the native side and returns the photo either as a
 * file in isolated storage or as a byte array. s3eCameraCaptureInit_managed must run first,
 * because it creates the chooser on the UI thread. Each capture then goes through
 * s3eCameraCaptureTask, which attaches one of the two completion handlers, shows the chooser and
 * blocks the calling thread until that handler settles cameraCaptureTaskResult. The handlers leave
 * their output in m_FileName or m_FileBuffer, and the public ToFile and ToBuffer methods read
 * those fields only after a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using s3e_native;
using System.Threading.Tasks;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media;
using Microsoft.Xna.Framework.Media;

namespace Evnoren.App
{
    public class s3eCameraCapture : IManagedS3Es3eCameraCaptureAPI
    {
        IS3EAPIManager  m_APIManager;
        PhoneApplicationPage m_MainPage;
        Panel m_MainPanel;

        private readonly int S3E_CAMERACAPTURE_JPG = 1;

        private s3eCameraCaptureShim m_Shim;
        private s3eCameraCaptureNativeInterface m_Native;

        /// <summary>
        /// Output slots written by the completion handlers and read back by the public capture
        /// methods once the wait ends; each capture overwrites them.
        /// </summary>
        private string  m_FileName;
        private byte[] m_FileBuffer;
        private int imageCount;
        private CameraCaptureTask cameraCaptureTask;
        /// <summary>
        /// Replaced for every capture; the attached handler must set it exactly once, or the
        /// capturing thread stays blocked in Wait.
        /// </summary>
        private TaskCompletionSource<bool> cameraCaptureTaskResult;

        public s3eCameraCapture(IS3EAPIManager apiManager, MainPage mainPage)
        {
            // Store arguments
            m_APIManager = apiManager;
            m_MainPage = mainPage;
            m_MainPanel = VisualTreeHelper.GetChild(m_MainPage, 0) as Panel;

            // Register Managed interface
            if (!m_APIManager.RegisterManagedAPI("s3eCameraCapture", this))
            {
                throw new Exception("Can't register Managed API");
            }

            // Register native interface
            m_Native = new s3eCameraCaptureNativeInterface();
            if (!m_APIManager.RegisterNativeAPI("s3eCameraCapture", m_Native))
            {
                throw new Exception("Can't register Native API");
            }

            // Create shim
            m_Shim = new s3eCameraCaptureShim();
            m_Shim.Init(this);
        }

        /// <summary>
        /// Completion handler for captures to file. A cancelled or failed chooser yields false.
        /// Otherwise the photo stream is copied in 4096-byte chunks into a newly named
        /// isolated-storage file, and true is signalled only after that file is closed.
        /// </summary>
        private void cameraCaptureTaskCompleted_ToFile(object sender, PhotoResult e)
        {
            if (e.TaskResult != TaskResult.OK)
            {
                cameraCaptureTaskResult.SetResult(false);
                return;
            }
            // The name is stored before the copy starts; the public method hands it out only when
            // the result is true.
            m_FileName = getUniqueImageName();
            
            try
            {
                // save image to isolatedStorage
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream targetFile = isoFile.OpenFile(m_FileName, FileMode.Create, FileAccess.Write))
                    {
                        Byte[] buffer = new Byte[4096];
                        int bytesRead = -1;

                        while ((bytesRead = e.ChosenPhoto.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            targetFile.Write(buffer, 0, bytesRead);
                        }
                    }
                }
                cameraCaptureTaskResult.SetResult(true);
            }
            catch
            {
                cameraCaptureTaskResult.SetResult(false);
            }
            finally
            {             
                // Closing in finally releases the photo stream whether the copy succeeded or
                // threw.
                e.ChosenPhoto.Close();
            }
        }

		/// <summary>
		/// Completion handler for captures to memory. It sizes m_FileBuffer to the stream's full
		/// length and reports true only if that many bytes were read, so a stream that ends early
		/// gives false.
		/// </summary>
		private void cameraCaptureTaskCompleted_ToArray(object sender, PhotoResult e)
		{
            if (e.TaskResult != TaskResult.OK)
            {
                cameraCaptureTaskResult.SetResult(false);
                return;
            }

            //set image buffer
            m_FileBuffer = new byte[e.ChosenPhoto.Length];

            try
            {
                // Read may return fewer bytes than asked for, so it is called until the buffer is full.
                int offset = 0, bytesRead = -1;
                while (offset < m_FileBuffer.Length && (bytesRead = e.ChosenPhoto.Read(m_FileBuffer, offset, m_FileBuffer.Length - offset)) > 0)
                {
                    offset += bytesRead;
                }
                cameraCaptureTaskResult.SetResult(offset == m_FileBuffer.Length);
            }
            catch
            {
                cameraCaptureTaskResult.SetResult(false);
            }
            finally
            {
                e.ChosenPhoto.Close();
            }
        }

        /// <summary>
        /// Starts from the current counter and advances it past every name already in isolated
        /// storage. The counter is not moved past the name it returns, so the next call first
        /// retries that name, finds the saved file and moves on. With IMAGE_0.jpg present it
        /// returns IMAGE_1.jpg; the next capture sees IMAGE_1.jpg and returns IMAGE_2.jpg.
        /// </summary>
        private String getUniqueImageName()
        {
           
            // make unique name
            string strUniqImageName = "IMAGE_" + imageCount + ".jpg";
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                while (isoFile.FileExists(strUniqImageName))
                {
                    ++imageCount;
                    strUniqImageName = "IMAGE_" + imageCount + ".jpg";
                }
            }

            // return
            return strUniqImageName;
        }

        public void s3eCameraCaptureInit_managed()
        {
            // Repeated Init calls keep the existing chooser. The wait lasts until the UI thread
            // runs the queued creation, so this must not be called from the UI thread itself.
            if (cameraCaptureTask == null)
            {
                // Waits for the UI thread, so a capture straight afterwards finds the task.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                this.m_MainPage.Dispatcher.BeginInvoke(() =>
                {
                    cameraCaptureTask = new CameraCaptureTask();
                    tcs.SetResult(true);
                });
                tcs.Task.Wait();
            }
        }

        public void s3eCameraCaptureTerm_managed()
        {
            if (cameraCaptureTask != null)
            {
                // Waits for the UI thread, so an Init straight afterwards creates a new task.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                this.m_MainPage.Dispatcher.BeginInvoke(() =>
                {
                    cameraCaptureTask = null;
                    tcs.SetResult(true);
                });
                tcs.Task.Wait();
            }
        }

        // errors 1 - not supported - C# supports only JPG
        public bool s3eCameraCaptureIsFormatSupported_managed(int format)
        {
            // True only for the JPG value; s3eCameraCaptureTask rejects every other format as
            // well.
            return S3E_CAMERACAPTURE_JPG == format;
        }

        /// <summary>
        /// Returns false at once for a non-JPG request or when Init has not run. Otherwise the
        /// handler is attached for this capture only and detached after the wait, so a later
        /// capture does not also run it.
        /// </summary>
        public bool s3eCameraCaptureTask(int requestFormat, EventHandler<PhotoResult> handler)
        {
            if (requestFormat != S3E_CAMERACAPTURE_JPG || cameraCaptureTask == null)
                return false;
            
            // Register for handler on the CameraCaptureTask
            cameraCaptureTask.Completed += handler;

            // Reset the TaskCompletionSource
            cameraCaptureTaskResult = new TaskCompletionSource<bool>();

            // Start the camera chooser
            cameraCaptureTask.Show();

            // Wait for the callback handler to be called
            cameraCaptureTaskResult.Task.Wait();

            // Unregister for the callback handler
            cameraCaptureTask.Completed -= handler;

            // return the result from the handler
            return cameraCaptureTaskResult.Task.Result;
        }

        // Called by the app to capture an image and save it to a file
        public bool s3eCameraCaptureToFile_managed(int requestFormat, out string fileName)
        {
            // On failure the caller gets an empty name rather than the name from an earlier
            // capture.
            fileName = "";
            bool result = s3eCameraCaptureTask(requestFormat, cameraCaptureTaskCompleted_ToFile);
            if(result)
                fileName = m_FileName;
            return result;
        }

		// Called by the app to capture an image and store it in a buffer
		public bool s3eCameraCaptureToBuffer_managed(int requestFormat, out byte[] buffer)
		{
            // On failure the caller gets an empty array rather than the buffer from an earlier
            // capture.
            buffer = new byte[0];
            bool result = s3eCameraCaptureTask(requestFormat, cameraCaptureTaskCompleted_ToArray);
            if (result)
                buffer = m_FileBuffer;
            return result;
		}
    }
}
