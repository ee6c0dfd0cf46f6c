/*
 * Runs the phone's photo chooser for the native side and returns the picked picture either as a
 * file copied into isolated storage or as bytes; it also saves JPG pictures to the media library.
 * Init creates the chooser on the UI thread once. Each pick goes through s3ePhotoChooserTask,
 * which attaches the path or data completion handler, shows the chooser and blocks until that
 * handler sets an error code in m_photoChooserTaskResult. On success the handler passes the
 * picture to the native interface through AddResult before it sets the code.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using s3e_native;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;

namespace Evnoren.App
{
    public class s3eImagePicker : IManagedS3Es3eImagePickerAPI
    {
        IS3EAPIManager m_APIManager;
        PhoneApplicationPage m_MainPage;
        Panel m_MainPanel;

        private readonly int S3E_IMAGEPICKER_FORMAT_JPG = 1;
        private readonly int S3E_IMAGEPICKER_FORMAT_UNKNOWN = 7;

        private readonly int S3E_IMAGEPICKER_ERR_NONE = 0;
        private readonly int S3E_IMAGEPICKER_ERR_DEVICE = 6;
        private readonly int S3E_IMAGEPICKER_ERR_UNSUPPORTED = 7;
        private readonly int S3E_IMAGEPICKER_ERR_MEM = 8;
        private readonly int S3E_IMAGEPICKER_ERR_CANCELLED = 1001;
        private s3eImagePickerShim m_Shim;
        private s3eImagePickerNativeInterface m_Native;

        private PhotoChooserTask m_photoChooserTask;
        /// <summary>
        /// Holds the error code of the current pick; it is recreated for each pick and set exactly
        /// once by whichever handler is attached.
        /// </summary>
        private TaskCompletionSource<int> m_photoChooserTaskResult;
        /// <summary>
        /// Counter for isolated-storage copy names; getNextFileName and the collision loop both
        /// advance it.
        /// </summary>
        private int m_imageCount;
        /// <summary>
        /// Index for generated media library names; it moves only when a generated name clashes.
        /// </summary>
        private int m_MediaLibraryImageIndex;

        public s3eImagePicker(IS3EAPIManager apiManager, object mainPage)
        {
            m_APIManager = apiManager;
            m_MainPage = (mainPage as PhoneApplicationPage);
            // The first visual child of the page, or null when that child is not a Panel.
            m_MainPanel = VisualTreeHelper.GetChild(m_MainPage, 0) as Panel;

            // Register managed interface
            if (!m_APIManager.RegisterManagedAPI("s3eImagePicker", this))
            {
                throw new Exception("Can't register Managed API");
            }

            // Register native interface
            m_Native = new s3eImagePickerNativeInterface();
            if (!m_APIManager.RegisterNativeAPI("s3eImagePicker", m_Native))
            {
                throw new Exception("Can't register Native API");
            }

            // Create shim
            m_Shim = new s3eImagePickerShim();
            m_Shim.Init(this);
        }

        /// <summary>
        /// The task is created on the UI thread through the dispatcher; this waits for it, so a
        /// pick straight afterwards finds it.
        /// </summary>
        public void s3eImagePickerInit_managed()
        {
            // Only create photo chooser task once. This is to avoid the camera restarting under a fast-polling app
            if (m_photoChooserTask == null)
            {
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                m_MainPage.Dispatcher.BeginInvoke(() =>
                {
                    m_photoChooserTask = new PhotoChooserTask();
                    tcs.SetResult(true);
                });
                tcs.Task.Wait();
            }
        }

        public void s3eImagePickerTerm_managed()
        {
            if (m_photoChooserTask != null)
            {
                // Waits for the UI thread, so an Init straight afterwards creates a new task.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                m_MainPage.Dispatcher.BeginInvoke(() =>
                {
                    m_photoChooserTask = null;
                    tcs.SetResult(true);
                });
                tcs.Task.Wait();
            }
        }

        /// <summary>
        /// Path handler. It copies the photo into isolated storage under a unique name and reports
        /// it with the unknown format value and an empty buffer, so the native side gets only the
        /// name. Any exception during the copy or the report becomes S3E_IMAGEPICKER_ERR_MEM. A
        /// cancel gives S3E_IMAGEPICKER_ERR_CANCELLED, and any other chooser result gives
        /// S3E_IMAGEPICKER_ERR_UNSUPPORTED.
        /// </summary>
        public void PhotoChooserPathTask_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                try
                {
                    string strImageName = getUniqueImageName(e.OriginalFileName);
                    // save image to isolatedStorage
                    using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream targetFile = isoFile.OpenFile(strImageName, FileMode.Create, FileAccess.Write))
                        {
                            Byte[] buffer = new Byte[4096];
                            int bytesRead = -1;

                            while ((bytesRead = e.ChosenPhoto.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                targetFile.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                    byte[] imageBuffer = new byte[] { };
                    m_Native.AddResult(S3E_IMAGEPICKER_FORMAT_UNKNOWN, imageBuffer, strImageName);
                    m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_NONE);
                }
                catch
                {
                    m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_MEM);
                }
                finally
                {
                    // Only reached on the OK branch, where ChosenPhoto is read; the stream is
                    // closed even when the copy threw.
                    e.ChosenPhoto.Close();
                }
            }
            else if (e.TaskResult == TaskResult.Cancel)
            {
                m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_CANCELLED);
            }
            else
            {
                m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_UNSUPPORTED);
            }
        }

        /// <summary>
        /// Blocks the caller until the attached handler sets the result, so it must not run on the
        /// UI thread. The handler is attached only for this pick and removed afterwards, so a later
        /// pick does not also run it.
        /// </summary>
        public int s3ePhotoChooserTask(int requestFormat, EventHandler<PhotoResult> handler)
        {
            // Register for handler on the PhotoChooserTask
            m_photoChooserTask.Completed += handler;

            // Reset the TaskCompletionSource
            m_photoChooserTaskResult = new TaskCompletionSource<int>();

            // Start the camera chooser
            m_photoChooserTask.Show();

            // Wait for the callback handler to be called
            m_photoChooserTaskResult.Task.Wait();

            // Unregister for the callback handler
            m_photoChooserTask.Completed -= handler;

            // return the result from the handler
            return m_photoChooserTaskResult.Task.Result;
        }

        public int s3eImagePickerToFilePath_managed(int requestFormat, int limit)
        {
            return s3ePhotoChooserTask(requestFormat, PhotoChooserPathTask_Completed);
        }

        /// <summary>
        /// Data handler. It reads the whole photo into a buffer of the stream's length and passes
        /// it on with a format worked out from the original file name and an empty name. A short
        /// read throws EndOfStreamException, which, like any other exception here, becomes
        /// S3E_IMAGEPICKER_ERR_MEM.
        /// </summary>
        public void PhotoChooserDataTask_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                try
                {
                    byte[] imageBuffer = new byte[e.ChosenPhoto.Length];
                    string strImageName = "";
                    // Read may return fewer bytes than asked for, so it is called until the buffer
                    // is full; a photo that ends early is an error.
                    int offset = 0, bytesRead = -1;
                    while (offset < imageBuffer.Length && (bytesRead = e.ChosenPhoto.Read(imageBuffer, offset, imageBuffer.Length - offset)) > 0)
                    {
                        offset += bytesRead;
                    }
                    if (offset < imageBuffer.Length)
                        throw new EndOfStreamException();
                    m_Native.AddResult(m_Native.CalcFormat(e.OriginalFileName), imageBuffer, strImageName);
                    m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_NONE);
                }
                catch
                {
                    m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_MEM);
                }
                finally
                {
                    e.ChosenPhoto.Close();
                }
            }
            else if (e.TaskResult == TaskResult.Cancel)
            {
                m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_CANCELLED);
            }
            else
            {
                m_photoChooserTaskResult.SetResult(S3E_IMAGEPICKER_ERR_UNSUPPORTED);
            }
        }

        public int s3eImagePickerToBuffer_managed(int requestFormat, int limit)
        {
            return s3ePhotoChooserTask(requestFormat, PhotoChooserDataTask_Completed);
        }

        /// <summary>
        /// Each call bumps the counter before using it. The timestamp has one-second resolution, so
        /// within one second only the counter keeps names apart. With the counter at 2 and name
        /// a.jpg, the result is TMP3_, the timestamp, then _a.jpg.
        /// </summary>
        private string getNextFileName(string strImagePath)
        {
            ++m_imageCount;
            return "TMP" + m_imageCount + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "_" + strImagePath;
        }

        /// <summary>
        /// Keeps only the text after the last backslash or slash, so folder/a.jpg becomes a.jpg and
        /// a bare name stays as it is. It then retries until no file of that name exists. Each
        /// retry advances the counter twice, once here and once in getNextFileName: from 4, the
        /// first try uses 5 and the next uses 7.
        /// </summary>
        private String getUniqueImageName(string strImagePath)
        {
            // strip path
            int n = strImagePath.LastIndexOfAny(@"\/".ToCharArray());
            string strImageName = "";
            if (n >= 0)
            {
                strImageName = strImagePath.Substring(n + 1);
            }
            else
            {
                strImageName = strImagePath;
            }
            // make unique name
            string strUniqImageName = getNextFileName(strImageName);
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                while (isoFile.FileExists(strUniqImageName))
                {
                    ++m_imageCount;
                    strUniqImageName = getNextFileName(strImageName);
                }
            }

            // return
            return strUniqImageName;
        }

        /// <summary>
        /// Builds TMP, the index and the timestamp with no separator, plus .jpg, then scans every
        /// picture in the library for that name. On a clash it bumps the index and rebuilds the
        /// name, reading the clock again. The loop ends on the first pass with no match.
        /// </summary>
        private string getMediaLibraryUniqName(MediaLibrary library)
        {
            bool bFound = false;
            string strUniqueName = "";
            while (!bFound)
            {
                bFound = true;
                strUniqueName = "TMP" + m_MediaLibraryImageIndex + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".jpg";
                foreach (Picture p in library.Pictures)
                {
                    if (p.Name == strUniqueName)
                    {
                        bFound = false;
                        ++m_MediaLibraryImageIndex;
                        break;
                    }
                }
            }
            return strUniqueName;
        }

        /// <summary>
        /// Only the JPG format value is accepted. A non-empty file name is read from isolated
        /// storage and saved to the library under that same name, in which case only the file is
        /// saved and pImageInfoBuf is ignored. An empty name saves the buffer under a generated
        /// name. Any exception, including a null fileName or a missing file, returns
        /// S3E_IMAGEPICKER_ERR_DEVICE.
        /// </summary>
        public int s3eImagePickerSaveToGallery_managed(int nImageInfoFormat, byte[] pImageInfoBuf, string fileName)
        {
            if (nImageInfoFormat != S3E_IMAGEPICKER_FORMAT_JPG)
            {
                return S3E_IMAGEPICKER_ERR_UNSUPPORTED;
            }
            try
            {
                using (MediaLibrary library = new MediaLibrary())
                {
                    if (fileName.Length > 0)
                    {
                        using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            using (var sourceStream = storage.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                            {
                                library.SavePicture(fileName, sourceStream);
                            }
                        }
                    }
                    else
                    {
                        library.SavePicture(getMediaLibraryUniqName(library), pImageInfoBuf);
                    }
                }
            }
            catch
            {
                return S3E_IMAGEPICKER_ERR_DEVICE;
            }
            return S3E_IMAGEPICKER_ERR_NONE;
        }
    }
}
