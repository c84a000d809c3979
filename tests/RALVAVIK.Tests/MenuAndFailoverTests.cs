/*
 * End-to-end tests of the started app's menu and of the failover Mainz's timer makes between the
 * configured local address and the host name's address. Every read or click of a Xamarin element
 * runs on the host's main loop through On, and results that the link produces on its own timer are
 * awaited with WaitFor, up to 20 s. The constructor keeps the config file's text and hooks a
 * handler that records every dialog and answers those whose title is in Answers. Dispose closes
 * the modal pages one at a time, restores the file and link, resumes polling, and waits for a
 * connected link so that the next test starts from one. The diagnostics and failover tests start
 * their own TcpModule device, and the failover tests point the config at addresses where a device
 * does or doesn't listen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using AndroidHost;
using B10Device;
using Newtonsoft.Json.Linq;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib3.Pages.Net;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;
using Xunit;

namespace RALVAVIK.Tests
{
    /// <summary>
    /// The menu's Config, Communication and About sections and the address failover of Mainz's timer, in the started
    /// app. Each test puts back the config file, the config read from it, the rooms and the link's address it changed.
    /// </summary>
    [Collection("app")]
    public class MenuAndFailoverTests : IDisposable
    {
        /// <summary>
        /// The link polls on its own timer, so the tests wait for conditions up to this limit
        /// instead of checking them once.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        readonly StartedApp _app;
        readonly Mainz _mainz;
        readonly string _file;
        readonly string _savedFile;
        /// <summary>
        /// Holds every dialog shown, answered or not, so that a test can read a dialog's message
        /// after it closes.
        /// </summary>
        readonly List<HostDialog> _dialogs = new List<HostDialog>();
        /// <summary>
        /// Kept in a field so that Dispose can unsubscribe the same delegate it subscribed.
        /// </summary>
        readonly Action<HostDialog> _answer;
        /// <summary>
        /// Set by tests that replace the book, so that Dispose rebuilds the rooms and the home
        /// page.
        /// </summary>
        bool _roomsChanged;

        public MenuAndFailoverTests(StartedApp app)
        {
            _app = app;
            _mainz = app.Root.XMainz;
            _file = _mainz.XConfigStorage.Filename;
            // Read before the test changes anything, and written back in Dispose.
            _savedFile = File.ReadAllText(_file);
            // A dialog whose title has no entry in Answers is recorded but left open.
            _answer = d => { _dialogs.Add(d); if (Answers.TryGetValue(d.Title, out string a)) d.Answer(a); };
            _app.Host.DialogShown += _answer;
        }

        // the answer given to each dialog, by its title
        Dictionary<string, string> Answers { get; } = new Dictionary<string, string>();

        public void Dispose()
        {
            _app.Host.DialogShown -= _answer;
            var nav = _app.Root.Navigation;
            // Pops one modal page at a time and waits for the stack to shrink before popping the
            // next, because the pop's Task is not awaited. Count is read again on each pass.
            while (On(() => nav.ModalStack.Count) > 0)
            {
                int n = On(() => nav.ModalStack.Count);
                On(() => nav.PopModalAsync(false));
                Assert.True(_app.Host.WaitUntil(() => nav.ModalStack.Count < n, Wait));
            }
            On(() =>
            {
                // AFailedSave leaves a folder at the config's path, and the folder has to go
                // before the text can be written back.
                if (Directory.Exists(_file)) Directory.Delete(_file);
                File.WriteAllText(_file, _savedFile);
                // Rereading makes XConfig match the restored file, so the last good IP and port
                // used below come from it.
                _mainz.XConfigStorage.ReadConfig();
                var config = _mainz.XConfigStorage.XConfig;
                // The link's address and port are assigned only where they differ from the last
                // good ones.
                if (_mainz.B10_net.XRemoteAddr != config.XLastGoodIP) _mainz.B10_net.XRemoteAddr = config.XLastGoodIP;
                if (_mainz.B10_net.XRemotePort != config.XLastGoodPort) _mainz.B10_net.XRemotePort = config.XLastGoodPort;
                // The host name dialog pauses polling, and resuming here leaves the link polling
                // for the next test.
                _mainz.B10_net.ResumePolling();
                if (_roomsChanged)
                {
                    _mainz.XGenerate_RoomsDP_from_Config();
                    _app.Root.Set_homepage(0);
                }
                return 0;
            });
            // Waits until the link connects again, so that each test starts against a live
            // controller.
            Assert.True(_app.Host.WaitUntil(() => !_mainz.B10_net.XErrorCount.XDisconnected, Wait));
        }

        /// <summary>
        /// Runs f on the host's loop and returns its result. Every access to a page or element goes
        /// through this method.
        /// </summary>
        T On<T>(Func<T> f) => _app.Host.Loop.Invoke(f);

        bool WaitFor(Func<bool> cond) => _app.Host.WaitUntil(cond, Wait);

        /// <summary>
        /// Finds the first button of type T in the master page's menu (a StackLayout in a
        /// ScrollView), filtered by which when one is given, and fires it as a tap would.
        /// </summary>
        void Click<T>(Func<T, bool> which = null) where T : Button => On(() =>
        {
            var menu = (StackLayout)((ScrollView)((ContentPage)_app.Root.Master).Content).Content;
            ((IButtonController)menu.Children.OfType<T>().First(b => which == null || which(b))).SendClicked();
            return 0;
        });

        static void Click(Button b) => ((IButtonController)b).SendClicked();

        /// <summary>
        /// The top modal page, or null when none is open.
        /// </summary>
        Page Modal => On(() => _app.Root.Navigation.ModalStack.LastOrDefault());

        string[] RoomTitles() => On(() => _mainz.XroomsDP.Children.Select(r => r.Title).ToArray());

        /// <summary>
        /// Lists the config's folder, so that a test can check the config file stays the only file
        /// there.
        /// </summary>
        string[] FolderFiles() => Directory.GetFiles(_mainz.XConfigStorage.CurrentFolder);

        static string[] BookTitles(ClsControlBook book) => book.XPages.Select(p => p.XPageTitle).ToArray();

        /// <summary>
        /// Reads the page titles straight from the saved JSON, apart from the app's own reader.
        /// </summary>
        static string[] FileTitles(string file) =>
            JObject.Parse(File.ReadAllText(file))["XBook"]["XPages"].Select(p => (string)p["XPageTitle"]).ToArray();

        /// <summary>
        /// Label texts of a layout, with a null text read as empty.
        /// </summary>
        static IEnumerable<string> Texts(Layout<View> layout) => layout.Children.OfType<Label>().Select(l => l.Text ?? "");

        /// <summary>
        /// Built with port 0. The tests read the port the device actually uses from device.Port
        /// after Start.
        /// </summary>
        static TcpModule StartDevice(IPAddress addr)
        {
            var device = new TcpModule(new B10Controller(new string[0]), addr, 0);
            device.Start();
            return device;
        }

        // ---- Config

        [Fact]
        public void SelectConfigSavesTheChosenBookAsTheOneFileAndShowsItsRooms()
        {
            // The dialog titled "Select config" is answered with "tester".
            _roomsChanged = true;
            Answers["Select config"] = "tester";
            Click<CmdConfigSelect>();
            var tester = BookTitles(Preset_B10.Config_Tester());
            // The rooms must end up as the tester preset's pages, and the folder must hold only
            // the config file, with those titles saved in it.
            Assert.True(WaitFor(() => RoomTitles().SequenceEqual(tester)), string.Join(",", RoomTitles()));
            Assert.Equal(new[] { _file }, FolderFiles());
            Assert.Equal(tester, FileTitles(_file));
        }

        [Fact]
        public void ReadConfigRebuildsTheRoomsFromTheFile()
        {
            _roomsChanged = true;
            // Renames only the first page in the saved JSON, so the second room keeps its saved
            // title, Kitchen.
            var edited = JObject.Parse(_savedFile);
            edited["XBook"]["XPages"][0]["XPageTitle"] = "Hall";
            File.WriteAllText(_file, edited.ToString());
            Click<CmdConfigRead>();
            Assert.True(WaitFor(() => RoomTitles().SequenceEqual(new[] { "Hall", "Kitchen" })), string.Join(",", RoomTitles()));
            Assert.Equal(new[] { _file }, FolderFiles());
        }

        [Fact]
        public void ClearConfigRemovesTheFileAndShowsTheBookOfAStartWithoutOne()
        {
            _roomsChanged = true;
            // Clearing deletes the file, and the rooms become the valviVelProject preset, the book
            // a start without a file uses.
            Click<CmdConfigClear>();
            var preset = BookTitles(Preset_B10.Config_valviVelProject());
            Assert.True(WaitFor(() => RoomTitles().SequenceEqual(preset)), string.Join(",", RoomTitles()));
            Assert.Empty(FolderFiles());
        }

        // ---- Communication diagnostics

        [Fact]
        public void DiagnosticsPageCountsFollowTheLinkAndErrorsRiseWhenTheControllerStops()
        {
            // The device listens on loopback, and only the link's port is moved to it.
            var device = StartDevice(IPAddress.Loopback);
            On(() => _mainz.B10_net.XRemotePort = device.Port);
            Click<CmdDisplayDiag>();
            Assert.True(WaitFor(() => Modal is CP_ErrorCount2));
            var page = (CP_ErrorCount2)Modal;
            // Parses a label of the form "Name: n", taking the number after the colon.
            int Count(string name) => On(() => int.Parse(Texts(page.ThisLayout).Single(t => t.Trim().StartsWith(name + ":")).Split(':')[1]));

            Assert.True(WaitFor(() => Texts(page.ThisLayout).Any(t => t.Contains("Total OK Msg"))));
            int ok = Count("Total OK Msg");
            // At least three more OK messages must arrive, and the total count must not fall
            // behind the OK count.
            Assert.True(WaitFor(() => Count("Total OK Msg") > ok + 2 && Count("Total Msg") >= Count("Total OK Msg")));
            int errors = Count("Total Error Msg");
            // With the device stopped, the error count must climb by more than three, opening the
            // channel must fail, and the rooms' title must read "device disconnected".
            device.Stop();
            Assert.True(WaitFor(() => Count("Total Error Msg") > errors + 3 && Count("Open channel error") > 0
                                      && _mainz.XroomsDP.Title == "device disconnected"));
        }

        [Fact]
        public void DiagnosticsPageRefreshesOnlyWhileShown()
        {
            Click<CmdDisplayDiag>();
            Assert.True(WaitFor(() => Modal is CP_ErrorCount2));
            var page = (CP_ErrorCount2)Modal;
            string Shown() => On(() => string.Join("\n", Texts(page.ThisLayout)));
            Assert.True(WaitFor(() => Shown().Contains("Total Msg")));
            // Exit closes the page. The page object is kept so that its labels can still be read
            // after it leaves the stack.
            On(() => { Click(page.ThisLayout.Children.OfType<Button>().Single(b => b.Text == "Exit")); return 0; });
            Assert.True(WaitFor(() => Modal == null));
            string closed = Shown();
            Thread.Sleep(1500);   // the link polls on, so refreshed counts would differ
            Assert.Equal(closed, Shown());

            // Pushing the same page again must restart its refresh.
            On(() => _app.Root.Navigation.PushModalAsync(page));
            Assert.True(WaitFor(() => Shown() != closed), "shown again, the page refreshes again");
        }

        // ---- Host name

        [Fact]
        public void HostNameDialogPausesPollingAndSavesNamePortAndInternetUse()
        {
            Click<CmdSetHostName>();
            Assert.True(WaitFor(() => Modal is Enter_Hostname.CP));
            var dialog = (Enter_Hostname.CP)Modal;
            // After a 300 ms pause, TotalMsg must stay still for a whole second while the dialog
            // is open, which shows that polling is paused.
            Thread.Sleep(300);
            int sent = _mainz.B10_net.XErrorCount.TotalMsg;
            Thread.Sleep(1000);
            Assert.Equal(sent, _mainz.B10_net.XErrorCount.TotalMsg);

            On(() =>
            {
                // The dialog's table has one section: cell 0 is the host name, cell 1 the port and
                // cell 2 the internet switch.
                var cells = ((StackLayout)dialog.Content).Children.OfType<TableView>().Single().Root.Single();
                ((EntryCell)cells[0]).Text = "localhost";
                ((EntryCell)cells[1]).Text = "4321";
                ((SwitchCell)cells[2]).On = true;
                Click(((StackLayout)dialog.Content).Children.OfType<Button>().Single(b => b.Text == "OK"));
                return 0;
            });
            // Waiting until the new port is in the loaded config makes sure that the save has
            // finished before the file is read.
            Assert.True(WaitFor(() => Modal == null && _mainz.XConfigStorage.XConfig.XHostPort == 4321));
            var saved = JObject.Parse(File.ReadAllText(_file));
            Assert.Equal(("localhost", 4321, true), ((string)saved["XHostName"], (int)saved["XHostPort"], (bool)saved["XEnableInternet"]));
            // Once the dialog closes, polling resumes and the message count grows again.
            Assert.True(WaitFor(() => _mainz.B10_net.XErrorCount.TotalMsg > sent + 2));
        }

        // ---- About

        [Fact]
        public void AboutShowsTheVersionAndAnUnreachableUpdateSiteGivesNoVersion()
        {
            Answers["Info"] = "OK";
            Click<Button>(b => b.Text == "About");
            Assert.True(WaitFor(() => Modal is CP_AboutPage));
            Assert.Contains("RALVAVIK (1.0.8)\n", On(() => Texts(((CP_AboutPage)Modal).ThisLayout).ToList()));

            // the update site's address is fixed in the code: a proxy on this machine where nothing listens takes its requests
            IWebProxy proxy = HttpClient.DefaultProxy;
            // FreePort gives a port where nothing listens, so every request sent through this
            // proxy fails. The proxy is restored in the finally block.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ControllerLinkTests.FreePort());
            try
            {
                On(() => { Click(((CP_AboutPage)Modal).ThisLayout.Children.OfType<Button>().Single(b => b.Text == "Check latest version")); return 0; });
                // The Info dialog is answered "OK" through Answers and kept in _dialogs, where its
                // message is read below.
                Assert.True(WaitFor(() => _dialogs.Any(d => d.Title == "Info")));
            }
            finally { HttpClient.DefaultProxy = proxy; }
            Assert.Equal("cannot access web server\ncan try again later", _dialogs.Single(d => d.Title == "Info").Message);
            // A failed check leaves the latest version empty and IsLatestNewer null.
            Assert.Equal("", _mainz.XInfo.LatestVersion);
            Assert.Null(_mainz.XInfo.IsLatestNewer);
        }

        // ---- Save error page

        [Fact]
        public void AFailedSaveOpensTheDiagPageWithItsMessage()
        {
            // Deleting first lets CreateDirectory take the exact path of the file.
            File.Delete(_file);
            Directory.CreateDirectory(_file);   // the config's path taken by a folder: the save cannot write it
            // The save is called directly on the loop, not through the menu.
            On(() => _mainz.XSave_RoomsPM_into_Config());
            Assert.True(WaitFor(() => Modal is CP_DiagPage));
            Assert.Contains("error on saveConfig", On(() => Texts(((CP_DiagPage)Modal).ThisLayout).ToList()));
        }

        // ---- Failover in Mainz's timer

        // points the config and the link at a local address where nothing listens and the host name at localhost
        int SetLocalAndHost(bool internet, int hostPort)
        {
            // Local port with nothing listening on it.
            int localPort = ControllerLinkTests.FreePort();
            On(() =>
            {
                var c = _mainz.XConfigStorage.XConfig;
                // another loopback address than localhost's: the timer tells the two routes apart by address only
                c.XUsrIP = "127.0.0.2";
                c.XUsrPort = localPort;
                c.XHostName = "localhost";
                // The host port is the only route where a device may be listening.
                c.XHostPort = hostPort;
                c.XEnableInternet = internet;
                // The link starts at the local address, so the first failures happen there.
                _mainz.B10_net.XRemoteAddr = c.XUsrIP;
                _mainz.B10_net.XRemotePort = c.XUsrPort;
                return 0;
            });
            return localPort;
        }

        string Remote() => On(() => _mainz.B10_net.XRemoteAddr + ":" + _mainz.B10_net.XRemotePort);

        [Fact]
        public void WithInternetUseALocalFailureMovesToTheHostNamesAddressAndItsFailureBackToLocal()
        {
            // the stand-in listens where the app's HostName_Ip puts localhost first (127.0.0.1 here, ::1 on some machines)
            var hostAddr = new HostName_Ip("localhost").ResolvedAddr[0];
            var device = StartDevice(hostAddr);
            // The device listens only at the host name's route.
            int localPort = SetLocalAndHost(true, device.Port);
            string host = hostAddr + ":" + device.Port;

            // After the local failures, the link must move to the host's address and connect.
            Assert.True(WaitFor(() => Remote() == host && !_mainz.B10_net.XErrorCount.XDisconnected), Remote());
            // The working host route is saved to the file as the last good IP and port.
            Assert.True(WaitFor(() => File.ReadAllText(_file).Contains("\"XLastGoodPort\": " + device.Port)));
            Assert.Equal(hostAddr.ToString(), (string)JObject.Parse(File.ReadAllText(_file))["XLastGoodIP"]);

            // When the host route fails too, the link goes back to the local address.
            device.Stop();
            Assert.True(WaitFor(() => Remote() == "127.0.0.2:" + localPort), Remote());
        }

        [Fact]
        public void WithoutInternetUseTheLinkStaysAtTheFailingLocalAddress()
        {
            // Internet use is off, and the host port has no listener either.
            int localPort = SetLocalAndHost(false, ControllerLinkTests.FreePort());
            Assert.True(WaitFor(() => _mainz.B10_net.XErrorCount.XDisconnected && _mainz.B10_net.XErrorCount.XNewRemoteFailed));
            Thread.Sleep(1500);
            Assert.Equal("127.0.0.2:" + localPort, Remote());
            // Errors counted since the last switch keep rising, which shows the link hasn't
            // switched again.
            Assert.True(_mainz.B10_net.XErrorCount.ErrorMsgAfterSwitchRemote > 6);
        }

        [Fact]
        public void ASteadyLinkDoesNotRewriteTheConfig()
        {
            // The write time must stay the same over 2 s of successful polling.
            Assert.True(WaitFor(() => !_mainz.B10_net.XErrorCount.XDisconnected));
            var written = File.GetLastWriteTimeUtc(_file);
            Thread.Sleep(2000);
            Assert.Equal(written, File.GetLastWriteTimeUtc(_file));
        }
    }
}
