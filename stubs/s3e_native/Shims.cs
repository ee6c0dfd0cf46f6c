// Stand-in for the engine's shims, through which each service hands its managed API to the engine.
namespace s3e_native
{
    /// <summary>Keeps the managed API under the service's name, which is the shim's class name less "Shim".</summary>
    public abstract class Shim<TApi> where TApi : class, IManagedS3EAPI
    {
        public void Init(TApi managed)
        {
            string name = GetType().Name;
            Engine.Keep(name.Substring(0, name.Length - "Shim".Length), managed, typeof(TApi));
        }
    }

    public class RendererShim : Shim<IManagedRendererAPI> { }
    public class s3eAccelerometerShim : Shim<IManagedS3EAccelerometerAPI> { }
    public class s3eCameraShim : Shim<IManagedS3Es3eCameraAPI> { }
    public class s3eCameraCaptureShim : Shim<IManagedS3Es3eCameraCaptureAPI> { }
    public class s3eClipboardShim : Shim<IManagedS3EClipboardAPI> { }
    public class s3eDebugShim : Shim<IManagedS3EDebugAPI> { }
    public class s3eDeviceShim : Shim<IManagedS3EDeviceAPI> { }
    public class s3eImagePickerShim : Shim<IManagedS3Es3eImagePickerAPI> { }
    public class s3eKeyboardShim : Shim<IManagedS3EKeyboardAPI> { }
    public class s3eOSReadStringShim : Shim<IManagedS3EOSReadStringAPI> { }
    public class s3ePointerShim : Shim<IManagedS3EPointerAPI> { }
    public class s3eSoundRecordShim : Shim<IManagedS3ESoundRecordAPI> { }
    public class s3eThreadShim : Shim<IManagedS3EThreadAPI> { }
    public class s3eVideoShim : Shim<IManagedS3EVideoAPI> { }
    public class s3eWindowsStoreBillingShim : Shim<IManageds3eWindowsStoreBillingAPI> { }
}
