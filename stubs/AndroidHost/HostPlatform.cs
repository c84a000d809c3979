// Part of the stand-in Android host (see Program.cs): what the Android head and Forms.Init give Xamarin.Forms on a
// device, for the console and the tests alike: platform services over a main loop, device info, system resources,
// pages made live, and the page dialogs (alert, action sheet, prompt) handed on to whoever answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public sealed class HostPlatform : IPlatformServices
    {
        static HostPlatform _current;

        public MainLoop Loop { get; } = new MainLoop();
        public string RuntimePlatform { get; }
        public Application App { get; private set; }

        // each dialog a page shows; the handler answers it now or later (HostDialog.Answer)
        public event Action<HostDialog> DialogShown;

        HostPlatform(string runtimePlatform)
        {
            RuntimePlatform = runtimePlatform;
            Loop.Idle += EnablePages;
        }

        // sets up Xamarin.Forms once per process ("Android" or "iOS")
        public static HostPlatform Start(string runtimePlatform = Device.Android)
        {
            if (_current != null) return _current;
            var host = new HostPlatform(runtimePlatform);
            host.Loop.Invoke(() =>
            {
                Device.PlatformServices = host;
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(host, Page.AlertSignalName, (page, a) =>
                    host.Show(new HostDialog("alert", page, a.Title, a.Message, new[] { a.Accept, a.Cancel },
                        choice => a.SetResult(choice != null && choice == a.Accept))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(host, Page.ActionSheetSignalName, (page, a) =>
                    host.Show(new HostDialog("action sheet", page, a.Title, null,
                        new[] { a.Destruction }.Concat(a.Buttons ?? new string[0]).Append(a.Cancel), a.SetResult)));
                MessagingCenter.Subscribe<Page, PromptArguments>(host, Page.PromptSignalName, (page, a) =>
                    host.Show(new HostDialog("prompt", page, a.Title, a.Message, new[] { a.Accept, a.Cancel },
                        text => a.SetResult(text == a.Cancel ? null : text)) { InitialValue = a.InitialValue }));
            });
            return _current = host;
        }

        // what LoadApplication does on a device: the app is made on the main thread, then started
        public Application LoadApplication(Func<Application> create)
        {
            return Loop.Invoke(() =>
            {
                App = create();
                // as the renderer does: a modal page appears when pushed and disappears when popped
                App.ModalPushed += (s, e) => e.Modal.SendAppearing();
                App.ModalPopped += (s, e) => e.Modal.SendDisappearing();
                App.SendStart();
                EnablePages();
                return App;
            });
        }

        // waits (off the loop) until cond, read on the loop, is true; false when the time runs out
        public bool WaitUntil(Func<bool> cond, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!Loop.Invoke(cond))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        void Show(HostDialog dialog)
        {
            if (DialogShown != null) DialogShown(dialog);
            else Console.WriteLine("(no one answers the " + dialog.Kind + " " + dialog.Title + ")");
        }

        // a renderer makes each page it shows live: only then do its dialogs go out
        void EnablePages()
        {
            if (App?.MainPage == null) return;
            foreach (var page in new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack))
                Enable(page);
        }

        static void Enable(Page page)
        {
            if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                Enable(child);
        }

        // IPlatformServices
        public bool IsInvokeRequired => !Loop.IsOnLoop;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Loop.Enqueue(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Loop.StartTimer(interval, callback);
        public Ticker CreateTicker() => new LoopTicker(Loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);
        public void QuitApplication() => Loop.Quit();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("the stand-in host loads no images");
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("the stand-in host has no isolated storage");
        // a console has no pixels: every native view measures the same
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 40));

        // Android's text sizes in sp
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        // the phone of the Xamarin.Essentials stand-in: 1080 x 2340 pixels, upright
        sealed class PhoneInfo : DeviceInfo
        {
            public PhoneInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
            public override Size PixelScreenSize => new Size(1080, 2340);
            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
            public override double ScalingFactor => 2.75;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // animation frames, every 16 ms on the loop while enabled
        sealed class LoopTicker : Ticker
        {
            readonly MainLoop _loop;
            int _run;
            public LoopTicker(MainLoop loop) { _loop = loop; }
            protected override void EnableTimer()
            {
                int run = ++_run;
                _loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (run != _run) return false;
                    SendSignals();
                    return true;
                });
            }
            protected override void DisableTimer() => _run++;
        }
    }

    // an alert, action sheet or prompt waiting for its answer
    public sealed class HostDialog
    {
        readonly Action<string> _answer;

        public HostDialog(string kind, Page page, string title, string message, IEnumerable<string> choices, Action<string> answer)
        {
            Kind = kind;
            Page = page;
            Title = title;
            Message = message;
            Choices = choices.Where(c => c != null).ToList();
            _answer = answer;
        }

        public string Kind { get; }
        public Page Page { get; }
        public string Title { get; }
        public string Message { get; }
        // the buttons, in order (a prompt's are OK and Cancel)
        public IReadOnlyList<string> Choices { get; }
        public string InitialValue { get; set; }
        public bool Answered { get; private set; }

        // a button's text; for a prompt the text typed, or its Cancel button
        public void Answer(string choice)
        {
            Answered = true;
            _answer(choice);
        }
    }
}
