/*
 * Builds a diagnostic page that lays out one status button per B10 address in a grid under a
 * "Diagnostic" heading. The constructor fills columns 0 to 4 with eight buttons each from
 * GetOnePushButton, and column 5 with four named addresses. Each button then polls its own status
 * and sends its own writes through the RoomPM it was given. Addresses starting with Q are built
 * with an empty switch address.
 */
using RALVAVIK.NSControlPoint;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    //Diagnostic UI
    public class RoomDP_Diag : ContentPage, IRoomDP
    {
        public RoomPM XroomPM { get; }
        public RoomsDP XroomsDP { get; }
        /// <summary>
        /// Position of this page among XroomsDP's children found by IndexOf, so -1 if the page is
        /// not among them.
        /// </summary>
        public int Indx { get { return XroomsDP.Children.IndexOf(this); } }
        public PushImageButton GetOnePushImageButton(string addr)
        {
            string swAddr = addr;
            // Only the first character is tested, and ToUpper lets "q" match too. An empty addr
            // throws from Substring.
            if (addr.Substring(0, 1).ToUpper() == "Q")
            {
                swAddr = "";
            }

            PushImageButton b = new PushImageButton(new ClsControlPoint
            {
                XSWAddr = swAddr,
                XStatusAddr = addr,
                XTitle = addr,
                XType = ControlPoint_Types.SceneSwitchType
            }, XroomPM);

            b.ImageList.Add("white_box.png");
            b.ImageList.Add("red_box.png");
            b.XControlPoint_updated();
            return b;

        }

        public PushButton_0 GetOnePushButton(string addr)
        {
            //Q溝線不用寫
            string swAddr = addr;
            if (addr.Substring(0, 1).ToUpper() == "Q")
            {
                swAddr = "";
            }

            PushButton_0 b = new PushButton_0(new ClsControlPoint
            {
                XSWAddr = swAddr,
                XStatusAddr = addr,
                XTitle = addr,
                XType = ControlPoint_Types.SceneSwitchType
            }, XroomPM);

            // The caption is the text after the first dot: "R0.12" gives "12" and "R3.LEN" gives
            // "LEN". With no dot, IndexOf gives -1 and the whole address is used.
            int addrIndx = addr.IndexOf(".");
            b.Text = addr.Substring(addrIndx + 1, addr.Length - addrIndx - 1);
            // The title is set to the short caption as well, so XControlPoint_updated below keeps
            // it rather than resetting Text to the full address, and XDiag ends with it.
            b.XControlPoint.XTitle = b.Text;

            // Index 0 serves status 0 and index 1 serves status 1. Any other value keeps the last
            // background colour.
            b.BackgroundColorList.Add(Color.LightGray);
            b.BackgroundColorList.Add(Color.LightCoral);
            b.TextColor = Color.Black;
            // Called again now that the list is filled, so the LightGray entry at index 0 is shown
            // at once.
            b.XControlPoint_updated();
            return b;

        }

        public RoomDP_Diag(RoomsDP roomsDP, RoomPM roomPM)
        {
            XroomsDP = roomsDP;
            XroomPM = roomPM;

            // Set the title of the page. This will be visible in the TabbedPages
            // titlebar, or as the tab title if at the bottom.
            Title = "";

            var l = new StackLayout();
            var topLabel = new Label()
            {
                Text = "Diagnostic",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            l.Children.Add(topLabel);

            var g = new Grid();

            //創造row column
            for (int i = 0; i < 9; i++) g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Nine rows give one header row and eight button rows; the six equal columns match the
            // six header labels.
            for (int i = 0; i < 6; i++) g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            g.Children.Add(new Label { Text = "R0", FontSize = 24 }, 0, 0);
            g.Children.Add(new Label { Text = "R0", FontSize = 24 }, 1, 0);
            g.Children.Add(new Label { Text = "R0", FontSize = 24 }, 2, 0);
            g.Children.Add(new Label { Text = "Q1", FontSize = 24 }, 3, 0);
            g.Children.Add(new Label { Text = "Q2", FontSize = 24 }, 4, 0);
            g.Children.Add(new Label { Text = "R3/Q3", FontSize = 16 }, 5, 0);

            string addr = "R0.0";
            //加ROW
            for (int i = 0; i < 5; i++)
            {
                // Columns follow i and rows follow j + 1, which leaves row 0 for the headers.
                // Example: i=2, j=3 puts "R0.19" at column 2, row 4.
                for (int j = 0; j < 8; j++)
                {
                    switch (i)
                    {
                        case 0:
                            addr = "R0." + j.ToString();
                            break;
                        case 1:
                            addr = "R0." + (8 + j).ToString();
                            break;
                        case 2:
                            addr = "R0." + (16 + j).ToString();
                            break;
                        case 3:
                            addr = "Q1." + j.ToString();
                            break;
                        case 4:
                            addr = "Q2." + j.ToString();
                            break;
                    }
                    g.Children.Add(GetOnePushButton(addr), i, j + 1);
                }
            }

            // Column 5 uses only rows 1 to 4, one per named address.
            g.Children.Add(GetOnePushButton("R3.LEN"), 5, 1);
            g.Children.Add(GetOnePushButton("R3.HEN"), 5, 2);
            g.Children.Add(GetOnePushButton("Q3.LDN"), 5, 3);
            g.Children.Add(GetOnePushButton("Q3.HDN"), 5, 4);
            l.Children.Add(g);

            Content = l;


        }



    }
}
