namespace Evnoren.App
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using System.Xml.Linq;
    using Size = Windows.Foundation.Size;
    using Microsoft.Xna.Framework;
    using s3e_native;

    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            m_LoaderThread = null;
            // InitializeComponent runs before any service is built, because s3eSoundRecord reads
            // the page's first visual child in its constructor.
            InitializeComponent();

            // ScaleFactor is a percentage, e.g. 160 gives 1.6, so a 480x800 logical screen becomes
            // 768x1280 pixels; the cast truncates.
            m_ScreenSize.m_Scale = Application.Current.Host.Content.ScaleFactor / 100.0;
            m_ScreenSize.m_Width = (int)(Application.Current.Host.Content.ActualWidth * m_ScreenSize.m_Scale);
            m_ScreenSize.m_Height = (int)(Application.Current.Host.Content.ActualHeight * m_ScreenSize.m_Scale);

            // The services are not kept in fields here; the ones shown register themselves and
            // their native interfaces with m_APIManager in their constructors, and the manager's
            // maps hold the references. s3eSoundRecord throws if either of its names is already
            // taken, which aborts page construction.
            new s3eDebug(m_APIManager, this);
            new Renderer(m_APIManager, this);
            new s3eDevice(m_APIManager, this);
            new s3ePointer(m_APIManager, this);
            new s3eAccelerometer(m_APIManager, this);
            new s3eKeyboard(m_APIManager, this);
            new s3eThread(m_APIManager, this);
            new s3eVideo(m_APIManager, this);
            new s3eClipboard(m_APIManager, this);
            new s3eOSReadString(m_APIManager, this);
            new s3eCamera(m_APIManager, this);
            new s3eCameraCapture(m_APIManager, this);
            new s3eImagePicker(m_APIManager, this);
            new s3eSoundRecord(m_APIManager, this);

            // Must come after the Renderer service above has registered itself, otherwise the
            // lookup returns null and OnOrientationChanged will throw.
            m_Renderer = m_APIManager.GetNativeAPI<RendererNativeInterface>("Renderer");

            /* Store */
            new s3eWindowsStoreBilling(m_APIManager, this);

            // Extensions register after the built-in services, so an extension that reuses a
            // built-in name gets false from the manager and keeps the built-in one.
            RegisterExtensions();
            // The loader starts last, once every service and extension is in the manager.
            m_Loader.Run();
        }

        /// <summary>
        /// CodeBase is a URI, so its path is unescaped before the directory is taken, e.g. "%20"
        /// becomes a space.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                return System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// Loads the named assembly, finds the type "&lt;name&gt;.&lt;name&gt;", creates it and
        /// calls its ExtRegister. Each failing step shows a message box and returns, so only this
        /// extension is skipped.
        /// </summary>
        private void RegisterExtension(string assemblyName)
        {
            System.Reflection.Assembly assembly;
            try
            {
                // Any exception from Assembly.Load is reported the same way, whatever its cause.
                assembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(assemblyName));
            }
            catch
            {
                MessageBox.Show("Assembly '" + assemblyName + "' failed to load!");
                return;
            }

            Type type;
            // The extension class must share its assembly's simple name, e.g. assembly
            // "FooManaged" is searched for type "FooManaged.FooManaged".
            string fullPath = assemblyName + "." + assemblyName;
            try
            {
                // throwOnError is true, so a missing type reaches the catch instead of returning
                // null.
                type = assembly.GetType(fullPath, true);
            }
            catch
            {
                MessageBox.Show("Type '" + fullPath + "' failed to load!");
                return;
            }

            try
            {
                // GetRuntimeMethod returns null rather than throwing when no method matches, so
                // this step only fails on a null type or bad argument; the result is not checked.
                type.GetRuntimeMethod("ExtRegister", new Type[] { typeof(IS3EAPIManager), typeof(object) });
            }
            catch
            {
                MessageBox.Show("Class '" + fullPath + "' failed to find ExtRegister!");
                return;
            }

            IManagedS3EEDKAPI ext = null;
            try
            {
                // The catch is empty on purpose: a throwing constructor and a type that does not
                // implement IManagedS3EEDKAPI both leave ext null and reach the same message
                // below.
                ext = assembly.CreateInstance(fullPath) as IManagedS3EEDKAPI;
            }
            catch { }
            if (ext == null)
            {
                MessageBox.Show("Class '" + fullPath + "' failed to create instance!");
                return;
            }

            try
            {
                // A false return and an exception are reported separately; either way registration
                // stops for this extension and the remaining extensions are still tried.
                if (ext.ExtRegister(m_APIManager, this) != true)
                {
                    MessageBox.Show("Class '" + fullPath + "' can't register itself!");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Class '" + fullPath + "' Fail to register!" + e.ToString());
            }
        }

        /// <summary>
        /// Reads the package's own AppManifest.xaml through TitleContainer and registers each
        /// extension assembly it lists, in manifest order.
        /// </summary>
        private void RegisterExtensions()
        {
            try
            {
                // Any failure to open or parse the manifest is swallowed and the app starts with
                // no extensions.
                using (Stream stream = TitleContainer.OpenStream("AppManifest.xaml"))
                {
                    // Load the XML
                    XDocument document = XDocument.Load(stream);

                    // Only AssemblyPart entries under Deployment.Parts whose Name attribute ends
                    // in "Managed" count as extensions; names are matched by local name so the
                    // manifest's XML namespace does not matter.
                    var parts = from dp in document.Root.Elements()
                                where dp.Name.LocalName.Equals("Deployment.Parts")
                                from ap in dp.Elements()
                                where ap.Name.LocalName.Equals("AssemblyPart")
                                from a in ap.Attributes()
                                where (a.Name.LocalName.Equals("Name") && a.Value.EndsWith("Managed"))
                                select a.Value;

                    // The query is lazy, so the manifest is walked here; an extension that fails
                    // to load only shows a message and does not stop the others.
                    foreach (var part in parts)
                    {
                        RegisterExtension(part);
                    }
                }
            }
            catch (Exception)
            {
                // no extensions found
            }
        }

        /// <summary>
        /// Width and height are physical pixels and m_Scale turns them back into logical units,
        /// e.g. 768 / 1.6 = 480; s3eVideo divides its pixel rectangles by m_Scale to place
        /// elements.
        /// </summary>
        public struct ScreenSize
        {
            public int m_Width;
            public int m_Height;
            public double m_Scale;
        }

        /// <summary>
        /// This class writes it only in the constructor, from the content size at that moment;
        /// DrawingSurface_Loaded updates the interop sizes but not this.
        /// </summary>
        public ScreenSize m_ScreenSize;

        private bool m_ShouldCreateContentProvider = true;

        private void DrawingSurface_Loaded(object sender, RoutedEventArgs e)
        {
            // WindowBounds is in logical units, while NativeResolution below is in physical
            // pixels.
            m_d3dInterop.WindowBounds = new Size((float)DrawingSurface.ActualWidth, (float)DrawingSurface.ActualHeight);
            // Adds 0.5 before flooring to round to the nearest pixel, e.g. 480 * 150 / 100 = 720.0
            // stays 720 while 533.4 * 1.5 = 800.1 becomes 800.
            m_d3dInterop.NativeResolution = new Size((float)Math.Floor(DrawingSurface.ActualWidth * Application.Current.Host.Content.ScaleFactor / 100.0 + 0.5), (float)Math.Floor(DrawingSurface.ActualHeight * Application.Current.Host.Content.ScaleFactor / 100.0 + 0.5));
            // Rendering is done at the full native pixel size with no scaling.
            m_d3dInterop.RenderResolution = m_d3dInterop.NativeResolution;

            // Loaded can fire more than once; bounds are refreshed every time but the content
            // provider and manipulation handler are attached only on the first call.
            if (m_ShouldCreateContentProvider)
            {
                DrawingSurface.SetBackgroundContentProvider(m_d3dInterop.CreateContentProvider());
                DrawingSurface.SetBackgroundManipulationHandler(m_d3dInterop);
                m_ShouldCreateContentProvider = false;
            }
        }

        /// <summary>
        /// The FIXED variants map to the same page orientation as their plain counterparts.
        /// </summary>
        public void SetOrientationLock(s3eSurfaceOrientationLockEnum orientationLock)
        {
            switch (orientationLock)
            {
                case s3eSurfaceOrientationLockEnum.S3E_SURFACE_LANDSCAPE:
                case s3eSurfaceOrientationLockEnum.S3E_SURFACE_LANDSCAPE_FIXED:
                    this.SupportedOrientations = SupportedPageOrientation.Landscape;
                    return;
                case s3eSurfaceOrientationLockEnum.S3E_SURFACE_PORTRAIT:
                case s3eSurfaceOrientationLockEnum.S3E_SURFACE_PORTRAIT_FIXED:
                    this.SupportedOrientations = SupportedPageOrientation.Portrait;
                    return;
                case s3eSurfaceOrientationLockEnum.S3E_SURFACE_ORIENTATION_FREE:
                // Any unrecognised value falls back to free rotation.
                default: // freeorientation
                    this.SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
                    return;
            }
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // The renderer may veto the change; when it returns false the page does not run its
            // base orientation handling.
            if (m_Renderer.PageOrientationChanged(e.Orientation))
            {
                base.OnOrientationChanged(e);
            }
        }

        public Thread m_LoaderThread;

        private RendererNativeInterface m_Renderer;
        /// <summary>
        /// Field initialisers run before the constructor body, so the manager, loader and interop
        /// object already exist when the services are created.
        /// </summary>
        private s3eAPIManager m_APIManager = new s3eAPIManager();
        private s3eLoader m_Loader = new s3eLoader();
        private Direct3DInterop m_d3dInterop = new Direct3DInterop();
    }

    internal enum s3eMessageType
    {
        S3E_MESSAGE_CONTINUE = 0, //!< All done - continue happily.
        S3E_MESSAGE_CONTINUE_STOP = 1, //!< Continue but stop any further callbacks this frame (copyfrom S3E_MESSAGE_CONTINUE).
        S3E_MESSAGE_CONTINUE_STOP_IGNORE = 2,  //!< Continue, stop further callbacks this frame and ignore any further system processing available (copyfrom S3E_MESSAGE_CONTINUE_STOP).
    };

    /// <summary>
    /// ErrorDialog completes its task with these values cast to int, so these numbers are what the
    /// waiting side receives.
    /// </summary>
    internal enum s3eErrorResultType
    {
        S3E_ERROR_RESULT_CONTINUE = 0,         //!< Continue happily, issuing all error information.
        S3E_ERROR_RESULT_STOP = 1,             //!< Stop issuing any further error information this frame (copyfrom S3E_ERROR_RESULT_CONTINUE).
        S3E_ERROR_RESULT_IGNORE = 2,           //!< Ignore any further errors (copyfrom S3E_ERROR_RESULT_STOP).
    };

    /// <summary>
    /// Managed and native APIs live in separate maps, so one name such as "Renderer" is registered
    /// once in each without a clash. Lookups that miss return null rather than throwing.
    /// </summary>
    public class s3eAPIManager : IS3EAPIManager
    {
        private Dictionary<string, IManagedS3EAPI> m_ManagedAPIMap;
        private Dictionary<string, INativeS3EAPI> m_NativeAPIMap;

        public s3eAPIManager()
        {
            m_ManagedAPIMap = new Dictionary<string, IManagedS3EAPI>();
            m_NativeAPIMap = new Dictionary<string, INativeS3EAPI>();
        }

        /// <summary>
        /// A null name throws NullReferenceException from ToUpper before the map is touched; a null
        /// API is stored like any other value.
        /// </summary>
        public bool RegisterManagedAPI(string name, IManagedS3EAPI managedAPI)
        {
            // Names are upper-cased on register and lookup, so "s3eDebug" and "S3EDEBUG" are the
            // same key.
            name = name.ToUpper();
            try
            {
                m_ManagedAPIMap.Add(name, managedAPI);
            }

            catch (System.ArgumentException)
            {
                // A duplicate name leaves the first registration in place and returns false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same rules as RegisterManagedAPI: the key is upper-cased, and a duplicate returns false
        /// with the first entry kept.
        /// </summary>
        public bool RegisterNativeAPI(string name, INativeS3EAPI nativeAPI)
        {
            name = name.ToUpper();
            try
            {
                m_NativeAPIMap.Add(name, nativeAPI);
            }

            catch (System.ArgumentException)
            {
                return false;
            }
            return true;
        }

        public void UnregisterAllAPIs()
        {
            // After this every Register and Get call throws NullReferenceException because the
            // maps are gone.
            m_ManagedAPIMap = null;
            m_NativeAPIMap = null;
        }

        public T GetManagedAPI<T>(string name) where T : class, IManagedS3EAPI
        {
            name = name.ToUpper();
            if (!m_ManagedAPIMap.ContainsKey(name))
            {
                return null;
            }
            // Returns null both when the name is absent and when the stored API is not of type T.
            return m_ManagedAPIMap[name] as T;


        }

        /// <summary>
        /// As with GetManagedAPI, null means either no entry under the name or an entry that is not
        /// a T.
        /// </summary>
        public T GetNativeAPI<T>(string name) where T : class, INativeS3EAPI
        {
            name = name.ToUpper();
            if (!m_NativeAPIMap.ContainsKey(name))
            {
                return null;
            }
            return m_NativeAPIMap[name] as T;
        }
    }

    /// <summary>
    /// Renderer.SetSupportedOrientation casts a raw int to this type, so these numbers must match
    /// what its callers pass; unknown values reach the default branch of SetOrientationLock.
    /// </summary>
    public enum s3eSurfaceOrientationLockEnum
    {
        S3E_SURFACE_ORIENTATION_FREE = 0,           //!< Free rotation to any orientation
        S3E_SURFACE_PORTRAIT = 1,                   //!< Lock surface to portrait
        S3E_SURFACE_LANDSCAPE = 2,                  //!< Lock surface to landscape
        S3E_SURFACE_PORTRAIT_FIXED = 3,             //!< Lock surface to portrait with fixed orientation (for older OSes)
        S3E_SURFACE_LANDSCAPE_FIXED = 4,            //!< Lock surface to landscape with fixed orientation (for older OSes)
    };

    public enum s3eDeviceCallback
    {
        S3E_DEVICE_EXIT = 2,                    //!< Issued when the system wants to exit the program, eg shut down (copydoc S3E_DEVICE_EXIT)
        S3E_DEVICE_BACKGROUND = 22,             //!< Issued when the application is put to the background  (copydoc S3E_DEVICE_BACKGROUND)
        S3E_DEVICE_FOREGROUND = 23,             //!< Issued when the application is back to the foreground  (copydoc S3E_DEVICE_FOREGROUND)
        S3E_DEVICE_MAINS_POWER_CHANGED = 20,    //!< Issued when laptop power is connected/disconnected (copydoc S3E_DEVICE_MAINS_POWER_CHANGED)
    };

    public enum s3eDeviceProperty
    {
        S3E_DEVICE_OS = 0,               //!< Gets the underlying operating system for this device
        S3E_DEVICE_ID = 2,               //!< Gets the ID of this device
        S3E_DEVICE_LANGUAGE = 4,         //!< Gets the OS language code for the current user
        S3E_DEVICE_MAINS_POWER = 12,     //!< Gets the current power state (AC/DC)
        S3E_DEVICE_OS_VERSION = 13,      //!< Gets the underlying operating system version for this device. This is not the same as the OS name. For iPhone, OS names are iPhone and iPad
        S3E_DEVICE_LOCALE = 20,          //!< Gets the OS locale for the current user
        S3E_DEVICE_NAME = 21,            //!< Gets the device name
        S3E_DEVICE_UNIQUE_ID = 25,       //!< Gets the S3E_DEVICE_UNIQUE_ID for this machine, if available. The meaning is platform specific. For some platforms it might be the same as S3E_DEVICE_ID. Property supported if S3E_DEVICE_UNIQUE_ID_AVAILABLE is defined.
        S3E_DEVICE_NUM_CPU_CORES = 28,   //!< Gets the num of CPU cores in the device, it could be 1 to n.
        S3E_DEVICE_MEM_TOTAL = 29,       //!< Get total system memory on the device in kilobytes.
        S3E_DEVICE_MEM_FREE = 30,        //!< Get free system memory on the device in kilobytes.
        S3E_DEVICE_TIMEZONE = 31,        //!< Gets the default timezone of this device in hours offset from UTC (useful for time conversions). The value is in the range of -12 to +12.
        S3E_SOCKET_OPTIONS_OFFSET = 100, //!< The value of this setting specifies the base point of all the options settable via s3eSocketGetOptInt and s3eSocketSetOptInt.
        S3E_SOCKET_NETWORK_AVAILABLE = 101, //!< The value of this setting can be used to determine whether network is available or not.
        S3E_SOCKET_NETWORK_TYPE = 102, //!< The value of this settings can be used to determine the network interface used to connect to the network.
    };

    public enum s3eNetworkType
    {
        S3E_NETWORK_TYPE_NONE = 0,  //!< No network
        S3E_NETWORK_TYPE_UNKNOWN = 1,  //!< Unknown network
        S3E_NETWORK_TYPE_LAN = 2,  //!< Ethernet LAN network
        S3E_NETWORK_TYPE_WLAN = 3,  //!< Wifi network (802.11a/b/g/n)
        S3E_NETWORK_TYPE_GPRS = 4,  //!< 2G network
        S3E_NETWORK_TYPE_UMTS = 5,  //!< 3G wideband
        S3E_NETWORK_TYPE_EVDO = 6,  //!< CDMA2000
        S3E_NETWORK_TYPE_CDMA2000 = 7,  //!< CDMA2000 (same as S3E_NETWORK_TYPE_EVDO)
        S3E_NETWORK_TYPE_HSDPA = 8,  //!< WCDMA
        S3E_NETWORK_TYPE_WIMAX = 9,  //!< Wireless Interoperability for Microwave Access (IEEE 802.16a/e)
        S3E_NETWORK_TYPE_BLUETOOTH = 10, //!< Bluetooth network
        S3E_NETWORK_TYPE_EDGE = 11,
        S3E_NETWORK_TYPE_CDMA = 12,
        S3E_NETWORK_TYPE_IDEN = 13,
        S3E_NETWORK_TYPE_LTE = 14, //!< Long Term Evolution
        S3E_NETWORK_TYPE_EHRPD = 15, //!<  Evolved High Rate Packet Data (EHRPD)
        S3E_NETWORK_TYPE_HSPAPLUS = 16, //!< High Speed Packet Access+ (HSPA+)
        S3E_NETWORK_TYPE_EVDV = 17, //!< EV-DV Release A (IMT-2000-rev0)
    };
}
