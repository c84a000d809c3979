using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AndroidHost;
using B10Device;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.Lib.Devices.UsrDevice;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib3.Pages.Net;
using RALVAVIK.Lib3.Pages.UsrDevice;
using Xamarin.Forms;
using Xunit;
using PagesFun = RALVAVIK.Lib3.Pages.Fun;

namespace RALVAVIK.Tests
{
    /// <summary>
    /// The menu's "search B10 device" and "enter B10 address" in the started app, against stand-in modules that
    /// start on loopback addresses (the probe goes to 127.255.255.255) and the interface stubs/netsetup.sh gives
    /// the machine, whose subnet the dialogs put a module in; and 001's interface and action pickers. Modules are
    /// picked out by MAC, as any module on this machine answers. Each test puts the link back on the app's device.
    /// </summary>
    [Collection("app")]
    public sealed class UsrPingFlowTests : IDisposable
    {
        readonly StartedApp _app;
        /// <summary>
        /// The DialogShown handler fills it and Dialog empties it on the test thread, so it is
        /// concurrent. Dialogs come out in the order they were shown.
        /// </summary>
        readonly ConcurrentQueue<HostDialog> _dialogs = new ConcurrentQueue<HostDialog>();
        /// <summary>
        /// The app's device port when the test starts, which Dispose puts back.
        /// </summary>
        readonly int _devicePort;
        /// <summary>
        /// Address of the first comm interface: the dialogs accept modules on its subnet, and
        /// FreePort and the TCP device bind on it.
        /// </summary>
        static readonly IPAddress Interface = new NetInfo().FirstCommInterface.HostIP;

        public UsrPingFlowTests(StartedApp app)
        {
            _app = app;
            // Subscribed before any tap, so no dialog a test causes is lost; Dispose unsubscribes.
            _app.Host.DialogShown += _dialogs.Enqueue;
            _devicePort = Run(() => Mainz.B10_net.XRemotePort);
        }

        public void Dispose()
        {
            _app.Host.DialogShown -= _dialogs.Enqueue;
            // Link and config addresses and ports go back together in one call on the main loop.
            Run(() =>
            {
                Mainz.B10_net.XRemoteAddr = Mainz.XConfigStorage.XConfig.XUsrIP = "127.0.0.1";
                Mainz.B10_net.XRemotePort = Mainz.XConfigStorage.XConfig.XUsrPort = _devicePort;
            });
            // The app's device has the wall light off, so seeing it off again shows polling is
            // back on that device.
            _app.Host.WaitUntil(() => !WallLight.On, TimeSpan.FromSeconds(10));
        }

        Mainz Mainz => _app.Root.XMainz;
        /// <summary>
        /// Reads and changes of UI objects and Mainz go through the host loop's Invoke.
        /// </summary>
        T Run<T>(Func<T> f) => _app.Host.Loop.Invoke(f);
        void Run(Action a) => _app.Host.Loop.Invoke(a);
        void Tap(Button b) => Run(() => ((IButtonController)b).SendClicked());
        /// <summary>
        /// The master page's menu is a ScrollView over a StackLayout; Single throws unless exactly
        /// one child has type T.
        /// </summary>
        T MenuButton<T>() => Run(() => ((StackLayout)((ScrollView)((ContentPage)_app.Root.Master).Content).Content).Children.OfType<T>().Single());
        static Button Button(ContentPage p, string text) => ((StackLayout)p.Content).Children.OfType<Button>().Single(b => b.Text == text);
        static EntryCell[] Entries(ContentPage p) => ((StackLayout)p.Content).Children.OfType<TableView>().Single().Root[0].OfType<EntryCell>().ToArray();
        /// <summary>
        /// The second cell of the first room in XroomsPM.
        /// </summary>
        ToggleSwitchCell WallLight => (ToggleSwitchCell)Mainz.XroomsPM[0][1];
        bool WallLightOn() => _app.Host.WaitUntil(() => WallLight.On, TimeSpan.FromSeconds(10));

