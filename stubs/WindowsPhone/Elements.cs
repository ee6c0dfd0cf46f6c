// Stand-in for the Silverlight element tree (System.Windows, System.Windows.Controls, .Primitives): no layout, no rendering, just the objects, their events and focus.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }

    public enum MessageBoxResult
    {
        None,
        OK,
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher => Dispatcher.UI;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }

        /// <summary>Where Canvas.SetLeft/SetTop put it.</summary>
        public Point CanvasPosition { get; internal set; }

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler LostFocus;

        /// <summary>The elements it holds: a panel's children, a control's content, a popup's child.</summary>
        public virtual IEnumerable<UIElement> ChildElements => Enumerable.Empty<UIElement>();

        internal void RaiseKey(bool down, KeyEventArgs e) => (down ? KeyDown : KeyUp)?.Invoke(this, e);
        internal void RaiseLostFocus() => LostFocus?.Invoke(this, new RoutedEventArgs());
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>Its size where set, else the screen's logical size.</summary>
        public double ActualWidth => double.IsNaN(Width) ? Application.Current.Host.Content.ActualWidth : Width;
        /// <summary>
        /// Both sizes come from Width and Height or the fixed screen size rather than from layout
        /// as in Silverlight, so an element with neither set reports 480 by 800 whatever its
        /// parent.
        /// </summary>
        public double ActualHeight => double.IsNaN(Height) ? Application.Current.Host.Content.ActualHeight : Height;

        public event RoutedEventHandler Loaded;
#pragma warning disable CS0067 // the page is never navigated away from here
        public event RoutedEventHandler Unloaded;
