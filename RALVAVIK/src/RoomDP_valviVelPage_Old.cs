/*
 * Builds a fixed test page by hand rather than from a control book. It sets a background image and
 * a bold title, and puts the title and a two-column Grid into an AbsoluteLayout. Each button gets
 * an inline ClsControlPoint and the room model XroomPM. Light 0 is a PushButton with per-state
 * dictionaries and is added to XroomPM here; the others are PushButton_0 or SwipePushButton
 * instances. The grid shows three buttons and a TableView, and the addresses repeat those of
 * Preset_B10.Config_valviVelProject.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RALVAVIK
{
    /// <summary>
    /// Older test page of toggle switches. Several controls are built but never added to the
    /// layout.
    /// </summary>
    public class RoomDP_valviVelPage_Old : ContentPage
        ,IRoomDP
    {
        /// <summary>
        /// Both references are set once in the constructor and have no setter, so the page stays
        /// tied to the RoomsDP and RoomPM it was built with.
        /// </summary>
        public RoomPM XroomPM { get; }
        public RoomsDP XroomsDP { get; }
        /// <summary>
        /// Returns -1 when this page is not among the room pages.
        /// </summary>
        public int Indx => XroomsDP.Children.IndexOf(this);

        /// <summary>
        /// All controls are built here, so every button and its control point exist as soon as the
        /// page is created.
        /// </summary>
        public RoomDP_valviVelPage_Old(RoomsDP roomsDP, RoomPM roomPM)
        {
            XroomsDP = roomsDP;
            XroomPM = roomPM;

            // Xamarin.Forms converts this string implicitly to an ImageSource naming a file.
            BackgroundImageSource = "teal_brick_texture_1440_2560.jpg";
            Title = "Valvivel project";

            AbsoluteLayout contextLayout = new AbsoluteLayout();

            Label title = new Label
            {
                Text = "Valvivel project",
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            // The All flags make these bounds proportions. A width of 1 fills the layout, so the x
            // of .1 has no effect. A height of .2 at y 0 puts the title in the top fifth: on a
            // 1000-unit-tall page, units 0 to 200.
            AbsoluteLayout.SetLayoutBounds(title, new Rectangle(.1, 0, 1, .2));
            AbsoluteLayout.SetLayoutFlags(title, AbsoluteLayoutFlags.All);

            // PushButton uses dictionaries keyed by state value, so state 0 and state 1 each get
            // their own image, background and text color.
            PushButton light0Button = new PushButton(new NSControlPoint.ClsControlPoint()
            {
                XSWAddr = "R0.0",
                XStatusAddr = "Q1.0",
                XTitle = "light 0",
                XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
            }, XroomPM)
            {
                // Object initializer values are applied after the constructor returns, so this
                // Text replaces any text the constructor may set; here it equals XTitle.
                Text = "light 0",
            };
            // The file names include the .png extension, unlike the scheme names in Preset_B10;
            // white is for state 0 and yellow for state 1.
            light0Button.Image_dict.Add(0, "bulb_white.png");
            light0Button.Image_dict.Add(1, "bulb_yellow.png");
            light0Button.BackgroundColor_dict.Add(0, Color.LightGray);
            // Both states share a background, so only the image and the text color show the
            // change.
            light0Button.BackgroundColor_dict.Add(1, Color.LightGray);
            light0Button.TextColor_dict.Add(0, Color.Black);
            light0Button.TextColor_dict.Add(1, Color.Yellow);
            // Called only after all three dictionaries hold both keys 0 and 1.
            light0Button.XControlPoint_updated();
            // PushButton does not add itself to the room as PushButton_0 does; added, it is polled.
            XroomPM.Add(light0Button);


            // Only four fields are set on this inline point, as on the others in this page.
            // XUpAddr, XEnBitAddr and the rest keep the defaults of ClsControlPoint, not the
            // explicit empty strings the Preset_B10 helpers assign.
            PushButton_0 light1Button = new PushButton_0(new NSControlPoint.ClsControlPoint()
            {
                XSWAddr = "R0.1",
                XStatusAddr = "Q1.1",
                XTitle = "light 1",
                XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
            }, XroomPM)
            {
                Text = "light 1",
            };
            // The list holds white first and yellow second, the same order as light 0's keys 0 and
            // 1.
            light1Button.ImageList.Add("bulb_white.png");
            light1Button.ImageList.Add("bulb_yellow.png");
            light1Button.XControlPoint_updated();


            // A scene switch whose status address equals its switch address, labeled as turning
            // off lights 0 and 1.
            PushButton_0 offButton = new PushButton_0(new NSControlPoint.ClsControlPoint()
            {
                XSWAddr = "R0.2",
                XStatusAddr = "R0.2",
                XTitle = "OFF 0&1",
                XType = NSControlPoint.ControlPoint_Types.SceneSwitchType
            }, XroomPM)
            {
                // The button text "OFF L0 L1" differs from the point's XTitle "OFF 0&1", and this
                // Text is the one that takes effect.
                Text = "OFF L0 L1",
            };
            // Only one image is listed here, where the toggles list two.
            offButton.ImageList.Add("master_mode.png");
            offButton.XControlPoint_updated();


            {
                PushButton_0 button = new PushButton_0(new NSControlPoint.ClsControlPoint()
                {
                    XSWAddr = "R0.4",
                    XStatusAddr = "Q1.2",
                    XTitle = "light 2",
                    XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
                }, XroomPM)
                {
                    Text = "light 2",
                };
                button.ImageList.Add("bulb_white.png");
                button.ImageList.Add("bulb_yellow.png");
                button.XControlPoint_updated();
            }


            {
                PushButton_0 button = new PushButton_0(new NSControlPoint.ClsControlPoint()
                {
                    XSWAddr = "R0.5",
                    XStatusAddr = "Q1.3",
                    XTitle = "light 3",
                    XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
                }, XroomPM)
                {
                    Text = "light 3",
                };
                button.ImageList.Add("bulb_white.png");
                button.ImageList.Add("bulb_yellow.png");
                button.XControlPoint_updated();
            }

            // This label is never added to the layout.
            Label line3 = new Label() { Text = "light 3", TextColor = Color.Black };

            {
                PushButton_0 button = new PushButton_0(new NSControlPoint.ClsControlPoint()
                {
                    XSWAddr = "R0.8",
                    XStatusAddr = "Q1.4",
                    XTitle = "light 4",
                    XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
                }, XroomPM)
                {
                    Text = "light 4",
                };
                button.ImageList.Add("bulb_white.png");
                button.ImageList.Add("bulb_yellow.png");
                button.XControlPoint_updated();
            }


            {
                PushButton_0 button = new PushButton_0(new NSControlPoint.ClsControlPoint()
                {
                    XSWAddr = "R0.9",
                    XStatusAddr = "Q1.5",
                    XTitle = "light 5",
                    XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
                }, XroomPM)
                {
                    Text = "light 5",
                };
                button.ImageList.Add("bulb_white.png");
                button.ImageList.Add("bulb_yellow.png");
                button.XControlPoint_updated();
            }


            {
                PushButton_0 button = new PushButton_0(new NSControlPoint.ClsControlPoint()
                {
                    XSWAddr = "R0.12",
                    XStatusAddr = "Q1.6",
                    XTitle = "light 6",
                    XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
                }, XroomPM)
                {
                    Text = "light 6",
                };
                button.ImageList.Add("bulb_white.png");
                button.ImageList.Add("bulb_yellow.png");
                button.XControlPoint_updated();
            }



            {
                // Swipe variant with no images added.
                SwipePushButton button = new SwipePushButton(new NSControlPoint.ClsControlPoint()
                {
                    XSWAddr = "R0.13",
                    XStatusAddr = "Q1.7",
                    XTitle = "light 7",
                    XType = NSControlPoint.ControlPoint_Types.ToggleSwitchType
                }, XroomPM)
                {
                    Text = "light 7",
                };
                button.XControlPoint_updated();
            }

            //control
            TableView table = new TableView()
            {
                Root = new TableRoot
                {
                    new TableSection ("Section A")
                }
            };
            // The first section is the one created in the initializer above.
            TableSection tableSection = table.Root.ElementAt(0);
            // The switch cell is the only row of Section A.
            tableSection.Add(new SwitchCell { Text = "New Voice Mail" });

            Grid controlGrid = new Grid();
            // The grid is 80% of the height and centered vertically. With the width set to 1, the
            // x value of 0.2 does not move it.
            AbsoluteLayout.SetLayoutBounds(controlGrid, new Rectangle(0.2, 0.5, 1, 0.8));
            // With these proportions on a 1000-unit-tall page, the grid spans units 100 to 900.
            // Its top 100 units therefore overlap the title's band from 0 to 200.
            AbsoluteLayout.SetLayoutFlags(controlGrid, AbsoluteLayoutFlags.All);

            // Eight equal rows give each used row one eighth of the grid height. Rows 2 to 4 and 6
            // to 7 stay empty.
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // On a 1000-unit-tall page, each of the eight rows is 0.8 × 1000 / 8 = 100 units.
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The two star columns split the full width in half, so column 1 starts at the middle
            // of the page.
            controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Children.Add takes the column before the row. Light 0 is at column 0 row 0, light 1
            // below it in row 1, and the off button beside light 0 in column 1.
            controlGrid.Children.Add(light0Button, 0, 0);
            controlGrid.Children.Add(light1Button, 0, 1);
            controlGrid.Children.Add(offButton, 1, 0);
            // The table goes in column 0, row 5, below the buttons.
            controlGrid.Children.Add(table, 0, 5);

            // The title is added before the grid, so where the two overlap the grid is drawn on
            // top.
            contextLayout.Children.Add(title);
            contextLayout.Children.Add(controlGrid);
            // Content is assigned only once the layout holds both children.
            Content = contextLayout;

        }


    }
}
