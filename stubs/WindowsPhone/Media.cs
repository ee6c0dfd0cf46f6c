// Stand-in for System.Windows.Media and System.Windows.Media.Imaging: brushes, transforms, images, the media element and the visual tree helper.
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }

    public class VideoBrush : Brush
    {
        /// <summary>What the brush shows: the camera that was set as its source.</summary>
        public object Source { get; set; }
    }

    public abstract class Transform
    {
    }

    public class CompositeTransform : Transform
    {
        public double Rotation { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public abstract class ImageSource
    {
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => ((UIElement)reference).ChildElements.ElementAt(childIndex);
    }

    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Individualizing,
        AcquiringLicense,
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) => UriSource = uriSource;

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Media;

    /// <summary>Plays nothing: it keeps the state a player would have, with a position that runs with the clock while playing.</summary>
    public class MediaElement : FrameworkElement
    {
        private Uri m_Source;
        private MediaElementState m_State = MediaElementState.Closed;
        private TimeSpan m_Position;
        private DateTime m_PlayingSince;

        public bool AutoPlay { get; set; }
        public double Volume { get; set; }
        public bool IsMuted { get; set; }
        public MediaElementState CurrentState => m_State;

        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;

        /// <summary>A file path or file URI: Opening, then on the UI thread opened (or Closed where no such file is).</summary>
        public Uri Source
        {
            get => m_Source;
            set
            {
                m_Source = value;
                m_Position = TimeSpan.Zero;
                SetState(MediaElementState.Opening);
                Dispatcher.BeginInvoke(() =>
                {
                    if (m_Source != value)
                        return;
                    if (!File.Exists(value.IsAbsoluteUri ? value.LocalPath : value.OriginalString))
                    {
                        SetState(MediaElementState.Closed);
                        return;
                    }
                    MediaOpened?.Invoke(this, new RoutedEventArgs());
                    if (AutoPlay)
                        Play();
                });
            }
        }

        public TimeSpan Position
        {
            get => m_State == MediaElementState.Playing ? m_Position + (DateTime.UtcNow - m_PlayingSince) : m_Position;
            set
            {
                m_Position = value;
                m_PlayingSince = DateTime.UtcNow;
            }
        }

        public void Play()
        {
            if (m_State == MediaElementState.Playing)
                return;
            m_PlayingSince = DateTime.UtcNow;
            SetState(MediaElementState.Playing);
        }

        public void Pause()
        {
            m_Position = Position;
            SetState(MediaElementState.Paused);
        }

        /// <summary>The media reaches its end (the phone host's mediaend).</summary>
        public void End()
        {
            m_Position = Position;
            MediaEnded?.Invoke(this, new RoutedEventArgs());
        }

        private void SetState(MediaElementState state)
        {
            if (m_State == state)
                return;
            m_State = state;
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs());
        }
    }
}