        HostDialog Dialog(string title)
        {
            HostDialog d = null;
            // Takes the oldest dialog not yet taken, waiting up to 15 seconds, so a test fails if
            // another dialog came first.
            Assert.True(_app.Host.WaitUntil(() => _dialogs.TryDequeue(out d), TimeSpan.FromSeconds(15)), "no " + title);
            Assert.Equal(title, d.Title);
            return d;
        }
        void Answer(HostDialog d, string choice) => Run(() => d.Answer(choice));

        // the page on top, once it is the dialog's (or the page's) own
        ContentPage Modal(Type dialog)
        {
            ContentPage p = null;
            // Matches a page of the given type or one declared inside it, since some dialogs show
            // a page nested in their own class.
            Assert.True(_app.Host.WaitUntil(() => (p = _app.Root.Navigation.ModalStack.LastOrDefault() as ContentPage) != null
                && (p.GetType() == dialog || p.GetType().DeclaringType == dialog), TimeSpan.FromSeconds(15)), "no " + dialog.Name);
            return p;
        }
        void NoModal() => Assert.True(_app.Host.WaitUntil(() => _app.Root.Navigation.ModalStack.Count == 0, TimeSpan.FromSeconds(15)));
        // the flow sets the link and the config on the main loop once its dialog is gone
        void Adopted(int port) => Assert.True(_app.Host.WaitUntil(() => Mainz.XConfigStorage.XConfig.XUsrPort == port, TimeSpan.FromSeconds(10)));

        // a B10 with "Wall light" (Q1.1) on, which the app's device has off
        static B10Controller WallLightB10()
        {
            var b10 = new B10Controller(new string[0]);
            // A new B10Controller has Q1.1 off; toggling it turns it on, so a poll that reaches
            // this module sees the wall light on.
            b10.Registers.ToggleBit(new B10VM.B10_Maddr("Q1.1"));
            return b10;
        }

        // a stand-in module on a loopback address
        static UdpModule StartModule(string mac, string address)
        {
            var m = new UdpModule(WallLightB10(), Convert.FromHexString(mac), IPAddress.Parse(address), 0,
                                  IPAddress.Parse("127.0.0.1"), IPAddress.Parse("255.0.0.0"), "115200,8N2");
            m.Start();
            return m;
        }