#pragma warning restore CS0067

        public object FindName(string name) => Tree(this).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);

        /// <summary>The element and all it holds, depth first.</summary>
        public static IEnumerable<UIElement> Tree(UIElement e) => new[] { e }.Concat(e.ChildElements.SelectMany(Tree));

        /// <summary>Raises Loaded on the element and everything it holds (the frame does, on navigation).</summary>
        public void RaiseLoaded()
        {
            foreach (var e in Tree(this).OfType<FrameworkElement>().ToList())
                e.Loaded?.Invoke(e, new RoutedEventArgs());
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            // Writes the text to the console and returns OK at once, where Silverlight shows a
            // modal box and waits for the user to dismiss it.
            Console.WriteLine("phone: message box: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public static class Clipboard
    {
        private static string s_Text = "";

        public static void SetText(string text) => s_Text = text;

        public static string GetText() => s_Text;
    }
}

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        public override IEnumerable<UIElement> ChildElements => Children;
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
        public Brush Background { get; set; }

        public static void SetLeft(UIElement element, double length) => element.CanvasPosition = new Point(length, element.CanvasPosition.Y);

        public static void SetTop(UIElement element, double length) => element.CanvasPosition = new Point(element.CanvasPosition.X, length);
    }

    public class DrawingSurfaceBackgroundGrid : Grid
    {
        public object ContentProvider { get; private set; }
        public object ManipulationHandler { get; private set; }

        public void SetBackgroundContentProvider(object contentProvider) => ContentProvider = contentProvider;

        public void SetBackgroundManipulationHandler(object manipulationHandler) => ManipulationHandler = manipulationHandler;
    }

    public class Control : FrameworkElement
    {
        /// <summary>Moves the focus here; the element that had it gets LostFocus.</summary>
        public bool Focus()
        {
            UIElement had = FocusManager.Focused;
            FocusManager.Focused = this;
            if (had != null && had != this)
                had.RaiseLostFocus();
            // Always reports success, even for a collapsed control, where Silverlight returns
            // false when the control cannot take the focus.
            return true;
        }

        /// <summary>The user types one key here: KeyDown, the edit, KeyUp.</summary>
        public void TypeKey(char c)
        {
            char up = char.ToUpperInvariant(c);
            Key key = c == '\n' ? Key.Enter : c == '\b' ? Key.Back : c == ' ' ? Key.Space
                : up >= 'A' && up <= 'Z' ? Key.A + (up - 'A') : c >= '0' && c <= '9' ? Key.D0 + (c - '0') : Key.Unknown;
            RaiseKey(true, new KeyEventArgs { Key = key, PlatformKeyCode = up });
            if (this is TextBox box)
                box.Text = Edit(box.Text, c, box.AcceptsReturn);
            else if (this is PasswordBox password)
                password.Password = Edit(password.Password, c, false);
            RaiseKey(false, new KeyEventArgs { Key = key, PlatformKeyCode = up });
        }

        /// <summary>
        /// Edits only at the end of the text: Backspace drops the last character, Enter adds a
        /// carriage return only where AcceptsReturn is set, and anything else is appended, whereas
        /// a real text box edits at the caret and replaces any selection.
        /// </summary>
        private static string Edit(string text, char c, bool acceptsReturn) =>
            c == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : c == '\n' ? (acceptsReturn ? text + "\r" : text) : text + c;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        public override IEnumerable<UIElement> ChildElements => Content is UIElement e ? new[] { e } : Enumerable.Empty<UIElement>();
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }

        public override IEnumerable<UIElement> ChildElements => Content != null ? new[] { Content } : Enumerable.Empty<UIElement>();
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        public void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public bool AcceptsReturn { get; set; }
        public InputScope InputScope { get; set; }
    }

    public class PasswordBox : Control
    {
        public string Password { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        private static readonly List<Popup> s_Open = new List<Popup>();

        /// <summary>The popups the phone shows, oldest first.</summary>
        public static IReadOnlyList<Popup> OpenPopups => s_Open;

        public UIElement Child { get; set; }

        public bool IsOpen
        {
            get => s_Open.Contains(this);
            set
            {
                s_Open.Remove(this);
                if (value)
                    s_Open.Add(this);
            }
        }

        public override IEnumerable<UIElement> ChildElements => Child != null ? new[] { Child } : Enumerable.Empty<UIElement>();
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None, Back, Tab, Enter, Shift, Ctrl, Alt, CapsLock, Escape, Space, PageUp, PageDown, End, Home, Left, Up, Right, Down, Insert, Delete,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        NumPad0, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply, Add, Subtract, Decimal, Divide, Unknown,
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; set; }
        public int PlatformKeyCode { get; set; }
        public bool Handled { get; set; }
    }

    public static class FocusManager
    {
        internal static UIElement Focused;

        public static object GetFocusedElement() => Focused;
    }

    public enum InputScopeNameValue
    {
        Default,
        Url,
        EmailSmtpAddress,
        Number,
    }

    public class InputScopeName
    {
        public InputScopeNameValue NameValue { get; set; }
    }

    public class InputScope
    {
        public IList Names { get; } = new List<InputScopeName>();
    }

    public enum TouchAction
    {
        Down,
        Move,
        Up,
    }

    public class TouchDevice
    {
        public int Id { get; set; }
    }

    public class TouchPoint
    {
        public Point Position { get; set; }
        public TouchDevice TouchDevice { get; set; }
        public TouchAction Action { get; set; }
    }

    public class TouchPointCollection : List<TouchPoint>
    {
    }

    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

    public class TouchFrameEventArgs : EventArgs
    {
        private readonly TouchPointCollection m_Points;

        public TouchFrameEventArgs(TouchPointCollection points) => m_Points = points;

        /// <summary>Positions are in logical pixels from the screen's top left, whatever the element.</summary>
        public TouchPointCollection GetTouchPoints(UIElement relativeTo) => m_Points;
    }

    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;

        /// <summary>The phone reports one touch point.</summary>
        public static void Report(int id, TouchAction action, Point position)
        {
            var point = new TouchPoint { Position = position, TouchDevice = new TouchDevice { Id = id }, Action = action };
            FrameReported?.Invoke(null, new TouchFrameEventArgs(new TouchPointCollection { point }));
        }
    }
}
