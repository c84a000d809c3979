using System;
using System.IO;
using System.Linq;
using System.Net;
using AndroidHost;
using B10Device;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.NSConfig;
using Xunit;

namespace RALVAVIK.Tests
{
    /// <summary>
    /// The app started as the stand-in Android host starts it, with the shipped stubs/config in its data folder
    /// (pointed at a stand-in controller on a free loopback port, wired as stubs/start.sh wires it) and "Q1.0" on
    /// at the controller.
    /// </summary>
    public sealed class StartedApp
    {
        public HostPlatform Host { get; } = HostPlatform.Start();
        public RootPage Root { get; }
        public B10Controller Device { get; }

        public StartedApp()
        {
            // Inputs R0.0 to R0.15 toggle Q1.0 to Q2.7 (i = 10 gives "R0.10=Q2.2"). R0.16 to R0.18
            // drive the Q3 dimmer's enable bits, and "Q3=R3" makes R3 echo Q3 after each request.
            var wiring = Enumerable.Range(0, 16).Select(i => $"R0.{i}=Q{i / 8 + 1}.{i % 8}")
                .Concat(new[] { "R0.16=Q3.HEN", "R0.17=Q3.LEN", "R0.18=Q3.HEN", "Q3=R3" });
            var b10 = Device = new B10Controller(wiring);
            b10.Registers.ToggleBit(new B10VM.B10_Maddr("Q1.0"));
            // Port 0 lets the system choose a free port, which device.Port reads back after Start.
            var device = new TcpModule(b10, IPAddress.Loopback, 0);
            device.Start();

            string home = Directory.CreateTempSubdirectory("ralvavik").FullName;
            Directory.CreateDirectory(Path.Combine(home, "dataFolder"));
            var config = JObject.Parse(File.ReadAllText("config"));
            config["XUsrPort"] = config["XLastGoodPort"] = device.Port;
            File.WriteAllText(Path.Combine(home, "dataFolder", "config"), config.ToString());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);

            Root = (RootPage)Host.LoadApplication(() => new App()).MainPage;
        }
    }

    // the app starts once per test process: its tests, and those that set the process-wide discovery address, share it
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<StartedApp> { }

    [Collection("app")]
    public class AppStartTests
    {
        readonly StartedApp _app;
        public AppStartTests(StartedApp app) { _app = app; }

        [Fact]
        public void RoomsOfTheConfigShowWithTheDevicesValuesAndThePageTitle()
        {
            var rooms = _app.Root.XMainz.XroomsDP;
            Assert.Same(rooms, _app.Host.Loop.Invoke(() => _app.Root.XNavigationPage.CurrentPage));
            Assert.Equal(new[] { "Living room", "Kitchen" }, _app.Host.Loop.Invoke(() => rooms.Children.Select(r => r.Title).ToArray()));

            var ceilingLight = (ToggleSwitchCell)_app.Root.XMainz.XroomsPM[0][0];
            // The switch's state comes from the controller after loading, so the test polls for up
            // to 15 seconds instead of asserting at once.
            Assert.True(_app.Host.WaitUntil(() => ceilingLight.On && rooms.Title == "Page 1/2", TimeSpan.FromSeconds(15)),
                "title " + rooms.Title);
        }

        [Fact]
        public void ConfigStorageSavesTheRoomsBookAndReadsItBack()
        {
            var saved = new ClsConfigStorage("savedFolder", "config");
            _app.Host.Loop.Invoke(() => saved.XFrom_RoomsPM(_app.Root.XMainz.XroomsPM));
            Assert.Equal(0, saved.SaveConfig());

            var read = new ClsConfigStorage("savedFolder", "config");
            Assert.Equal(0, read.ReadConfig());
            Assert.Equal(2, read.XConfig.XBook.XPages.Count);
            // Comparing the serialized JSON checks the whole book, not only its page count.
            Assert.Equal(JsonConvert.SerializeObject(saved.XConfig.XBook), JsonConvert.SerializeObject(read.XConfig.XBook));
        }
    }
}
