// Stand-in for Microsoft.Devices: the phone's cameras (a generated test picture) and its shutter key.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Devices
{
    public enum CameraType
    {
        Primary,
        FrontFacing
    }

    public abstract class Camera
    {
        public static bool IsCameraTypeSupported(CameraType type) => type == CameraType.Primary || type == CameraType.FrontFacing;

        internal abstract void Start();
    }

    public sealed class CameraOperationCompletedEventArgs : EventArgs
    {
        internal CameraOperationCompletedEventArgs(bool succeeded) { Succeeded = succeeded; }

        public bool Succeeded { get; }
    }

    public sealed class PhotoCamera : Camera, IDisposable
    {
        private const int Width = 640, Height = 480;
        private readonly CameraType m_Type;
        private volatile bool m_Started, m_Disposed;
        private int m_Frame;

        public PhotoCamera(CameraType type)
        {
            m_Type = type;
        }

        public Size PreviewResolution => new Size(Width, Height);

        /// <summary>How far the sensor is turned from the phone's portrait upright, in degrees.</summary>
        public double Orientation => m_Type == CameraType.FrontFacing ? 270 : 90;

        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;

        internal override void Start()
        {
            ObjectDisposedException.ThrowIf(m_Disposed, this);
            m_Started = true;
            Task.Run(() => Initialized?.Invoke(this, new CameraOperationCompletedEventArgs(true)));
        }

        /// <summary>Fills the buffer with the next frame: colour bands that drift each frame.</summary>
        public void GetPreviewBufferArgb32(int[] buffer)
        {
            ObjectDisposedException.ThrowIf(m_Disposed, this);
            if (!m_Started)
                throw new InvalidOperationException("The camera is not started.");
            int frame = Interlocked.Increment(ref m_Frame);
            for (int i = 0; i < buffer.Length; i++)
            {
                int x = i % Width, y = i / Width % Height;
                buffer[i] = unchecked((int)0xFF000000) | ((x + frame) & 0xFF) << 16 | ((y + 2 * frame) & 0xFF) << 8 | (frame * 4 & 0xFF);
            }
        }

        public void Dispose()
        {
            m_Disposed = true;
            m_Started = false;
        }
    }

    public static class CameraVideoBrushExtensions
    {
        /// <summary>Shows the camera in the brush; the camera starts and raises Initialized from another thread.</summary>
        public static void SetSource(this VideoBrush brush, Camera camera)
        {
            brush.Source = camera;
            camera.Start();
        }
    }

    public static class CameraButtons
    {
        public static event EventHandler ShutterKeyPressed;
        public static event EventHandler ShutterKeyReleased;

        /// <summary>Host: the user presses (down) or lets go of the camera shutter key.</summary>
        public static void Press(bool down)
        {
            (down ? ShutterKeyPressed : ShutterKeyReleased)?.Invoke(null, EventArgs.Empty);
        }
    }
}