        static int FreePort()
        {
            // Binding port 0 on the interface and stopping gives a port that is free there at this
            // moment.
            var l = new TcpListener(Interface, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // the search lists every module that answers by MAC first; picks the one with this MAC
        void SearchAndPick(string mac, string listed)
        {
            Tap(MenuButton<CmdUsrPing>());
            var sheet = Dialog("Select a device");
            string choice = sheet.Choices.Single(c => c.StartsWith(mac));
            Assert.Equal(mac + " [" + listed + "]", choice);
            Answer(sheet, choice);
        }

        [Fact]
        public void SearchWithNoModuleAnsweringSaysSo()
        {
            // Static and shared by every test in the collection, so finally puts back the loopback
            // broadcast address.
            UsrTcpServer.XDiscoveryAddr = "127.0.0.9";      // nothing there
            try
            {
                Tap(MenuButton<CmdUsrPing>());
                var alert = Dialog("Info");
                Assert.StartsWith("no device found", alert.Message);
                Answer(alert, "OK");
            }
            finally { UsrTcpServer.XDiscoveryAddr = "127.255.255.255"; }
        }

        [Fact]
        public void DismissingTheDeviceListQuitsAndPollingGoesOn()
        {
            var m = StartModule("0A0B0C0D0E83", "127.0.8.4");
            try
            {
                Tap(MenuButton<CmdUsrPing>());
                // A null answer closes the sheet without a button.
                Answer(Dialog("Select a device"), null);      // dismissed without a button
                var alert = Dialog("Info");
                Assert.Equal("quit without selection", alert.Message);
                Answer(alert, "OK");
                // Polling must go on: more than two further messages counted within ten seconds.
                int sent = Mainz.B10_net.XErrorCount.TotalMsg;
                Assert.True(_app.Host.WaitUntil(() => Mainz.B10_net.XErrorCount.TotalMsg > sent + 2, TimeSpan.FromSeconds(10)), "polling resumed");
            }
            finally { m.Stop(); }
        }

        [Fact]
        public void ChangeIpSetsTheModuleChecksItAndMovesTheLinkThere()
        {
            var m = StartModule("0A0B0C0D0E81", "127.0.8.2");
            try
            {
                SearchAndPick("0A0B0C0D0E81", "127.0.8.2/" + m.Port + "/127.0.0.1");
                Tap(Button(Modal(typeof(SelectOption)), "Change IP"));
                var enter = Modal(typeof(Enter_IP_and_gateway));
                var cells = Run(() => Entries(enter));
                int port = FreePort();
                // The page takes only the last octet, here the interface's, and a port; FreePort
                // gives one not in use there.
                Run(() => { cells[0].Text = Interface.GetAddressBytes()[3].ToString(); cells[1].Text = port.ToString(); });
                Tap(Button(enter, "OK"));

                // The result alert shows over the diagnostics page, which lists the module's MAC.
                var alert = Dialog("info");
                var info = (CP_DiagPage)Modal(typeof(CP_DiagPage));      // under the result
                Assert.Equal("change IP successfully\nnew IP addr: " + Interface + "\nnew IP port: " + port, alert.Message);
                Assert.Contains("MAC: 0A0B0C0D0E81", Run(() => string.Join("\n", info.ThisLayout.Children.OfType<Label>().Select(l => l.Text))));
                Answer(alert, "OK");
                NoModal();
                // The module itself moved, and the link and config now point at its new endpoint.
                Assert.Equal((Interface, port), (m.Address, m.Port));
                Assert.Equal((Interface.ToString(), port, "0A0B0C0D0E81", Interface.ToString(), port),
                             Run(() => (Mainz.B10_net.XRemoteAddr, Mainz.B10_net.XRemotePort, Mainz.XConfigStorage.XConfig.XMAC,
                                        Mainz.XConfigStorage.XConfig.XUsrIP, Mainz.XConfigStorage.XConfig.XUsrPort)));
                // Only this module has the wall light on, so seeing it on shows polling at the new
                // endpoint.
                Assert.True(WallLightOn(), "no polling at the new address");
            }
            finally { m.Stop(); }
        }

        [Fact]
        public void SelectAdoptsAModuleOnTheInterfacesSubnetOnly()
        {
            var m = StartModule("0A0B0C0D0E82", "127.0.8.3");
            try
            {
                SearchAndPick("0A0B0C0D0E82", "127.0.8.3/" + m.Port + "/127.0.0.1");
                var select = Modal(typeof(SelectOption));
                Tap(Button(select, "Confirm selection"));
                Answer(Dialog("alert"), "OK");      // not on the interface's subnet: the dialog stays
                Tap(Button(select, "Cancel"));
                Answer(Dialog("Info"), "OK");
                NoModal();

                // Moves the module onto the interface's subnet with a direct search and
                // Config_B10, outside the app, with address and gateway both the interface's.
                var server = new UsrTcpServer(null, false);
                Assert.True(server.FindDevice().Result > 0);
                int port = FreePort();
                server.Config_B10(server.XFoundDevices.Single(d => d.XMac.HexString == "0A0B0C0D0E82").XMac, new IPAddressX(Interface),
                                  4002, new IPAddressX(Interface), port, new IPAddressX(Interface), new IPAddressX("255.255.255.0")).Wait();
                server.Close();

                // The list now shows the new endpoint with the interface as gateway. Confirming
                // closes the page and adopts it, gateway included.
                SearchAndPick("0A0B0C0D0E82", Interface + "/" + port + "/" + Interface);
                Tap(Button(Modal(typeof(SelectOption)), "Confirm selection"));
                NoModal();
                Adopted(port);
                Assert.Equal((Interface.ToString(), port, "0A0B0C0D0E82", Interface.ToString(), port, Interface.ToString()),
                             Run(() => (Mainz.B10_net.XRemoteAddr, Mainz.B10_net.XRemotePort, Mainz.XConfigStorage.XConfig.XMAC,
                                        Mainz.XConfigStorage.XConfig.XUsrIP, Mainz.XConfigStorage.XConfig.XUsrPort, Mainz.XConfigStorage.XConfig.XGateway)));
                Assert.True(WallLightOn(), "no polling at the adopted address");
            }
            finally { m.Stop(); }
        }

        [Fact]
        public void EnterAddressChecksTheLastDigitAndMovesTheLink()
        {
            // A TCP device on the interface with a port the system chooses, which the entered
            // address must reach.
            var device = new TcpModule(WallLightB10(), Interface, 0);
            device.Start();
            try
            {
                Tap(MenuButton<CmdManualSelectUsrAddress>());
                var enter = Modal(typeof(Enter_IPAddr));
                var cells = Run(() => Entries(enter));
                // 300 is outside 1 .. 254; the error appears in the table's third cell and the
                // page stays on top.
                Run(() => cells[0].Text = "300");
                Tap(Button(enter, "OK"));
                Assert.Equal("error on [300] IP address: 1 .. 254", Run(() => ((TextCell)((StackLayout)enter.Content).Children.OfType<TableView>().Single().Root[0][2]).Text.Trim()));
                Assert.Same(enter, Modal(typeof(Enter_IPAddr)));

                // The interface's last octet and the device's port are accepted: the page closes
                // and the link moves.
                Run(() => { cells[0].Text = Interface.GetAddressBytes()[3].ToString(); cells[1].Text = device.Port.ToString(); });
                Tap(Button(enter, "OK"));
                NoModal();
                Adopted(device.Port);
                Assert.Equal((Interface.ToString(), device.Port, Interface.ToString(), device.Port),
                             Run(() => (Mainz.B10_net.XRemoteAddr, Mainz.B10_net.XRemotePort, Mainz.XConfigStorage.XConfig.XUsrIP, Mainz.XConfigStorage.XConfig.XUsrPort)));
                Assert.True(WallLightOn(), "no polling at the address entered");
            }
            finally { device.Stop(); }
        }

        [Fact]
        public void SelectComInterfaceGivesTheInterfaceChosen()
        {
            var infs = new NetInfo().CommInterfaces;
            // Asks only when there are several interfaces; the task then gives the one chosen,
            // here the last.
            var chosen = Run(() => PagesFun.SelectComInterface(_app.Root));
            if (infs.Count > 1) Answer(Dialog("select interface"), infs.Last().HostIP.ToString());    // a sole one is not asked
            Assert.True(chosen.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(infs.Last().HostIP, chosen.Result.HostIP);
        }

        [Fact]
        public void ActionOnSelectedUsrShowsTheActionChosen()
        {
            var done = Run(() => PagesFun.ActionOnSelectedUsr(_app.Root));
            var sheet = Dialog("select interface");
            // The sheet is titled "select interface" but offers actions; the one picked is shown
            // back in a "selection" alert.
            Assert.Equal(new[] { "Confirm Selection 2", "Change IP 2", "cancel" }, sheet.Choices);
            Answer(sheet, "Change IP 2");
            var alert = Dialog("selection");
            Assert.Equal("Change IP 2", alert.Message);
            Answer(alert, "OK");
            // Gives 0 both for a picked action and for cancel; cancel shows no further dialog, so
            // the queue ends empty.
            Assert.Equal(0, done.Result);

            done = Run(() => PagesFun.ActionOnSelectedUsr(_app.Root));
            Answer(Dialog("select interface"), "cancel");
            Assert.Equal(0, done.Result);
            Assert.True(_dialogs.IsEmpty);
        }
    }
}
