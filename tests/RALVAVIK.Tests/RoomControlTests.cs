/*
 * UI tests that run the room controls and the page editing of the started app on its main loop,
 * and check what reaches the device the fixture runs by reading that device's registers through
 * Bit and Level. Every element access goes through Do or On, and results that arrive later are
 * awaited with Until. Dialogs are answered from _answers, one queued answer per dialog in the
 * order shown. Saved reads the config file back with a new ClsConfigStorage, so a check sees what
 * the next start would load. LoadBook edits the loaded book, saves it and rebuilds the rooms,
 * which is how tests add dimmers or predefined pages before using them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.NSConfig;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;
using Xunit;

namespace RALVAVIK.Tests
{
    /// <summary>
    /// The room controls and the editing of the rooms, used as a person uses them in the started app, against
    /// the stand-in controller. Each test puts the config file and the rooms back as it found them.
    /// </summary>
    [Collection("app")]
    public class RoomControlTests : IDisposable
    {
        readonly StartedApp _app;
        /// <summary>
        /// The file's full path, read and rewritten directly here. Saved opens it by the folder and
        /// file names dataFolder and config.
        /// </summary>
        readonly string _configFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dataFolder", "config");
        readonly string _config;
        /// <summary>
        /// Filled on the test thread and emptied by Answer when the host shows a dialog, so it is a
        /// concurrent queue.
        /// </summary>
        readonly ConcurrentQueue<string> _answers = new ConcurrentQueue<string>();

        public RoomControlTests(StartedApp app)
        {
            _app = app;
            _config = File.ReadAllText(_configFile);
            _app.Host.DialogShown += Answer;
        }

        public void Dispose()
        {
            _app.Host.DialogShown -= Answer;
            Do(() =>
            {
                // Pops every modal page without waiting, then restores the file and rebuilds the
                // rooms and the home page from it.
                for (int i = Root.Navigation.ModalStack.Count; i > 0; i--) Root.Navigation.PopModalAsync(false);
                File.WriteAllText(_configFile, _config);
                _ = Mainz.XGenerate_RoomsDP_from_Config();
                Root.Set_homepage(0);
            });
        }

        // --- the controls

        [Fact]
        public void ToggleSwitchPressesItsInputAndShowsItsStatusOutput()
        {
            var wallLight = On(() => (ToggleSwitchCell)Rooms[0][1]);   // R0.1, Q1.1
            bool was = Bit("Q1.1");
            // Waits until the cell shows the controller's current Q1.1, so that the tap starts
            // from a known state.
            Assert.True(Until(() => wallLight.On == was));
            Do(() => Tap(wallLight));
            Assert.True(Until(() => Bit("Q1.1") != was), "the press reached the controller");
            Thread.Sleep(2000);   // past the lock window the cell shows the controller's state
            Assert.Equal(!was, On(() => wallLight.On));
        }

        [Fact]
        public void SceneSwitchPressesItsInputAndTurnsBackOff()
        {
            var scene = On(() => (SceneSwitchCell)Rooms[0][2]);   // R0.8
            bool was = Bit("R0.8");
            // The cell turns on at once when tapped, before the controller replies.
            Do(() => { Tap(scene); Assert.True(scene.On); });
            Assert.True(Until(() => Bit("R0.8") != was));
            // Afterwards the scene cell turns itself back off.
            Assert.True(Until(() => !scene.On));
        }

        [Fact]
        public void SceneSwitchSendsATapRightAfterAPollTurnedItOff()
        {
            // a cell of no room: only this test polls it
            var scene = On(() => new SceneSwitchCell(new ClsControlPoint { XTitle = "s", XSWAddr = "R0.30" }, Rooms[0]));
            var table = On(() => new TableView(new TableRoot { new TableSection { scene } }));
            bool was = Bit("R0.30");
            // The first tap flips R0.30.
            Do(() => Tap(scene, table));
            Assert.True(Until(() => Bit("R0.30") != was));
            // Poll runs XUpdateValue, which turns the cell off. The tap that follows must still be
            // sent and flip the bit back.
            Do(() => { Poll(scene); Tap(scene, table); });
            Assert.True(Until(() => Bit("R0.30") == was), "the second press reached the controller");
        }

        [Fact]
        public void PushImageButtonTakesASwitchAddressGivenAfterAnEmptyOne()
        {
            // The switch address is empty when the button is built.
            var button = On(() => new PushImageButton(new ClsControlPoint { XTitle = "b", XSWAddr = "", XStatusAddr = "Q1.0" },
                new RoomPM(Rooms, PageTypeEnum.PredefinePage)));
            bool was = Bit("R0.29");
            // XControlPoint_updated picks up the new address before the click, so the click
            // presses R0.29.
            Do(() => { button.XControlPoint.XSWAddr = "R0.29"; button.XControlPoint_updated(); ((IButtonController)button).SendClicked(); });
            Assert.True(Until(() => Bit("R0.29") != was));
        }

        [Fact]
        public void DimmerSlideWritesItsLevelAndShowsTheDimmersReport()
        {
            // Room 0 has three controls, so the on/off cell lands at index 3 and the slider at 4.
            LoadBook(b => b.XPages[0].XControlPoints.AddRange(new[] { DimmerOnOff(), Dimmer("Dimmer", "Q3.LB") }));
            var onOff = On(() => (ToggleSwitchCell)Rooms[0][3]);
            var dimmer = On(() => (SliderCell)Rooms[0][4]);
            // The dimmer is turned on through its on/off cell only when Q3.LEN is off.
            if (!Bit("Q3.LEN")) Do(() => Tap(onOff));
            // the enable as the app last read it goes out with the level
            Assert.True(Until(() => Mainz.B10_net.B10A.Registers.ReadData(new B10VM.B10_Maddr("Q3.LEN")) == 1), "the app sees the dimmer on");

            // Drag sends the drag start, sets the value and sends the drag end, as a finger would.
            Do(() => Drag(Slider(dimmer), 77));
            Assert.True(Until(() => Level("Q3.LB") == 77 && Bit("Q3.LEN")), "the level reached the controller, enable kept");
            // Waits 8 s instead of 5, because the slider keeps its written value for a 3 s window
            // before it shows the controller's report.
            Assert.True(Until(() => ((IRoomVW)dimmer).XValue == 77 && dimmer.XState == SliderCellState.Idle, 8));
        }

        [Fact]
        public void GridPushButtonPressesItsInputAndTakesItsSchemesLook()
        {
            var lamp = On(() => (SwipePushButton)Rooms[1][0]);   // R0.2, Q1.2, bulb_yellow, light_gray, black
            bool was = Bit("Q1.2");
            Do(() => ((IButtonController)lamp).SendClicked());
            Assert.True(Until(() => Bit("Q1.2") != was));
            // The image follows Q1.2: bulb_yellow when on, bulb_white when off.
            Assert.True(Until(() => Image(lamp.ImageSource) == (was ? "bulb_white.png" : "bulb_yellow.png")));
            // The colours come from the light_gray and black schemes.
            Assert.Equal(Color.LightGray, On(() => lamp.BackgroundColor));
            Assert.Equal(Color.Black, On(() => lamp.TextColor));
        }

        [Fact]
        public void PredefinedPagesOfABookShowAndDriveTheController()
        {
            // The three predefined pages come after the two saved standard pages.
            LoadBook(b =>
            {
                foreach (var name in new[] { "Demo Case", "Valvivel", "diagnostic" })
                    b.XPages.Add(new ClsControlPage { XPageTitle = name, XPageType = PageTypeEnum.PredefinePage, XDP_predefine = name });
            });
            // Each predefined name builds its own page type, while the two saved pages stay
            // RoomDP.
            Assert.Equal(new[] { typeof(RoomDP), typeof(RoomDP), typeof(RoomDP_TestHomePage), typeof(RoomDP_valviVelPage_Old), typeof(RoomDP_Diag) },
                On(() => Mainz.XroomsDP.Children.Select(c => c.GetType()).ToArray()));

            // Demo case: the right dimmer's image button presses R0.18 and shows Q3.HDN, the enable its press toggles
            var dimmerRight = On(() => Rooms[2].OfType<PushImageButton>().First(v => v.XControlPoint.XTitle == "dimmer right"));
            bool was = Bit("Q3.HEN");
            Do(() => ((IButtonController)dimmerRight).SendClicked());
            Assert.True(Until(() => Bit("Q3.HEN") != was));
            Assert.True(Until(() => Image(dimmerRight.Source) == (was ? "bulb_white.png" : "bulb_yellow.png")));
            // its right slider writes the H level
            var sliderRight = On(() => Rooms[2].OfType<SliderView>().First(v => v.XControlPoint.XSWAddr == "Q3.HB"));
            // The Demo page's slider for Q3.HB writes 99 there.
            Do(() => Drag(sliderRight, 99));
            Assert.True(Until(() => Level("Q3.HB") == 99));
            // Valvivel: light 0 shows Q1.0, which is on
            var light0 = On(() => Rooms[3].OfType<PushButton>().First(v => v.XControlPoint.XTitle == "light 0"));
            Assert.True(Until(() => Image(light0.ImageSource) == "bulb_yellow.png"));
            // diagnostic: the button of R0.5 presses it and turns coral while it is on
            var r05 = On(() => Rooms[4].OfType<PushButton_0>().First(v => v.XControlPoint.XStatusAddr == "R0.5"));
            was = Bit("R0.5");
            Do(() => ((IButtonController)r05).SendClicked());
            Assert.True(Until(() => Bit("R0.5") != was));
            // The R0.5 button is coral while the bit is on and light gray while it is off.
            Assert.True(Until(() => r05.BackgroundColor == (was ? Color.LightGray : Color.LightCoral)));
        }

        // --- editing, each saved to the config file that the next start reads

        [Fact]
        public void LongPressEditChangesToggleSceneAndDimmer()
        {
            // The dimmer lands at index 3 of room 0, where the third long-press below finds it.
            LoadBook(b => b.XPages[0].XControlPoints.Add(Dimmer("Dimmer", "Q3.LB")));
            Do(() => LongPress((Cell)Rooms[0][1], "Edit"));
            // Modal waits until the edit page is on top before its pickers are set.
            var edit = Modal<CP_EditToggleSwitch>();
            Do(() => { Find<SwitchControl>(edit).SelectedItem = "R0.5"; Find<SwitchStatus>(edit).SelectedItem = "Q1.5"; });
            Submit(edit, "Wall lamp");
            Assert.True(Until(() => Saved().XPages[0].XControlPoints[1] is var cp && cp.XTitle == "Wall lamp" && cp.XSWAddr == "R0.5" && cp.XStatusAddr == "Q1.5"));
            // The cell's own text changes too, not only the saved book.
            Assert.Equal("Wall lamp", On(() => ((IRoomVW)Rooms[0][1]).XText));

            Do(() => LongPress((Cell)Rooms[0][2], "Edit"));
            var scene = Modal<CP_EditSceneSwitch>();
            Do(() => Find<SwitchControl>(scene).SelectedItem = "R0.9");
            Submit(scene, "Evening");
            Assert.True(Until(() => Saved().XPages[0].XControlPoints[2] is var cp && cp.XTitle == "Evening" && cp.XSWAddr == "R0.9"));

            Do(() => LongPress((Cell)Rooms[0][3], "Edit"));
            var dimmer = Modal<CP_EditDimmerSlide>();
            // Choosing the dimmer address Q3.HB also fills its status R3.HB, its enable Q3.HEN and
            // its done bit R3.HDN, as the check below shows.
            Do(() => Find<DimmerControl>(dimmer).SelectedItem = "Q3.HB");
            Submit(dimmer, "Dimmer H");
            Assert.True(Until(() => Saved().XPages[0].XControlPoints[3] is var cp && cp.XTitle == "Dimmer H"
                && cp.XSWAddr == "Q3.HB" && cp.XStatusAddr == "R3.HB" && cp.XEnBitAddr == "Q3.HEN" && cp.XDnBitAddr == "R3.HDN"));
            // The labels inside the slider cell show the new title.
            Assert.Contains("Dimmer H", On(() => All(((SliderCell)Rooms[0][3]).View).OfType<Label>().Select(l => l.Text).ToList()));
        }

        [Fact]
        public void LongPressDeleteRemovesTheControlAfterItIsConfirmed()
        {
            // The confirmation dialog is answered OK.
            _answers.Enqueue("OK");
            Do(() => LongPress((Cell)Rooms[0][2], "Delete"));
            // Both the saved book and the room lose the Scene control.
            Assert.True(Until(() => Saved().XPages[0].XControlPoints.Count == 2 && On(() => Rooms[0].Count) == 2));
            Assert.Equal(new[] { "Ceiling light", "Wall light" }, Saved().XPages[0].XControlPoints.Select(c => c.XTitle));
        }

        [Fact]
        public void LongPressMovePutsTheControlAtTheEnd()
        {
            Do(() => LongPress((Cell)Rooms[0][0], "Move"));
            var move = Modal<MoveView>();
            // Picking the "<at the end>" item moves Ceiling light behind the other two.
            Do(() => { Find<ListView>(move).SelectedItem = "<at the end>"; Click(move, "OK"); });
            Assert.True(Until(() => Titles(Saved().XPages[0]).SequenceEqual(new[] { "Wall light", "Scene", "Ceiling light" })));
        }

        [Fact]
        public void SwipeEditChangesTheTitleAndTheImageOfAGridButton()
        {
            var lamp = On(() => (SwipePushButton)Rooms[1][0]);
            // The first left swipe item opens the title editor.
            Do(() => ((SwipeItem)lamp.XSwipeView.LeftItems[0]).OnInvoked());
            var edit = Modal<CP_Edit_title>();
            Do(() => Click(edit, "change image"));
            var images = Modal<CP_Select_image>();
            Do(() => ((IButtonController)Find<TagButton>(images, b => b.Tag == "square_red")).SendClicked());
            // The image is saved as soon as it is picked, before the title is submitted.
            Assert.True(Until(() => Saved().XPages[1].XControlPoints[0].XImage_scheme == "square_red"));
            // The image follows Q1.2: square_red when on, square_white when off.
            Assert.True(Until(() => Image(lamp.ImageSource) == (Bit("Q1.2") ? "square_red.png" : "square_white.png")));
            // Closing the image page leaves the title editor on top.
            Assert.Same(edit, Modal<CP_Edit_title>());
            Submit(edit, "Desk lamp");
            Assert.True(Until(() => Saved().XPages[1].XControlPoints[0].XTitle == "Desk lamp" && lamp.Text == "Desk lamp"));
        }

        [Fact]
        public void ToolbarEditsThePageTitleAndDeletesAPage()
        {
            // The first page is current, because each test ends with Set_homepage(0), so this
            // renames XPages[0].
            Do(() => Tool("Edit page 2 title"));
            Submit(Modal<CP_EditPageTitle>(), "Lounge");
            Assert.True(Until(() => Saved().XPages[0].XPageTitle == "Lounge" && Mainz.XroomsDP.Children[0].Title == "Lounge"));

            // With the second page current, Delete page removes it once OK is answered.
            Do(() => Mainz.XroomsDP.CurrentPage = Mainz.XroomsDP.Children[1]);
            _answers.Enqueue("OK");
            Do(() => Tool("Delete page"));
            Assert.True(Until(() => Saved().XPages.Count == 1 && Mainz.XroomsDP.Children.Count == 1));
            Assert.Equal("Lounge", Saved().XPages[0].XPageTitle);
        }

        [Fact]
        public void ToolbarAddsAStandardAndAPredefinedPage()
        {
            // Answers the page-type choice shown by Add new page.
            _answers.Enqueue("standard page");
            Do(() => Tool("Add new page"));
            Submit(Modal<CP_NewPage>(), "Hall");
            Assert.True(Until(() => Saved().XPages.Count == 3));

            _answers.Enqueue("predefined page");
            Do(() => Tool("Add new page"));
            var predefined = Modal<CP_SelectPrddefinedPage>();
            // LoopErrors collects any exception raised on the loop. OK with no page picked must
            // raise none and keep the page open.
            Assert.Empty(LoopErrors(() => Click(predefined, "OK")));   // no page chosen: the page stays
            Assert.Same(predefined, On(() => Root.Navigation.ModalStack.Last()));
            Do(() => { Find<PredefinedPagePicker>(predefined).SelectedItem = "Diagnostic"; Click(predefined, "OK"); });
            Assert.True(Until(() => Saved().XPages.Count == 4 && Mainz.XroomsDP.Children.Count == 4));
            var pages = Saved().XPages;
            Assert.Equal(("Hall", PageTypeEnum.StdPage), (pages[2].XPageTitle, pages[2].XPageType));
            Assert.Equal((PageTypeEnum.PredefinePage, "Diagnostic"), (pages[3].XPageType, pages[3].XDP_predefine));
            Assert.IsType<RoomDP_Diag>(On(() => Mainz.XroomsDP.Children[3]));
        }

        [Fact]
        public void ToolbarAddsToggleSceneAndDimmerToThePage()
        {
            Do(() => Tool("Add toggle switch"));
            var toggle = Modal<CP_NewToggleSwitch>();
            // A title with no switch picked keeps the page open, and the switch picker shows the
            // message as its title.
            Do(() => { Find<EntryCell>(toggle).Text = "Hall light"; Click(toggle, "OK"); });
            Assert.Equal("No switch selected!", On(() => Find<SwitchControl>(toggle).Title));   // no address: the page stays
            Do(() => { Find<SwitchControl>(toggle).SelectedItem = "R0.5"; Find<SwitchStatus>(toggle).SelectedItem = "Q1.5"; });
            Submit(toggle, "Hall light");

            Do(() => Tool("Add scene switch"));
            var scene = Modal<CP_NewSceneSwitch>();
            Do(() => Find<SwitchControl>(scene).SelectedItem = "R0.11");
            Submit(scene, "Hall scene");

            Do(() => Tool("Add dimmer slide"));
            var dimmer = Modal<CP_NewDimmerSlide>();
            Do(() => Find<DimmerControl>(dimmer).SelectedItem = "Q3.LB");
            Submit(dimmer, "Hall dimmer");

            // The page's three controls plus the three added make 6.
            Assert.True(Until(() => Saved().XPages[0].XControlPoints.Count == 6 && On(() => Rooms[0].Count) == 6));
            var added = Saved().XPages[0].XControlPoints.Skip(3).ToList();
            // The scene has no status address, and the dimmer's status R3.LB follows from its
            // address Q3.LB.
            Assert.Equal(new[] { "Hall light/R0.5/Q1.5", "Hall scene/R0.11/", "Hall dimmer/Q3.LB/R3.LB" },
                added.Select(c => c.XTitle + "/" + c.XSWAddr + "/" + c.XStatusAddr));
            Assert.Equal(new[] { typeof(ToggleSwitchCell), typeof(SceneSwitchCell), typeof(SliderCell) }, On(() => Rooms[0].Skip(3).Select(v => v.GetType())));
        }

        [Fact]
        public void IosMenuAddsAPageAndAControlPoint()
        {
            var menu = On(() => Root.Master);
            // Answers in order: the action sheet's "Add new page", then the page type.
            _answers.Enqueue("Add new page");
            _answers.Enqueue("standard page");
            // CmdPages is built from the menu and root and clicked, as its menu button would be.
            Do(() => ((IButtonController)new CmdPages(menu, Root)).SendClicked());
            Submit(Modal<CP_NewPage>(), "Hall");
            Assert.True(Until(() => Saved().XPages.Count == 3 && Saved().XPages[2].XPageTitle == "Hall"));

            _answers.Enqueue("Add scene switch");
            Do(() => ((IButtonController)new CmdControlPoint(menu, Root)).SendClicked());
            var scene = Modal<CP_NewSceneSwitch>();
            Do(() => Find<SwitchControl>(scene).SelectedItem = "R0.11");
            Submit(scene, "Hall scene");
            Assert.True(Until(() => Saved().XPages[0].XControlPoints.Last().XTitle == "Hall scene"));
        }

        // --- the rules they rest on

        [Fact]
        public void AfterAWriteTheControllersStaleStateWaitsForTheLockWindow()
        {
            // The inputs written here change nothing the cells read, so what the controller reports stays stale.
            var (toggle, dimmer) = On(() => (
                new ToggleSwitchCell(new ClsControlPoint { XTitle = "t", XSWAddr = "R0.31", XStatusAddr = "R1.0" }, Rooms[0]),
                new SliderCell(new ClsControlPoint { XTitle = "d", XSWAddr = "Q4.LB", XStatusAddr = "R4.LB", XEnBitAddr = "Q4.LEN", XDnBitAddr = "R4.LDN" }, Rooms[0])));
            // The two time windows below are measured from here, just before the writes.
            var start = DateTime.Now;
            Do(() => { Tap(toggle, new TableView(new TableRoot { new TableSection { toggle } })); Drag(Slider(dimmer), 50); });
            // For 1.2 s after the tap, the polled toggle keeps showing on even though R1.0 is 0.
            // After that it follows the controller and turns off.
            while (DateTime.Now - start < TimeSpan.FromMilliseconds(1200))   // toggle: 1.5 s
            {
                Assert.True(On(() => { Poll(toggle); return toggle.On; }));
                Thread.Sleep(100);
            }
            Assert.True(Until(() => { Poll(toggle); return !toggle.On; }));
            // The dimmer keeps showing 50 until 2.7 s, then shows 0 from R4.LB.
            while (DateTime.Now - start < TimeSpan.FromMilliseconds(2700))   // dimmer: 3 s
            {
                Assert.Equal(50, On(() => { Poll(dimmer); return ((IRoomVW)dimmer).XValue; }));
                Thread.Sleep(100);
            }
            Assert.True(Until(() => { Poll(dimmer); return ((IRoomVW)dimmer).XValue == 0; }));
        }

        [Fact]
        public void ToggleSwitchCellsValueIsItsSwitch()
        {
            var cell = On(() => new ToggleSwitchCell(new ClsControlPoint { XTitle = "t", XSWAddr = "R0.31", XStatusAddr = "R1.0" }, Rooms[0]));
            IRoomVW view = cell;
            Do(() => cell.On = true);
            Assert.Equal(1, On(() => view.XValue));
            Do(() => view.XValue = view.XValue);   // written back, the value keeps the switch on
            Assert.True(On(() => cell.On));
            Do(() => cell.On = false);
            Assert.Equal(0, On(() => view.XValue));
        }

        [Fact]
        public void AnUnsupportedControlPointIsSkippedWithAnAlertAndTheRestOfTheBookBuilds()
        {
            // One answer for the unsupported-control alert.
            _answers.Enqueue("ok");
            // The UpDownType control goes in at index 1 of the first page.
            LoadBook(b => b.XPages[0].XControlPoints.Insert(1, new ClsControlPoint { XType = ControlPoint_Types.UpDownType, XTitle = "Blind" }));
            Assert.True(Until(() => _answers.IsEmpty), "the alert is shown");
            // Room 0 keeps its three supported controls and room 1 its two.
            Assert.Equal(new[] { 3, 2 }, On(() => Rooms.Select(r => r.Count).ToArray()));
        }

        [Fact]
        public void SelectImageListShowsEachSchemesIconAndName()
        {
            // Each list row reads as its icon file and label text joined by a space.
            var rows = On(() => ((ITemplatedItemsView<Cell>)Find<ListView>(new CP_select_image(Mainz, Rooms[1][0]))).TemplatedItems
                .Select(c => string.Join(" ", All(c).Select(e => e is Image i ? Image(i.Source) : (e as Label)?.Text).Where(t => t != null))).ToArray());
            // Expected rows: each scheme's second value, then its key, in dictionary order.
            Assert.Equal(Rooms.Image_dicts.Select(d => d.Value[1] + " " + d.Key), rows);
        }

        [Theory]
        [InlineData(2, "Ceiling light", new[] { "Scene", "Ceiling light", "Wall light" })]   // up: onto the picked place
        [InlineData(0, "Wall light", new[] { "Wall light", "Ceiling light", "Scene" })]      // down: one past the picked item
        public void MoveViewIndexMovingUpAndDown(int from, string picked, string[] order)
        {
            // Opens the move page for the item at index from.
            var move = On(() => new MoveView(Root, Rooms[0], from));
            Do(() => Root.Navigation.PushModalAsync(move));
            // List items are the controls' XDiag texts, so the picked control is selected by its
            // XDiag.
            Do(() => { Find<ListView>(move).SelectedItem = On(() => ((IRoomVW)Rooms[0].First(v => v.XText == picked)).XDiag); Click(move, "OK"); });
            Assert.True(Until(() => Titles(Saved().XPages[0]).SequenceEqual(order)));
            Assert.Equal(order, On(() => Rooms[0].Select(v => v.XText).ToArray()));
        }

        [Fact]
        public void XFrom_RoomsPMStoresTheControlsOfStandardAndGridPagesAndTheNameOfOthers()
        {
            var toggle = new ClsControlPoint { XType = ControlPoint_Types.ToggleSwitchType, XTitle = "t", XSWAddr = "R0.1", XStatusAddr = "Q1.1" };
            var button = new ClsControlPoint { XType = ControlPoint_Types.SwipePushButtonType, XTitle = "b", XSWAddr = "R0.2", XStatusAddr = "Q1.2",
                XImage_scheme = "bulb_yellow", XBackgroundColor_scheme = "light_gray", XTextColor_scheme = "black" };
            // The rooms are built on the loop but never shown. The test reads only XConfig, and
            // nothing is saved to disk.
            var book = On(() =>
            {
                var rooms = new RoomsPM(Mainz, new ClsControlBook { XBookTitle = "Home", XBookType = ControlBookTypeEnum.CanTitleOnlyType });
                var std = new RoomPM(rooms, PageTypeEnum.StdPage, "std");
                std.Add(new ToggleSwitchCell(toggle, std));
                var grid = new RoomPM(rooms, PageTypeEnum.GridViewPage, "grid");
                grid.Add(new SwipePushButton(button, grid));
                var predefined = new RoomPM(rooms, PageTypeEnum.PredefinePage, "demo") { PredefinePageName = "Demo Case" };
                var gridSp = new RoomPM(rooms, PageTypeEnum.GridViewPage_sp, "sp") { PredefinePageName = "sp page" };
                gridSp.Add(new SwipePushButton(button, gridSp));
                rooms.AddRange(new[] { std, grid, predefined, gridSp });
                var storage = new ClsConfigStorage("savedFolder", "config");
                storage.XFrom_RoomsPM(rooms);
                return storage.XConfig.XBook;
            });
            Assert.Equal(("Home", ControlBookTypeEnum.CanTitleOnlyType), (book.XBookTitle, book.XBookType));
            Assert.Equal(new[] { PageTypeEnum.StdPage, PageTypeEnum.GridViewPage, PageTypeEnum.PredefinePage, PageTypeEnum.GridViewPage_sp },
                book.XPages.Select(p => p.XPageType));
            // Standard and grid pages store their controls.
            Assert.Equal(new[] { toggle }, book.XPages[0].XControlPoints);
            Assert.Equal(new[] { button }, book.XPages[1].XControlPoints);
            // Predefined and sp grid pages store only the page name and no controls.
            Assert.Equal(new string[] { null, null, "Demo Case", "sp page" }, book.XPages.Select(p => p.XDP_predefine));
            Assert.Empty(book.XPages[2].XControlPoints);
            Assert.Empty(book.XPages[3].XControlPoints);
        }

        // --- helpers

        RootPage Root => _app.Root;
        Mainz Mainz => _app.Root.XMainz;
        RoomsPM Rooms => Mainz.XroomsPM;

        /// <summary>
        /// Runs f on the host's loop and returns its result. Do is the same without a value.
        /// </summary>
        T On<T>(Func<T> f) => _app.Host.Loop.Invoke(f);
        void Do(Action a) => _app.Host.Loop.Invoke(a);
        /// <summary>
        /// Waits up to 5 s by default.
        /// </summary>
        bool Until(Func<bool> cond, double seconds = 5) => _app.Host.WaitUntil(cond, TimeSpan.FromSeconds(seconds));

        void Answer(HostDialog d)
        {
            // With the queue empty, the dialog stays open unanswered.
            if (_answers.TryDequeue(out string choice)) d.Answer(choice);
        }

        // the exceptions that reach the main loop (on a device they stop the app) while a runs there
        List<Exception> LoopErrors(Action a)
        {
            var errors = new List<Exception>();
            var report = _app.Host.Loop.Error;
            // Loop errors go to the list while a runs. The original handler is put back in the
            // finally block.
            _app.Host.Loop.Error = errors.Add;
            // The empty action queued after a lets work that a posted run and report before the
            // handler is restored.
            try { Do(a); Do(() => { }); }
            finally { _app.Host.Loop.Error = report; }
            return errors;
        }

        bool Bit(string addr) => Level(addr) != 0;
        /// <summary>
        /// Reads the device's own registers, not the app's copy, so a change here has reached the
        /// controller.
        /// </summary>
        int Level(string addr) => _app.Device.Registers.ReadData(new B10VM.B10_Maddr(addr));

        // the book as the next start reads it
        static ClsControlBook Saved()
        {
            // A new storage reads the file from disk each time.
            var storage = new ClsConfigStorage("dataFolder", "config");
            storage.ReadConfig();
            return storage.XConfig.XBook;
        }

        static IEnumerable<string> Titles(ClsControlPage page) => page.XControlPoints.Select(c => c.XTitle);

        // the book changed, saved and loaded as "select config" does it
        void LoadBook(Action<ClsControlBook> change) => Do(() =>
        {
            var storage = Mainz.XConfigStorage;
            change(storage.XConfig.XBook);
            storage.SaveConfig();
            _ = Mainz.XGenerate_RoomsDP_from_Config();
            Root.Set_homepage(0);
        });

        /// <summary>
        /// Its press goes to R0.17, and it shows R3.LDN.
        /// </summary>
        static ClsControlPoint DimmerOnOff() => new ClsControlPoint
        { XType = ControlPoint_Types.ToggleSwitchType, XTitle = "Dimmer on", XSWAddr = "R0.17", XStatusAddr = "R3.LDN" };

        /// <summary>
        /// Every dimmer built here shows R3.LB and uses Q3.LEN and R3.LDN, whatever address it
        /// writes.
        /// </summary>
        static ClsControlPoint Dimmer(string title, string addr) => new ClsControlPoint
        { XType = ControlPoint_Types.SlideDimmerType, XTitle = title, XSWAddr = addr, XStatusAddr = "R3.LB", XEnBitAddr = "Q3.LEN", XDnBitAddr = "R3.LDN" };

        // the top modal page, once it is a T
        T Modal<T>() where T : Page
        {
            // page is assigned inside the condition, so the value returned is the page that made
            // it true.
            T page = null;
            Assert.True(Until(() => (page = Root.Navigation.ModalStack.LastOrDefault() as T) != null), typeof(T).Name + " is shown");
            return page;
        }

        // OK with a blank title first (the page stays and says so), then with the title (the page closes)
        void Submit(Page page, string title)
        {
            // A blank title makes the page write "Is Blank" into the entry and stay open.
            Do(() => { Find<EntryCell>(page).Text = " "; Click(page, "OK"); });
            Assert.Equal("Is Blank", On(() => Find<EntryCell>(page).Text));
            Assert.Same(page, On(() => Root.Navigation.ModalStack.Last()));
            Do(() => { Find<EntryCell>(page).Text = title; Click(page, "OK"); });
            Assert.True(Until(() => !Root.Navigation.ModalStack.Contains(page)), page.GetType().Name + " closes");
        }

        static IEnumerable<Element> All(Element e)
        {
            yield return e;
            // A TableView's cells are reached through its sections, not through its logical
            // children. ToList takes the children before recursing.
            var children = e is TableView tv ? tv.Root.SelectMany(s => s) : ((IElementController)e).LogicalChildren.AsEnumerable();
            foreach (var child in children.ToList())
                foreach (var d in All(child)) yield return d;
        }

        /// <summary>
        /// First throws when nothing matches, which fails the test.
        /// </summary>
        static T Find<T>(Page page, Func<T, bool> match = null) where T : Element =>
            All(page).OfType<T>().First(e => match == null || match(e));

        static void Click(Page page, string text) => ((IButtonController)Find<Button>(page, b => b.Text == text)).SendClicked();

        // a tap on a cell of the room on screen, or of the table given
        void Tap(Cell cell, TableView table = null)
        {
            // With no table given, uses the first TableView of the room shown in the navigation
            // page.
            table = table ?? All(((RoomsDP)Root.XNavigationPage.CurrentPage).CurrentPage).OfType<TableView>().First();
            ((ITableViewController)table).Model.RowSelected(cell);
        }

        /// <summary>
        /// Runs the cell's context action with that text, as a long press and a pick would.
        /// </summary>
        static void LongPress(Cell cell, string action) => ((IMenuItemController)cell.ContextActions.First(m => m.Text == action)).Activate();

        /// <summary>
        /// Runs the root's toolbar item with that text.
        /// </summary>
        void Tool(string text) => ((IMenuItemController)Root.ToolbarItems.First(t => t.Text == text)).Activate();

        static Slider Slider(SliderCell cell) => All(cell.View).OfType<Slider>().First();

        static void Drag(Slider slider, double value)
        {
            ((ISliderController)slider).SendDragStarted();
            slider.Value = value;
            ((ISliderController)slider).SendDragCompleted();
        }

        /// <summary>
        /// Runs the cell's XUpdateValue, which reads the controller state the app holds.
        /// </summary>
        static void Poll(IRoomVW view) => view.XUpdateValue();

        /// <summary>
        /// The file name of a file image, or null for any other source.
        /// </summary>
        static string Image(ImageSource source) => (source as FileImageSource)?.File;
    }
}
