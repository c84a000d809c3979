/*
 * Builds the carousel of room pages from the rooms model. RoomsDP walks the RoomsPM list in order
 * and creates at most one child page per room. StdPage and GridViewPage rooms become a RoomDP, and
 * the rest are matched by their predefined page name to a fixed set of special pages. RoomDP turns
 * a room's views into either a settings-style table of cells or a star-sized grid of swipe
 * buttons, casting each view to the control type that layout expects. The carousel title tracks
 * the current page as "Page n/total".
 */
using System;
using System.Linq;
using Xamarin.Forms;
using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    public class RoomDP : ContentPage, IRoomDP
    {
        #region public 
        public RoomPM XroomPM { get { return _pm; } }
        public RoomsDP XroomsDP { get { return _roomsDP; } }
        /// <summary>
        /// This is the position among the carousel children. It can differ from the room's Indx in
        /// RoomsPM when earlier rooms produce no page.
        /// </summary>
        public int Indx { get { return _roomsDP.Children.IndexOf(this); } }
        #endregion

        #region private 
        private RoomPM _pm;
        private RoomsDP _roomsDP;
        #endregion

        public RoomDP(RoomsDP roomsDP, RoomPM roomPM)
        {
            _roomsDP = roomsDP;
            _pm = roomPM;
            Title = _pm.Title;

            var l = _pm;
            switch (_pm.PageType)
            {
                case PageTypeEnum.StdPage:
                    var tblv = new TableView()
                    {
                        Intent = TableIntent.Settings,
                        Root = new TableRoot(),
                    };
                    var section = new TableSection(_pm.Title);
                    tblv.Root.Add(section);

                    // Each view must really be the cell class its type names, or the cast throws
                    // InvalidCastException. Any other type throws and stops the page build.
                    for (var j = 0; j < l.Count; j++)
                    {
                        switch (l.ElementAt(j).XControlPoint.XType)
                        {
                            case ControlPoint_Types.SlideDimmerType:
                                section.Add((SliderCell)l.ElementAt(j));
                                break;
                            case ControlPoint_Types.ToggleSwitchType:
                                section.Add((ToggleSwitchCell)l.ElementAt(j));
                                break;
                            case ControlPoint_Types.SceneSwitchType:
                                section.Add((SceneSwitchCell)l.ElementAt(j));
                                break;
                            default:
                                throw new Exception("not yet implemented");
                        }
                    }
                    Content = tblv;
                    break;
                case PageTypeEnum.GridViewPage:
                case PageTypeEnum.GridViewPage_sp:
                    // Row and column counts come from shared settings, so every grid page has the
                    // same layout, with each row and column getting an equal star share.
                    int rowCount, colCount;
                    rowCount = XroomsDP.XMainz.XInfo.Grid_rowCount;
                    colCount = XroomsDP.XMainz.XInfo.Grid_colCount;

                    var mainGrid = new Grid();
                    for (int r = 0; r < rowCount; r++)
                        mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    for (int c = 0; c < colCount; c++)
                        mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // roomname title
                    var roomTitle = new Label
                    {
                        Text = _pm.Title,
                        FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                    };
                    // The title takes row 0 and spans two columns, so items start at row 1.
                    mainGrid.Children.Add(roomTitle, 0, 0);
                    Grid.SetColumnSpan(roomTitle, 2);

                    for (var j = 0; j < l.Count; j++)
                    {
                        // Both grid types place views the same way, and every view must be a
                        // SwipePushButton. Its SwipeView, not the button itself, is added to the
                        // grid.
                        switch (_pm.PageType)
                        {
                            case PageTypeEnum.GridViewPage_sp:
                                // Items fill left to right, then down: with 3 columns, item 4 goes
                                // to column 1, row 2. A column count of 0 makes j % colCount throw
                                // DivideByZeroException.
                                mainGrid.Children.Add(((SwipePushButton)l[j]).XSwipeView, j % colCount, j / colCount + 1);
                                break;
                            case PageTypeEnum.GridViewPage:
                                mainGrid.Children.Add(((SwipePushButton)l[j]).XSwipeView, j % colCount, j / colCount + 1);
                                break;
                        }
                    }

                    Content = new ScrollView
                    {
                        Content = mainGrid
                    };
                    break;
            }
        }
    }

    public class RoomsDP : CarouselPage
    {
        #region private 
        private Mainz _mainz;
        #endregion

        #region public 
        public Mainz XMainz { get { return _mainz; } }
        public RoomsPM XroomsPM { get { return _mainz.XroomsPM; } }
        public RootPage XrootPage { get { return _mainz.XrootPage; } }
        public string XPageNumberInTitle { get; set; }
        
        #endregion
        public RoomsDP(string title, Mainz xMainz)
        {
            Title = title;
            _mainz = xMainz;


            // enumerate RoomsPM, build ui elements and add them into Content Page.
            var _roomsPM = _mainz.XroomsPM;
            for (int i = 0; i < _roomsPM.Count; i++)
            {
                // GridViewPage_sp rooms fail this test, so like any other page type they go
                // through the predefined-name switch below.
                if (_roomsPM.ElementAt(i).PageType == PageTypeEnum.StdPage || _roomsPM.ElementAt(i).PageType == PageTypeEnum.GridViewPage)
                {
                    Children.Add(new RoomDP(this, _roomsPM.ElementAt(i)));
                }
                else
                {
                    // Names are matched after lowercasing. A name that fits no case, including the
                    // empty default set by RoomPM, adds no page.
                    switch (_roomsPM.ElementAt(i).PredefinePageName.ToLower())
                    {
                        case "demo case":
                            Children.Add(new RoomDP_TestHomePage(this, _roomsPM.ElementAt(i)));
                            break;
                        case "valvivel":
                            Children.Add(new RoomDP_valviVelPage_Old(this, _roomsPM.ElementAt(i)));
                            break;
                        case "diagnostic":
                            Children.Add(new RoomDP_Diag(this, _roomsPM.ElementAt(i)));
                            break;
                    }
                }
            }
            UpdateTitle();
        }
        #region private
        private void UpdateTitle()
        {
            // Example: the second of five pages gives "Page 2/5". IndexOf returns -1 when
            // CurrentPage is not a child, as with no children, which yields "Page 0/0".
            var i = Children.IndexOf(CurrentPage);
            Title = "Page " + (i + 1).ToString() + "/" + Children.Count.ToString();
            XPageNumberInTitle = Title;
        }
        #endregion
        #region ovverride 
        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // This runs after the base handler, so the title follows every page change.
            UpdateTitle();
        }
        #endregion
    }
}
