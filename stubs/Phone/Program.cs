// Stand-in for the phone itself: starts the app as the phone does, then reads the engine's calls and the user's actions from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Audio;
using Windows.Devices.Sensors;
using s3e_native;

namespace Phone
{
    public static class Program
    {
        private static readonly Dispatcher UI = Dispatcher.UI;
        private static readonly string Install = AppContext.BaseDirectory;
        private static Task s_Call = Task.CompletedTask;

        public static int Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Do(Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray());
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IOException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    Console.WriteLine("phone: cannot do '" + line + "': " + e.Message);
                }
                // Lets the engine call return (or wait for the user), and the UI work queued so far run, before the next line.
                s_Call.Wait(500);
                UI.Settle();
            }
            UI.Invoke(() => PhoneApplicationService.Current.Close());
            return 0;
        }

        /// <summary>Reads the app's manifests, creates the App on the UI thread and navigates its frame to the first page.</summary>
        private static void Start()
        {
            XElement manifest = XDocument.Load(Path.Combine(Install, "AppManifest.xaml")).Root;
            // The package's parts load by name from the install folder.
            var parts = manifest.Elements().Where(e => e.Name.LocalName == "Deployment.Parts").Elements()
                .Select(p => p.Attributes().FirstOrDefault(a => a.Name.LocalName == "Name")?.Value).Where(n => n != null).ToList();
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                string file = Path.Combine(Install, name.Name + ".dll");
                return parts.Contains(name.Name) && File.Exists(file) ? context.LoadFromAssemblyPath(file) : null;
            };
            string page = (string)XDocument.Load(Path.Combine(Install, "WMAppManifest.xml")).Descendants("DefaultTask").First().Attribute("NavigationPage");
            UI.Invoke(() =>
            {
                Assembly app = Assembly.Load((string)manifest.Attribute("EntryPointAssembly"));
                Activator.CreateInstance(app.GetType((string)manifest.Attribute("EntryPointType"), true));
                ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/" + page, UriKind.Relative));
            });
        }

        private static PhoneApplicationPage Page => (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;

        private static void Do(string[] words)
        {
            if (words.Length == 0)
                return;
            if (Engine.TryGetService(words[0], out object api, out Type apiInterface))
            {
                Call(api, apiInterface, words);
                return;
            }
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "tap":
                    Button button = null;
                    // Picks a button by its Name or its string Content among elements that are not
                    // collapsed, not by a screen position as on the phone, so a covered button can
                    // still be tapped.
                    UI.Invoke(() => button = Visible(Page).Concat(Popup.OpenPopups.Reverse().SelectMany(Visible)).OfType<Button>()
                        .FirstOrDefault(b => b.Name == rest || b.Content as string == rest));
                    if (button == null)
                        Console.WriteLine("phone: no visible button " + rest);
                    else
                        UI.Invoke(button.RaiseClick);
                    break;
                case "type":
                    string text = Regex.Unescape(rest);
                    UI.Invoke(() =>
                    {
                        if (FocusManager.GetFocusedElement() is Control focused)
                            foreach (char c in text)
                                focused.TypeKey(c);
                    });
                    break;
                case "back":
                    bool cancelled = false;
                    UI.Invoke(() => cancelled = Page.PressBack());
                    if (!cancelled)
                    {
                        Console.WriteLine("phone: back leaves the app");
                        UI.Invoke(() => PhoneApplicationService.Current.Close());
                        Environment.Exit(0);
                    }
                    break;
                case "shutter":
                    bool down = words[1] == "down";
                    UI.Invoke(() => CameraButtons.Press(down));
                    break;
                case "touch":
                    var action = Enum.Parse<TouchAction>(words[2], true);
                    var position = new Point(double.Parse(words[3]), double.Parse(words[4]));
                    UI.Invoke(() => Touch.Report(int.Parse(words[1]), action, position));
                    break;
                case "rotate":
                    var orientation = Enum.Parse<PageOrientation>(words[1], true);
                    bool turned = false;
                    UI.Invoke(() => turned = Page.Turn(orientation));
                    if (!turned)
                        Console.WriteLine("phone: the page does not turn to " + orientation);
                    break;
                case "accel":
                    double[] g = words.Skip(1).Take(3).Select(double.Parse).ToArray();
                    // Readings arrive only when the host sends an accel line, not every
                    // ReportInterval as a real sensor reports.
                    UI.Invoke(() => Accelerometer.GetDefault().Report(g[0], g[1], g[2]));
                    break;
                case "power":
                    var source = Enum.Parse<PowerSource>(words[1], true);
                    UI.Invoke(() => DeviceStatus.SetPowerSource(source));
                    break;
                case "network":
                    var type = new Dictionary<string, NetworkInterfaceType> { ["none"] = NetworkInterfaceType.None, ["wifi"] = NetworkInterfaceType.Wireless80211,
                        ["ethernet"] = NetworkInterfaceType.Ethernet, ["gsm"] = NetworkInterfaceType.MobileBroadbandGsm, ["cdma"] = NetworkInterfaceType.MobileBroadbandCdma }[words[1]];
                    var subtype = words.Length > 2 ? Enum.Parse<NetworkInterfaceSubType>(words[2], true) : NetworkInterfaceSubType.Unknown;
                    UI.Invoke(() => DeviceNetworkInformation.Change(type, subtype));
                    break;
                case "photo":
                case "cancel":
                    string file = words[0] == "photo" ? Path.GetFullPath(rest) : null;
                    if (file != null && !File.Exists(file))
                        throw new FileNotFoundException("no such file", file);
                    bool answered = false;
                    UI.Invoke(() => answered = ChooserBase<PhotoResult>.Answer(file));
                    if (!answered)
                        Console.WriteLine("phone: no camera or photo chooser is open");
                    break;
                case "mic":
                    Microphone.Default.Feed(File.ReadAllBytes(rest));
                    break;
                case "mediaend":
                    UI.Invoke(() =>
                    {
                        foreach (var media in FrameworkElement.Tree(Page).OfType<MediaElement>().ToList())
                            media.End();
                    });
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(words[1]));
                    break;
                case "screen":
                    UI.Invoke(Screen);
                    break;
                case "clipboard":
                    Console.WriteLine("phone: clipboard: " + Clipboard.GetText());
                    break;
                default:
                    Console.WriteLine("phone: unknown line: " + string.Join(" ", words));
                    break;
            }
        }

        /// <summary>An engine call: runs on the engine's thread; its result is printed when it returns.</summary>
        private static void Call(object api, Type apiInterface, string[] words)
        {
            MethodInfo method = apiInterface.GetMethod(words[1]) ?? throw new ArgumentException(words[0] + " has no method " + words[1]);
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            int next = 2;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (parameters[i].IsOut)
                    continue;
                if (type == typeof(s3eUIThreadRunnable) || type == typeof(CProductReceiptDataRT))
                    args[i] = Activator.CreateInstance(type);
                else if (next >= words.Length)
                    throw new ArgumentException(words[0] + "." + method.Name + " takes " + string.Join(", ", parameters.Select(p => p.ParameterType.Name + " " + p.Name)));
                else if (words[next].StartsWith("@"))
                    args[i] = type == typeof(byte[]) ? File.ReadAllBytes(words[next++].Substring(1)) : File.ReadAllText(words[next++].Substring(1));
                else
                    args[i] = Convert.ChangeType(words[next++], type, System.Globalization.CultureInfo.InvariantCulture);
            }
            string head = words[0] + "." + method.Name;
            s_Call = Engine.Run(() =>
            {
                try
                {
                    object result = method.Invoke(api, args);
                    Console.WriteLine(head + " -> " + (method.ReturnType == typeof(void) ? "done" : Show(result)));
                    for (int i = 0; i < parameters.Length; i++)
                        if (parameters[i].IsOut || args[i] is CProductReceiptDataRT)
                            Console.WriteLine("  " + parameters[i].Name + " = " + Show(args[i]));
                }
                catch (Exception e)
                {
                    Exception thrown = (e as TargetInvocationException)?.InnerException ?? e;
                    Console.WriteLine(head + " threw " + thrown.GetType().Name + ": " + thrown.Message);
                }
            });
        }

        private static string Show(object value) =>
            value is byte[] bytes ? bytes.Length + " bytes " + BitConverter.ToString(bytes.Take(8).ToArray()) : Engine.Format(value);

        /// <summary>The element and what it holds, leaving out what is collapsed.</summary>
        private static IEnumerable<UIElement> Visible(UIElement e) =>
            e.Visibility == Visibility.Collapsed ? Enumerable.Empty<UIElement>() : new[] { e }.Concat(e.ChildElements.SelectMany(Visible));

        private static void Screen()
        {
            Console.WriteLine("phone: screen " + Page.Orientation + ", idle detection " + PhoneApplicationService.Current.UserIdleDetectionMode);
            Print(Page, 1);
            foreach (Popup popup in Popup.OpenPopups)
            {
                Console.WriteLine("  popup rotated " + ((popup.RenderTransform as System.Windows.Media.CompositeTransform)?.Rotation ?? 0));
                Print(popup.Child, 2);
            }
        }

        private static void Print(UIElement e, int depth)
        {
            var f = (FrameworkElement)e;
            string shown = e switch
            {
                TextBlock t => " \"" + t.Text + "\"",
                Button b => " \"" + b.Content + "\"",
                TextBox t => " \"" + t.Text + "\"" + (t.InputScope == null ? "" : " input " + string.Join(",", t.InputScope.Names.Cast<InputScopeName>().Select(n => n.NameValue))),
                PasswordBox p => " \"" + new string('*', p.Password.Length) + "\"",
                Image i => " " + (i.Source as BitmapImage)?.UriSource,
                MediaElement m => " " + m.CurrentState + " " + m.Source,
                _ => "",
            };
            Console.WriteLine(new string(' ', depth * 2) + e.GetType().Name + (f.Name == null ? "" : " " + f.Name) + shown + " " + f.ActualWidth + "x" + f.ActualHeight
                + (e.CanvasPosition.X == 0 && e.CanvasPosition.Y == 0 ? "" : " at " + e.CanvasPosition.X + "," + e.CanvasPosition.Y) + (e.Visibility == Visibility.Collapsed ? " collapsed" : ""));
            foreach (UIElement child in e.ChildElements)
                Print(child, depth + 1);
        }
    }
}
