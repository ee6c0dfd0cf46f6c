// Stand-in for the engine's API contracts: the API manager, the marker interfaces and one managed API per service.
namespace s3e_native
{
    public interface IManagedS3EAPI
    {
    }

    public interface INativeS3EAPI
    {
    }

    public interface IS3EAPIManager
    {
        bool RegisterManagedAPI(string name, IManagedS3EAPI managedAPI);
        bool RegisterNativeAPI(string name, INativeS3EAPI nativeAPI);
        void UnregisterAllAPIs();
        T GetManagedAPI<T>(string name) where T : class, IManagedS3EAPI;
        T GetNativeAPI<T>(string name) where T : class, INativeS3EAPI;
    }

    public interface IManagedS3EEDKAPI : IManagedS3EAPI
    {
        bool ExtRegister(IS3EAPIManager apiManager, object mainPage);
    }

    public interface IManagedRendererAPI : IManagedS3EAPI
    {
        int GetWidth();
        int GetHeight();
        void SetSupportedOrientation(int orientationLock);
        Win8PageOrientation GetOrientation();
    }

    public interface IManagedS3EAccelerometerAPI : IManagedS3EAPI
    {
        bool s3eAccelerometerStart();
        bool s3eAccelerometerStop();
    }

    public interface IManagedS3Es3eCameraAPI : IManagedS3EAPI
    {
        void s3eCameraInit_managed();
        int s3eCameraGetInt_managed(int prop);
        int s3eCameraSetInt_managed(int prop, int value);
        bool s3eCameraIsFormatSupported_managed();
        int s3eCameraStart_managed(int size, int format, int quality);
        int s3eCameraStop_managed();
    }

    public interface IManagedS3Es3eCameraCaptureAPI : IManagedS3EAPI
    {
        void s3eCameraCaptureInit_managed();
        void s3eCameraCaptureTerm_managed();
        bool s3eCameraCaptureIsFormatSupported_managed(int format);
        bool s3eCameraCaptureToFile_managed(int requestFormat, out string fileName);
        bool s3eCameraCaptureToBuffer_managed(int requestFormat, out byte[] buffer);
    }

    public interface IManagedS3EClipboardAPI : IManagedS3EAPI
    {
        bool SetText(string text);
    }

    public interface IManagedS3EDebugAPI : IManagedS3EAPI
    {
        int ShowAssertDialog(string msg, int dlgtype);
    }

    public interface IManagedS3EDeviceAPI : IManagedS3EAPI
    {
        void SetupListeners();
        string GetDevicePropertyString(int id);
        int GetDevicePropertyInt(int id);
        void BackLightOn();
        void BackLightOff();
    }

    public interface IManagedS3Es3eImagePickerAPI : IManagedS3EAPI
    {
        void s3eImagePickerInit_managed();
        void s3eImagePickerTerm_managed();
        int s3eImagePickerToFilePath_managed(int requestFormat, int limit);
        int s3eImagePickerToBuffer_managed(int requestFormat, int limit);
        int s3eImagePickerSaveToGallery_managed(int nImageInfoFormat, byte[] pImageInfoBuf, string fileName);
    }

    public interface IManagedS3EKeyboardAPI : IManagedS3EAPI
    {
        void ShowVirtualKeyboard();
        void HideVirtualKeyboard();
    }

    public interface IManagedS3EOSReadStringAPI : IManagedS3EAPI
    {
        bool s3eOSReadStringUTF8_managed(string prompt, string defaultValue, int flags, out string result);
    }

    public interface IManagedS3EPointerAPI : IManagedS3EAPI
    {
        void RemoveListeners();
        void SetupListeners();
    }

    public interface IManagedS3ESoundRecordAPI : IManagedS3EAPI
    {
        bool s3eSoundRecordStart_managed();
        bool s3eSoundRecordStop_managed();
    }

    public interface IManagedS3EThreadAPI : IManagedS3EAPI
    {
        void RunOnUIThread(s3eUIThreadRunnable runnable, bool async);
    }

    public interface IManagedS3EVideoAPI : IManagedS3EAPI
    {
        void NotifyResize(int width, int height);
        bool PlayJPEG(string fileName, int x, int y, int width, int height);
        bool Play(string fileName, uint repeatCount, int x, int y, int width, int height, int volume);
        bool Stop();
        bool Pause();
        bool Resume();
        int GetStatus();
        int GetVolume();
        int GetPosition();
        void SetVolume(int volume);
        void SaveState();
    }

    public interface IManageds3eWindowsStoreBillingAPI : IManagedS3EAPI
    {
        bool IsTrial();
        void BuyFull();
        int ParseReceiptXML(CProductReceiptDataRT data, string xmlreceipt);
    }
}
