/*
 * Builds a fixed demo room page on a background image, with every control wired to hard-coded
 * controller addresses through ClsControlPoint objects that share this page's XroomPM. The top
 * part uses an AbsoluteLayout with proportional bounds for the title, the downlight and bathroom
 * lamp buttons and two dimmer indicators. The bottom half is a two-column Grid holding the
 * keycard, the MUR, DND and bell buttons, the Master, Night and Reading scene buttons and the left
 * and right dimmer sliders. Each control is fully configured, including its image list, before
 * XControlPoint_updated is called on it.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    public class RoomDP_TestHomePage : ContentPage
        , IRoomDP
    {
        public RoomPM XroomPM { get; }
        public RoomsDP XroomsDP { get; }
        /// <summary>
        /// Position of this page among XroomsDP's children, found by IndexOf on each read; -1 if
        /// the page is not currently a child.
        /// </summary>
        public int Indx => XroomsDP.Children.IndexOf(this);
        /// <summary>
        /// Keeps both references, then builds the entire view tree inside this constructor; nothing
        /// is built after construction.
        /// </summary>
        public RoomDP_TestHomePage(RoomsDP roomsDP, RoomPM roomPM)
        {
            XroomsDP = roomsDP;
            XroomPM = roomPM;

            // Captured by the bell click handler below, so the value persists across clicks for
            // the life of this page.
            int bellValue = 0;

            BackgroundImageSource = "demo_case.jpg";
            {
                Title = "Demo case";

                AbsoluteLayout contextLayout = new AbsoluteLayout();

                Label title = new Label
                {
                    Text = "Demo case",
                    FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                };
                // With the All flag every value is proportional; with width 1 the x of .1 has no
                // effect: left = (W − 1·W)·0.1 = 0.
                AbsoluteLayout.SetLayoutBounds(title, new Rectangle(.1, 0,1,.2));
                AbsoluteLayout.SetLayoutFlags(title, AbsoluteLayoutFlags.All);

                // The three downlights share switch address R0.2 but report separate status
                // addresses (Q1.4, Q1.5, Q1.7). Their ImageList is filled with two images before
                // XControlPoint_updated runs.
                PushImageButton downlightLeftButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "R0.2",
                    XStatusAddr = "Q1.4",
                    XTitle = "downlight left",
                    XType = ControlPoint_Types.SceneSwitchType,
                }, XroomPM);
                downlightLeftButton.ImageList.Add("bulb_white.png");
                downlightLeftButton.ImageList.Add("bulb_yellow.png");
                downlightLeftButton.IsEnabled = true;
                downlightLeftButton.XControlPoint_updated();
                // Proportional x is applied to the free space: left = (W − 0.1W)·0.3 = 0.27W and
                // top = (H − 0.1H)·0.1 = 0.09H.
                AbsoluteLayout.SetLayoutBounds(downlightLeftButton, new Rectangle(0.3, 0.1, 0.1, 0.1));
                AbsoluteLayout.SetLayoutFlags(downlightLeftButton, AbsoluteLayoutFlags.All);


                PushImageButton downlightCenterButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "R0.2",
                    XStatusAddr = "Q1.5",
                    XTitle = "downlight center",
                    XType = ControlPoint_Types.SceneSwitchType,
                }, XroomPM);
                downlightCenterButton.ImageList.Add("bulb_white.png");
                downlightCenterButton.ImageList.Add("bulb_yellow.png");
                downlightCenterButton.IsEnabled = true;
                downlightCenterButton.XControlPoint_updated();
                // Same row as the left downlight; left = (W − 0.1W)·0.45 = 0.405W.
                AbsoluteLayout.SetLayoutBounds(downlightCenterButton, new Rectangle(0.45, 0.1, 0.1, 0.1));
                AbsoluteLayout.SetLayoutFlags(downlightCenterButton, AbsoluteLayoutFlags.All);

                PushImageButton downlightRightButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "R0.2",
                    XStatusAddr = "Q1.7",
                    XTitle = "downlight right",
                    XType = ControlPoint_Types.SceneSwitchType,
                }, XroomPM);
                downlightRightButton.ImageList.Add("bulb_white.png");
                downlightRightButton.ImageList.Add("bulb_yellow.png");
                downlightRightButton.IsEnabled = true;
                downlightRightButton.XControlPoint_updated();
                // left = 0.9W·0.6 = 0.54W, so the three downlights sit about 0.135W apart.
                AbsoluteLayout.SetLayoutBounds(downlightRightButton, new Rectangle(0.6, 0.1, 0.1, 0.1));
                AbsoluteLayout.SetLayoutFlags(downlightRightButton, AbsoluteLayoutFlags.All);

                // The bathroom light uses its own switch address (R0.1), unlike the shared R0.2 of
                // the downlights.
                PushImageButton bathRoomButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "R0.1",
                    XStatusAddr = "Q1.3",
                    XTitle = "bath room light",
                    XType = ControlPoint_Types.SceneSwitchType,
                }, XroomPM);
                bathRoomButton.ImageList.Add("bulb_white.png");
                bathRoomButton.ImageList.Add("bulb_yellow.png");
                bathRoomButton.IsEnabled = true;
                bathRoomButton.XControlPoint_updated();
                // left = 0.9W·0.9 = 0.81W, so the button ends at 0.91W.
                AbsoluteLayout.SetLayoutBounds(bathRoomButton, new Rectangle(0.9, 0.1, 0.1, 0.1));
                AbsoluteLayout.SetLayoutFlags(bathRoomButton, AbsoluteLayoutFlags.All);

                PushImageButton dimmerRightButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "R0.18",
                    XStatusAddr = "Q3.HDN",
                    XTitle = "dimmer right",
                    XType = ControlPoint_Types.SceneSwitchType,
                }, XroomPM);
                dimmerRightButton.ImageList.Add("bulb_white.png");
                dimmerRightButton.ImageList.Add("bulb_yellow.png");
                dimmerRightButton.IsEnabled = true;
                dimmerRightButton.XControlPoint_updated();
                // Second row: left = 0.9W·0.7 = 0.63W, top = 0.9H·0.3 = 0.27H.
                AbsoluteLayout.SetLayoutBounds(dimmerRightButton, new Rectangle(.7, 0.3, 0.1, 0.1));
                AbsoluteLayout.SetLayoutFlags(dimmerRightButton, AbsoluteLayoutFlags.All);

                // Unlike the right dimmer, this one has an empty switch address and is disabled
                // below; only its status address Q3.LDN is set.
                PushImageButton dimmerLeftButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "",
                    XStatusAddr = "Q3.LDN",
                    XTitle = "dimmer left",
                    XType = ControlPoint_Types.SceneSwitchType
                }, XroomPM);
                dimmerLeftButton.ImageList.Add("bulb_white.png");
                dimmerLeftButton.ImageList.Add("bulb_yellow.png");
                dimmerLeftButton.IsEnabled = false;
                dimmerLeftButton.XControlPoint_updated();
                // x of 0 places it against the left edge; top is 0.27H, level with the right
                // dimmer.
                AbsoluteLayout.SetLayoutBounds(dimmerLeftButton, new Rectangle(0, 0.3, 0.1, 0.1));
                AbsoluteLayout.SetLayoutFlags(dimmerLeftButton, AbsoluteLayoutFlags.All);

                // Configured like the lamp buttons but with keycard images; it gets no
                // AbsoluteLayout bounds because it is placed in the grid instead.
                PushImageButton keycardButton = new PushImageButton(new ClsControlPoint()
                {
                    XSWAddr = "",
                    XStatusAddr = "R0.0",
                    XTitle = "keycard",
                    XType = ControlPoint_Types.SceneSwitchType
                }, XroomPM);
                keycardButton.ImageList.Add("keycard_sw_card_out_384.png");
                keycardButton.ImageList.Add("keycard_sw_card_in_384.png");
                // Disabled, with no switch address, matching the left dimmer's setup.
                keycardButton.IsEnabled = false;
                keycardButton.XControlPoint_updated();



                ImageButton bell= new ImageButton()
                {
                    Source = "dnd_mur_no_light_384x384.png",
                    BackgroundColor = Color.Transparent,
                    Aspect = Aspect.AspectFit,
                    IsEnabled = true,
                };
                bell.Clicked += (object sender, EventArgs args) =>
                {
                    bellValue += 1;
                    if (bellValue > 2) bellValue = 0;

                    if (bellValue == 0) bell.Source = "dnd_mur_no_light_384x384.png";
                    else if (bellValue == 1) bell.Source = "mur_green_384x384.png";
                    else bell.Source = "dnd_red_384x384.png";
                };

                var grid = new Grid();
                // Proportional y of 1 with height .5 puts the top at (H − 0.5H)·1 = 0.5H, so the
                // grid fills the bottom half. This stays below the AbsoluteLayout buttons, whose
                // lowest edge is 0.37H.
                AbsoluteLayout.SetLayoutBounds(grid, new Rectangle(0, 1, 1, .5));
                AbsoluteLayout.SetLayoutFlags(grid, AbsoluteLayoutFlags.All);
                {
                    // The grid buttons are PushButton_0 instances with a text label set in
                    // addition to their images.
                    PushButton_0 murButton = new PushButton_0(new ClsControlPoint()
                    {
                        XSWAddr = "R0.5",
                        XStatusAddr = "Q1.1",
                        XTitle = "MUR",
                        XType = ControlPoint_Types.SceneSwitchType
                    }, XroomPM);
                    murButton.Text = "MUR";
                    murButton.ImageList.Add("mur_only.png");
                    murButton.ImageList.Add("mur_only_green.png");
                    murButton.XControlPoint_updated();

                    PushButton_0 dndButton = new PushButton_0(new ClsControlPoint()
                    {
                        XSWAddr = "R0.6",
                        XStatusAddr = "Q1.0",
                        XTitle = "DND",
                        XType = ControlPoint_Types.SceneSwitchType
                    }, XroomPM);
                    dndButton.Text = "DND";
                    dndButton.ImageList.Add("dnd_only.png");
                    dndButton.ImageList.Add("dnd_only_red.png");
                    dndButton.XControlPoint_updated();

                    // The bell has a single image, and its status address (R1.2) differs from its
                    // switch address (R0.4).
                    PushButton_0 bellButton = new PushButton_0(new ClsControlPoint()
                    {
                        XSWAddr = "R0.4",
                        XStatusAddr = "R1.2",
                        XTitle = "bell",
                        XType = ControlPoint_Types.SceneSwitchType
                    }, XroomPM);
                    bellButton.Text = "bell";
                    bellButton.ImageList.Add("bell.png");
                    bellButton.XControlPoint_updated();


                    // Master, Night and Reading each use the same address for switching and for
                    // status.
                    PushButton_0 masterButton = new PushButton_0(new ClsControlPoint()
                    {
                        XSWAddr = "R0.8",
                        XStatusAddr = "R0.8",
                        XTitle = "Master",
                        XType = ControlPoint_Types.SceneSwitchType
                    }, XroomPM);
                    masterButton.Text = "Master";
                    masterButton.ImageList.Add("master_mode.png");
                    masterButton.XControlPoint_updated();


                    PushButton_0 nightButton = new PushButton_0(new ClsControlPoint()
                    {
                        XSWAddr = "R0.10",
                        XStatusAddr = "R0.10",
                        XTitle = "Night",
                        XType = ControlPoint_Types.SceneSwitchType
                    }, XroomPM);
                    nightButton.Text = "Night";
                    nightButton.ImageList.Add("night_mode.png");
                    nightButton.XControlPoint_updated();

                    PushButton_0 readingButton = new PushButton_0(new ClsControlPoint()
                    {
                        XSWAddr = "R0.9",
                        XStatusAddr = "R0.9",
                        XTitle = "reading",
                        XType = ControlPoint_Types.SceneSwitchType
                    }, XroomPM);
                    readingButton.Text = "Reading";
                    readingButton.ImageList.Add("study_mode.png");
                    readingButton.XControlPoint_updated();

                    // Dimmer control points also carry an enable bit and a DN bit, and use
                    // SlideDimmerType instead of SceneSwitchType. The right slider uses the
                    // H-prefixed addresses.
                    SliderView sliderRight = new SliderView(new ClsControlPoint()
                    {
                        XSWAddr = "Q3.HB",
                        XStatusAddr = "R3.HB",
                        XEnBitAddr = "Q3.HEN",
                        XDnBitAddr = "R3.HDN",
                        XType = ControlPoint_Types.SlideDimmerType
                    }, XroomPM);
                    sliderRight.XControlPoint_updated();



                    // Mirror of the right slider, using the L-prefixed addresses that pair with
                    // the left dimmer indicator's Q3.LDN.
                    SliderView sliderLeft = new SliderView(new ClsControlPoint()
                    {
                        XSWAddr = "Q3.LB",
                        XStatusAddr = "R3.LB",
                        XEnBitAddr = "Q3.LEN",
                        XDnBitAddr = "R3.LDN",
                        XType = ControlPoint_Types.SlideDimmerType
                    }, XroomPM);
                    sliderLeft.XControlPoint_updated();



                    // Five rows totalling 6 stars: row 0 gets 2/6 of the grid height (1/6 of the
                    // page, since the grid is half the page), and rows 1 to 4 get 1/12 each.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    // Two equal columns, each half the page width.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // Arguments are view, column, row: the keycard sits in column 1 of the tall
                    // first row, and column 0 of that row stays empty.
                    grid.Children.Add(keycardButton, 1, 0);
                    grid.Children.Add(murButton, 0, 1);
                    grid.Children.Add(dndButton, 1, 1);
                    grid.Children.Add(bellButton, 0, 2);
                    grid.Children.Add(masterButton, 1, 2);


                    grid.Children.Add(readingButton, 0, 3);
                    grid.Children.Add(nightButton, 1, 3);

                    // The left slider goes under the left column and the right slider under the
                    // right column, in the last row.
                    grid.Children.Add(sliderLeft, 0, 4);
                    grid.Children.Add(sliderRight, 1, 4);

                }


                // Children are drawn in insertion order, so later ones would cover earlier ones;
                // the bounds above do not overlap, so the order has no visible effect here.
                contextLayout.Children.Add(title);
                contextLayout.Children.Add(downlightLeftButton);
                contextLayout.Children.Add(downlightCenterButton);
                contextLayout.Children.Add(downlightRightButton);
                contextLayout.Children.Add(bathRoomButton);
                contextLayout.Children.Add(dimmerLeftButton);
                contextLayout.Children.Add(dimmerRightButton);
                contextLayout.Children.Add(grid);
                Content = contextLayout;
            }
        }
    }
}
