// Stand-in for the engine's hosting side: the loader that starts the engine and the Direct3D interop the drawing surface uses.
using Windows.Foundation;

namespace s3e_native
{
    public class s3eLoader
    {
        /// <summary>Starts the engine's own thread and returns at once.</summary>
        public void Run()
        {
            Engine.Start();
        }
    }

    public class Direct3DInterop
    {
        private Size m_WindowBounds, m_NativeResolution, m_RenderResolution;

        public Size WindowBounds { get { return m_WindowBounds; } set { m_WindowBounds = Tell(nameof(WindowBounds), value); } }
        public Size NativeResolution { get { return m_NativeResolution; } set { m_NativeResolution = Tell(nameof(NativeResolution), value); } }
        public Size RenderResolution { get { return m_RenderResolution; } set { m_RenderResolution = Tell(nameof(RenderResolution), value); } }

        public Direct3DContentProvider CreateContentProvider()
        {
            return new Direct3DContentProvider(this);
        }

        private static Size Tell(string property, Size value)
        {
            Engine.Tell("Direct3DInterop", property, value);
            return value;
        }
    }

    /// <summary>What the drawing surface draws its background from.</summary>
    public class Direct3DContentProvider
    {
        public Direct3DContentProvider(Direct3DInterop interop)
        {
            Interop = interop;
        }

        public Direct3DInterop Interop { get; private set; }
    }
}
