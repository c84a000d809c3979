/*
 * Builds the preset control books that the config menu offers. Each public Config_* method creates
 * a new ClsControlBook, fills ClsControlPage objects and appends them to XPages in display order.
 * The protected helpers turn a title and a few address strings into one ClsControlPoint of a given
 * type, differing only in XType and in which addresses they fill. Most pages are lists of control
 * points; predefined pages hold none and carry an XDP_predefine name instead. Nothing is cached,
 * so two calls never share a book, page or point.
 */
using RALVAVIK.Lib.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace RALVAVIK.NSControlPoint
{
    /// <summary>
    /// Factory for the built-in control books. Each Config_* method builds a new book, so callers
    /// may change the result freely.
    /// </summary>
    public class Preset_B10
    {
        /// <summary>
        /// A scene point has only an input address. Every other address is set to empty explicitly
        /// instead of being left at its default.
        /// </summary>
        protected static ClsControlPoint SceneControlPoint(
            string xTitle,
            string inputAddr)
        {
            // Every address is assigned, so the result does not depend on the defaults of
            // ClsControlPoint; only the three scheme properties keep those defaults here.
            var _ret = new ClsControlPoint();
            _ret.XType = ControlPoint_Types.SceneSwitchType;
            _ret.XTitle = xTitle;
            _ret.XSWAddr = inputAddr;
            _ret.XUpAddr = string.Empty;
            _ret.XDownAddr = string.Empty;
            _ret.XStopAddr = string.Empty;
            _ret.XStatusAddr = string.Empty;
            _ret.XEnBitAddr = string.Empty;
            _ret.XDnBitAddr = string.Empty;
            return _ret;
        }

        /// <summary>
        /// A toggle writes the input address and reads its state from outputAddr through
        /// XStatusAddr.
        /// </summary>
        protected static ClsControlPoint ToggleControlPoint(
            string xTitle,
            string inputAddr,
            string outputAddr)
        {
            var _ret = new ClsControlPoint();
            _ret.XType = ControlPoint_Types.ToggleSwitchType;
            _ret.XTitle = xTitle;
            _ret.XSWAddr = inputAddr;
            _ret.XUpAddr = string.Empty;
            _ret.XDownAddr = string.Empty;
            _ret.XStopAddr = string.Empty;
            // Apart from XType, the status address is the only field that separates a toggle from
            // a scene point. For example, ToggleControlPoint("Switch R0.0", "R0.0", "Q1.0") writes
            // R0.0 and reads Q1.0.
            _ret.XStatusAddr = outputAddr;
            _ret.XEnBitAddr = string.Empty;
            _ret.XDnBitAddr = string.Empty;
            return _ret;
        }

        /// <summary>
        /// A dimmer also carries an enable bit and a done bit on top of its input and status
        /// addresses.
        /// </summary>
        protected static ClsControlPoint SliderControlPoint(
            string xTitle,
            string inputAddr,
            string outputAddr,
            string enBitAddr,
            string dnBitAddr)
        {
            // The enable and done bit addresses are copied without checks. Config_Tester passes
            // Q3.LEN and R3.LDN for dimmer L.
            var _ret = new ClsControlPoint();
            _ret.XType = ControlPoint_Types.SlideDimmerType;
            _ret.XTitle = xTitle;
            _ret.XSWAddr = inputAddr;
            _ret.XUpAddr = string.Empty;
            _ret.XDownAddr = string.Empty;
            _ret.XStopAddr = string.Empty;
            _ret.XStatusAddr = outputAddr;
            _ret.XEnBitAddr = enBitAddr;
            _ret.XDnBitAddr = dnBitAddr;
            return _ret;
        }

        /// <summary>
        /// The three scheme arguments are stored as given and are not checked against any list
        /// here.
        /// </summary>
        protected static ClsControlPoint SwipePushButtonControlPoint(
            string xTitle,
            string inputAddr,
            string outputAddr,
            string imageName,
            string backgroundColor,
            string textColor)
        {
            // Sets the same fields as a toggle plus the three scheme strings, which no other
            // helper fills.
            return new ClsControlPoint()
            {
                XType = ControlPoint_Types.SwipePushButtonType,
                XTitle = xTitle,
                XSWAddr = inputAddr,
                XUpAddr = string.Empty,
                XDownAddr = string.Empty,
                XStopAddr = string.Empty,
                XStatusAddr = outputAddr,
                XEnBitAddr = string.Empty,
                XDnBitAddr = string.Empty,
                XImage_scheme = imageName,
                XBackgroundColor_scheme = backgroundColor,
                XTextColor_scheme = textColor
            };
        }

        /// <summary>
        /// Two pages of eight toggles. Inputs R0.0 to R0.15 map in order to outputs Q1.0 to Q1.7,
        /// then Q2.0 to Q2.7.
        /// </summary>
        public static ClsControlBook Config_All_Toggle()
        {
            // Page 1 takes inputs R0.0 to R0.7 and page 2 takes R0.8 to R0.15. The output index
            // restarts at 0 on page 2, so R0.8 maps to Q2.0, not Q1.8.
            var _ret = new ClsControlBook();
            _ret.XBookTitle = "Book 1";
            var _page1 = new ClsControlPage();
            _page1.XPageTitle = "Page 1";
            // Each title repeats its input address, so a point's label shows which input it
            // writes.
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.0", "R0.0", "Q1.0"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.1", "R0.1", "Q1.1"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.2", "R0.2", "Q1.2"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.3", "R0.3", "Q1.3"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.4", "R0.4", "Q1.4"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.5", "R0.5", "Q1.5"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.6", "R0.6", "Q1.6"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.7", "R0.7", "Q1.7"));
            var _page2 = new ClsControlPage();
            _page2.XPageTitle = "Page 2";
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.8", "R0.8", "Q2.0"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.9", "R0.9", "Q2.1"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.10", "R0.10", "Q2.2"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.11", "R0.11", "Q2.3"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.12", "R0.12", "Q2.4"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.13", "R0.13", "Q2.5"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.14", "R0.14", "Q2.6"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.15", "R0.15", "Q2.7"));
            // Pages are added only once they are filled, and in this order, so Page 1 is index 0
            // of XPages.
            _ret.XPages.Add(_page1);
            _ret.XPages.Add(_page2);
            return _ret;
        }

        /// <summary>
        /// Same 16 inputs as Config_All_Toggle, but as scene points with no status output.
        /// </summary>
        public static ClsControlBook Config_All_SceneSwitch()
        {
            // Titles and inputs match Config_All_Toggle one for one, so moving between the two
            // presets keeps every input at the same page and position.
            var _ret = new ClsControlBook();
            _ret.XBookTitle = "Book 1";
            var _page1 = new ClsControlPage();
            _page1.XPageTitle = "Page 1";
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.0", "R0.0"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.1", "R0.1"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.2", "R0.2"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.3", "R0.3"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.4", "R0.4"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.5", "R0.5"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.6", "R0.6"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.7", "R0.7"));
            var _page2 = new ClsControlPage();
            _page2.XPageTitle = "Page 2";
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.8", "R0.8"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.9", "R0.9"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.10", "R0.10"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.11", "R0.11"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.12", "R0.12"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.13", "R0.13"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.14", "R0.14"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Switch R0.15", "R0.15"));
            _ret.XPages.Add(_page1);
            _ret.XPages.Add(_page2);
            return _ret;
        }

        /// <summary>
        /// The first four points on page 1 are toggles with status. R0.4 to R0.7 are scene points,
        /// and page 2 is all toggles.
        /// </summary>
        public static ClsControlBook Config_Half_Toggle()
        {
            // Page 2 is built exactly as in Config_All_Toggle; only page 1 is split between the
            // two types.
            var _ret = new ClsControlBook();
            _ret.XBookTitle = "Book 1";
            var _page1 = new ClsControlPage();
            _page1.XPageTitle = "Page 1";
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.0", "R0.0", "Q1.0"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.1", "R0.1", "Q1.1"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.2", "R0.2", "Q1.2"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.3", "R0.3", "Q1.3"));
            // These four keep their usual titles, but SceneControlPoint gives them an empty status
            // address, so no point of this book reads Q1.4 to Q1.7.
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.4", "R0.4"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.5", "R0.5"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.6", "R0.6"));
            _page1.XControlPoints.Add(
                SceneControlPoint("Switch R0.7", "R0.7"));
            var _page2 = new ClsControlPage();
            _page2.XPageTitle = "Page 2";
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.8", "R0.8", "Q2.0"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.9", "R0.9", "Q2.1"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.10", "R0.10", "Q2.2"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.11", "R0.11", "Q2.3"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.12", "R0.12", "Q2.4"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.13", "R0.13", "Q2.5"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.14", "R0.14", "Q2.6"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Switch R0.15", "R0.15", "Q2.7"));
            _ret.XPages.Add(_page1);
            _ret.XPages.Add(_page2);
            return _ret;
        }

        /// <summary>
        /// Inputs R0.0 and R0.1 each drive four toggles here, each with a different status output.
        /// </summary>
        public static ClsControlBook Config_Tester()
        {
            // Each input appears four times. R0.0 is in the points for Q2.0, Q2.2, Q2.4 and Q2.6,
            // and R0.1 in those for Q2.1, Q2.3, Q2.5 and Q2.7. The titles carry both addresses to
            // tell them apart.
            var _ret = new ClsControlBook();
            _ret.XBookTitle = "Book 1";
            var _page1 = new ClsControlPage();
            _page1.XPageTitle = "Page 1";
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.0 Q2.0", "R0.0", "Q2.0"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.1 Q2.1", "R0.1", "Q2.1"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.0 Q2.2", "R0.0", "Q2.2"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.1 Q2.3", "R0.1", "Q2.3"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.0 Q2.4", "R0.0", "Q2.4"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.1 Q2.5", "R0.1", "Q2.5"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.0 Q2.6", "R0.0", "Q2.6"));
            _page1.XControlPoints.Add(
                ToggleControlPoint("Switch R0.1 Q2.7", "R0.1", "Q2.7"));
            // The on/off toggle reports status on the same address the slider below uses as its
            // enable bit.
            _page1.XControlPoints.Add(
                ToggleControlPoint("On/Off dimmer L", "R0.17", "Q3.LEN"));
            // Input and status addresses are in different areas (Q3.LB in, R3.LB status), unlike
            // the toggles above.
            _page1.XControlPoints.Add(
                SliderControlPoint("dimmer L","Q3.LB", "R3.LB", "Q3.LEN", "R3.LDN"));

            // The H pair repeats the L pattern with its own addresses: the toggle reads Q3.HEN,
            // the slider's enable bit. The H toggle takes input R0.16, while the L toggle takes
            // R0.17.
            _page1.XControlPoints.Add(
                ToggleControlPoint("On/Off dimmer H", "R0.16", "Q3.HEN"));
            _page1.XControlPoints.Add(
                SliderControlPoint("dimmer H", "Q3.HB", "R3.HB", "Q3.HEN", "R3.HDN"));
            _ret.XPages.Add(_page1);
            var _page2 = new ClsControlPage();
            _page2.XPageTitle = "Demo case";
            // Predefined pages hold no control points. Their content is chosen by the
            // XDP_predefine string.
            _page2.XPageType = PageTypeEnum.PredefinePage;
            // Config_DemoCase uses the same XDP_predefine value, "Demo Case", on its first page.
            _page2.XDP_predefine = "Demo Case";
            _ret.XPages.Add(_page2);

            return _ret;
        }


        /// <summary>
        /// Mixes predefined pages with a hand-mapped room page. Input and output addresses here do
        /// not follow the R0.n to Q1.n order.
        /// </summary>
        public static ClsControlBook Config_DemoCase()
        {
            // Page order is predefined, hand-mapped, predefined, so the "Hotel room" page is index
            // 1 of XPages.
            var _ret = new ClsControlBook();
            _ret.XBookTitle = "Demo case";

            var _page1 = new ClsControlPage();
            _page1.XPageTitle = "Demo case";
            _page1.XPageType = PageTypeEnum.PredefinePage;
            _page1.XDP_predefine = "Demo Case";
            _ret.XPages.Add(_page1);

            var _page2 = new ClsControlPage();
            _page2.XPageTitle = "Hotel room";
            // Outputs Q1.4 down to Q1.0 are each used once, in reverse of listing order. The
            // inputs are R0.1, R0.2, R0.4 to R0.6, R0.8 to R0.10 and R0.18.
            _page2.XControlPoints.Add(
                ToggleControlPoint("Downlight", "R0.2", "Q1.4"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Bathroom light", "R0.1", "Q1.3"));
            // This toggle reads its status from the H dimmer's done-bit address.
            _page2.XControlPoints.Add(
                ToggleControlPoint(
                    "Right hand bed side dimmer", "R0.18", "R3.HDN"));
            // The three scene points take consecutive inputs R0.8 to R0.10 and, like every scene
            // point, have no status address.
            _page2.XControlPoints.Add(
                SceneControlPoint("Master On/Off", "R0.8"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Reading Scene", "R0.9"));
            _page2.XControlPoints.Add(
                SceneControlPoint("Night Scene", "R0.10"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("Bell Switch", "R0.4", "Q1.2"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("MUR Switch", "R0.5", "Q1.1"));
            _page2.XControlPoints.Add(
                ToggleControlPoint("DND Switch", "R0.6", "Q1.0"));
            _ret.XPages.Add(_page2);

            // Differs from the first predefined page only in its title and its XDP_predefine
            // value.
            var _page3 = new ClsControlPage();
            _page3.XPageTitle = "diagnostic";
            _page3.XPageType = PageTypeEnum.PredefinePage;
            _page3.XDP_predefine = "diagnostic";
            _ret.XPages.Add(_page3);

            return _ret;
        }

        /// <summary>
        /// A single predefined page. Config_valviVelProject builds the same project as a grid of
        /// push buttons.
        /// </summary>
        public static ClsControlBook Config_valviVelProject_old()
        {
            // Only the book title and its single page are set, so XBookType keeps its default,
            // unlike in Config_valviVelProject.
            var _ret = new ClsControlBook();
            _ret.XBookTitle = "Valvivel project";

            var _page1 = new ClsControlPage();
            _page1.XPageTitle = "Valvivel project";
            _page1.XPageType = PageTypeEnum.PredefinePage;
            _page1.XDP_predefine = "Valvivel";
            _ret.XPages.Add(_page1);

            return _ret;
        }

        /// <summary>
        /// Builds one grid page of swipe push buttons, eight lights and a master. Each button has
        /// an image, background and text color scheme given by name.
        /// </summary>
        public static ClsControlBook Config_valviVelProject()
        {
            var _ret = new ClsControlBook();
            // The book title "valvivel_project" and the page title "ValviVel project" below are
            // different strings.
            _ret.XBookTitle = "valvivel_project";
            // Book type and page type both differ from the other presets, so the layout of this
            // book depends on them.
            _ret.XBookType = ControlBookTypeEnum.CanTitleOnlyType;

            var _page1 = new ClsControlPage();
            // GridViewPage is used by no other preset, and this page sets no XDP_predefine.
            _page1.XPageType = PageTypeEnum.GridViewPage;
            _page1.XPageTitle = "ValviVel project";

            // Every light uses the image "bulb_yellow" with a light_gray background and black
            // text; only Master uses "square_red".
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 0", inputAddr: "R0.0", outputAddr: "Q1.0",
                    imageName: "bulb_yellow", 
                    backgroundColor: "light_gray",
                    textColor: "black"));

            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 1", inputAddr: "R0.1", outputAddr: "Q1.1",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));

            // Input and output are the same address, so this button reports the state of its own
            // input.
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Master", inputAddr: "R0.2", outputAddr: "R0.2",
                    imageName: "square_red",
                    backgroundColor: "light_gray",
                    textColor: "black"));

            // Inputs skip R0.3, R0.6, R0.7, R0.10 and R0.11, while outputs still run Q1.2 to Q1.7
            // in order.
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 2", inputAddr: "R0.4", outputAddr: "Q1.2",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 3", inputAddr: "R0.5", outputAddr: "Q1.3",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));

            // Light inputs come in pairs starting at every fourth index: R0.0 and R0.1, R0.4 and
            // R0.5, R0.8 and R0.9, R0.12 and R0.13.
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 4", inputAddr: "R0.8", outputAddr: "Q1.4",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 5", inputAddr: "R0.9", outputAddr: "Q1.5",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));

            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 6", inputAddr: "R0.12", outputAddr: "Q1.6",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));
            // These input and output pairs are the same as the light buttons in
            // RoomDP_valviVelPage_Old, ending with R0.13 to Q1.7 in both.
            _page1.XControlPoints.Add(
                SwipePushButtonControlPoint(
                    xTitle: "Light 7", inputAddr: "R0.13", outputAddr: "Q1.7",
                    imageName: "bulb_yellow",
                    backgroundColor: "light_gray",
                    textColor: "black"));

            // The single page is added only after all nine points are in it.
            _ret.XPages.Add(_page1);

            return _ret;
        }
    }
}
