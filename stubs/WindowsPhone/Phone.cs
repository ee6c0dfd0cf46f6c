// Stand-in for Microsoft.Phone.Controls and Microsoft.Phone.Shell: the phone's page, its frame, orientations and the application service.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Microsoft.Phone.Controls
{
    /// <summary>The platform's flag values, so an orientation is admitted where (orientation &amp; supported) != 0.</summary>
    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        PortraitDown = 9,
        LandscapeLeft = 18,
        LandscapeRight = 34,
    }

    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3,
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) => Orientation = orientation;

        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationPage : UserControl
    {
        private SupportedPageOrientation m_Supported = SupportedPageOrientation.Portrait;

        public PageOrientation Orientation { get; private set; } = PageOrientation.PortraitUp;

        /// <summary>A value that does not admit the current orientation makes the phone turn the page, on the UI thread.</summary>
        public SupportedPageOrientation SupportedOrientations
        {
            get => m_Supported;
            set
            {
                m_Supported = value;
                Dispatcher.BeginInvoke(() => Turn(value == SupportedPageOrientation.Landscape ? PageOrientation.LandscapeLeft : PageOrientation.PortraitUp, true));
            }
        }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) => Orientation = e.Orientation;

        /// <summary>The phone turns to this orientation where the page admits it (only when the current one is not admitted, if onlyIfNotAdmitted).</summary>
        public bool Turn(PageOrientation orientation, bool onlyIfNotAdmitted = false)
        {
            if ((onlyIfNotAdmitted && Admits(Orientation)) || !Admits(orientation))
                return false;
            OnOrientationChanged(new OrientationChangedEventArgs(orientation));
            return true;
        }

        private bool Admits(PageOrientation orientation) => ((int)orientation & (int)m_Supported) != 0;

        /// <summary>The user presses Back; returns whether the page cancelled it.</summary>
        public bool PressBack()
        {
            var args = new CancelEventArgs();
            BackKeyPress?.Invoke(this, args);
            return args.Cancel;
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        /// <summary>Creates the page whose XAML the app embeds at that path, shows it and raises Loaded on it.</summary>
        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            Type type = assembly.GetType(XamlReader.ClassOf(assembly, source.OriginalString.TrimStart('/')), true);
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            Content = page;
            page.Focus();
            page.RaiseLoaded();
            return true;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled,
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() => Current = this;

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>The phone closes the app.</summary>
        public void Close() => Closing?.Invoke(this, new ClosingEventArgs());
    }
}

namespace System.Windows
{
    using System.Collections;
    using System.Collections.Generic;

    public class Application
    {
        public Application() => Current = this;

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        /// <summary>Builds the element tree of the embedded XAML at "/Assembly;component/Path" on the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) => XamlReader.Load(component, resourceLocator);
    }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    /// <summary>A WXGA phone: 480x800 logical pixels at 160 percent.</summary>
    public class Content
    {
        public double ActualWidth => 480;
        public double ActualHeight => 800;
        public int ScaleFactor => 160;
    }
}
