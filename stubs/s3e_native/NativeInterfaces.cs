// Stand-in for the engine's native interfaces: each call is the app telling the engine something, printed and logged.
using System;
using Microsoft.Phone.Controls;

namespace s3e_native
{
    public class RendererNativeInterface : INativeS3EAPI
    {
        /// <summary>The page orientation last reported to the engine.</summary>
        public PageOrientation Orientation { get; private set; }

        /// <summary>Keeps the orientation and always lets the page rotate.</summary>
        public bool PageOrientationChanged(PageOrientation orientation)
        {
            // Like every method of these stub classes, this only prints and logs the call through
            // Engine.Tell, keeping the orientation here, unlike the engine's own native
            // interfaces, which pass the call on to the native engine.
            Engine.Tell("Renderer", nameof(PageOrientationChanged), orientation);
            Orientation = orientation;
            return true;
        }
    }

    public class s3eAccelerometerNativeInterface : INativeS3EAPI
    {
        public void s3eAccelerometerSetValues(int x, int y, int z)
        {
            Engine.Tell("s3eAccelerometer", nameof(s3eAccelerometerSetValues), x, y, z);
        }
    }

    public class s3eCameraNativeInterface : INativeS3EAPI
    {
        public void s3eCameraPreviewCallback(int[] buffer, int width, int height, int orientation)
        {
            Engine.Tell("s3eCamera", nameof(s3eCameraPreviewCallback), buffer, width, height, orientation);
        }
    }

    public class s3eDeviceNativeInterface : INativeS3EAPI
    {
        public void FireCallback(int callback, int value)
        {
            Engine.Tell("s3eDevice", nameof(FireCallback), callback, value);
        }
    }

    public class s3eImagePickerNativeInterface : INativeS3EAPI
    {
        public void AddResult(int format, byte[] buffer, string fileName)
        {
            Engine.Tell("s3eImagePicker", nameof(AddResult), format, buffer, fileName);
        }

        /// <summary>1 (JPG) for a name ending .jpg or .jpeg in any case, else 7 (unknown).</summary>
        public int CalcFormat(string fileName)
        {
            Engine.Tell("s3eImagePicker", nameof(CalcFormat), fileName);
            bool jpg = fileName != null && (fileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase));
            return jpg ? 1 : 7;
        }
    }

    public class s3eKeyboardNativeInterface : INativeS3EAPI
    {
        public void s3eKeyboardSetState(int key, bool pressed)
        {
            Engine.Tell("s3eKeyboard", nameof(s3eKeyboardSetState), key, pressed);
        }

        public void s3eKeyboardAddNativeChar(char ch)
        {
            Engine.Tell("s3eKeyboard", nameof(s3eKeyboardAddNativeChar), ch);
        }
    }

    public class s3ePointerNativeInterface : INativeS3EAPI
    {
        public void s3ePointerUpdate(int id, s3ePointerUpdateAction action, int x, int y)
        {
            Engine.Tell("s3ePointer", nameof(s3ePointerUpdate), id, action, x, y);
        }
    }

    public class s3eSoundRecordNativeInterface : INativeS3EAPI
    {
        public void s3eSoundRecord_recordAudio(byte[] buffer, int count, int sampleRate)
        {
            Engine.Tell("s3eSoundRecord", nameof(s3eSoundRecord_recordAudio), buffer, count, sampleRate);
        }
    }

    // The app never calls into these services' native side.
    public class s3eCameraCaptureNativeInterface : INativeS3EAPI { }
    public class s3eClipboardNativeInterface : INativeS3EAPI { }
    public class s3eDebugNativeInterface : INativeS3EAPI { }
    public class s3eOSReadStringNativeInterface : INativeS3EAPI { }
    public class s3eThreadNativeInterface : INativeS3EAPI { }
    public class s3eVideoNativeInterface : INativeS3EAPI { }
    public class s3eWindowsStoreBillingNativeInterface : INativeS3EAPI { }
}
