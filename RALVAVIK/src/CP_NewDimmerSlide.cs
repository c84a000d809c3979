/*
 * Builds a modal form that adds a dimmer slide to a room, using a blank title entry and a
 * DimmerControl picker. OK checks both inputs and creates a control point of SlideDimmerType from
 * them. It fills in the companion addresses for the two known dimmer addresses, wraps the point in
 * a SliderCell, adds that cell to the room's page model, saves through Mainz and closes the modal.
 * Cancel closes the modal and creates nothing.
 */
using System;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_NewDimmerSlide : ContentPage
    {
        public CP_NewDimmerSlide(Mainz xMainz, RoomDP xRoomDP)
        {
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Add new dimmer slide", FontSize = 30 });
            sl.Children.Add(new Label { Text = "" });
            TableView _tv = new TableView();
            _tv.Intent = TableIntent.Settings;
            var _tableSection = new TableSection();
            _tv.Root = new TableRoot();
            _tv.Root.Add(_tableSection);
            EntryCell _titleCell = new EntryCell
            {
                Label = "Title: ",
                Placeholder = "<title>"
            };
            _tableSection.Add(_titleCell);
            var _inputAddr = new DimmerControl("Enter dimmer slide");
            sl.Children.Add(_inputAddr);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // The checks collect their results before the single return, so several missing
                // inputs are reported at once and no control point is built.
                bool _missingInput = false;
                if (_titleCell.Text == null) { _titleCell.Text = "is null"; _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No dimmer selected!"; _missingInput = true; }
                if (_missingInput) return;
                ClsControlPoint cp = new ClsControlPoint();
                cp.XType = ControlPoint_Types.SlideDimmerType;
                cp.XTitle = _titleCell.Text;
                cp.XSWAddr = _inputAddr.SelectedItem.ToString();
                // Picking "Q3.LB", for example, gives status "R3.LB", enable "Q3.LEN" and done
                // "R3.LDN". Any other address leaves these three fields with whatever the new
                // ClsControlPoint starts with.
                switch (cp.XSWAddr)
                {
                    case "Q3.HB":
                        cp.XStatusAddr = "R3.HB";
                        cp.XEnBitAddr = "Q3.HEN";
                        cp.XDnBitAddr = "R3.HDN";
                        break;
                    case "Q3.LB":
                        cp.XStatusAddr = "R3.LB";
                        cp.XEnBitAddr = "Q3.LEN";
                        cp.XDnBitAddr = "R3.LDN";
                        break;
                }
                
                // The cell is built with the room's page model and then added to that same model
                // before the save, so the new point is part of what gets saved.
                IRoomVW vs = new SliderCell(cp, xRoomDP.XroomPM);


                xRoomDP.XroomPM.Add(vs);

                await xMainz.XSave_RoomsPM_into_Config();

                await Navigation.PopModalAsync();
                xMainz.XrootPage.Set_homepage();
            };
            sl.Children.Add(_xOK);
            var _xcancel = new Button { Text = "Cancel" };
            _xcancel.Clicked += async (ss, ee) =>
            {

                await Navigation.PopModalAsync();
            };
            sl.Children.Add(_xcancel);
        }
    }
}
