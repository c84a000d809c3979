/*
 * Builds a modal form for editing an existing dimmer slide control point, with a title entry and a
 * DimmerControl picker that both start from that point's current values. OK checks the inputs and
 * writes them back into the same control point object. It then fills in the three companion
 * addresses for the two known dimmer addresses, tells the cell about the change, saves the room
 * configuration through Mainz and closes the modal. Cancel closes the modal without writing
 * anything.
 */
using System;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_EditDimmerSlide : ContentPage
    {
        public CP_EditDimmerSlide(Mainz xMainz, IRoomVW xView)
        {
            // Throws InvalidCastException unless the view is a SliderCell. Every edit below
            // changes this control point object in place rather than a copy made here.
            ClsControlPoint _cp = ((SliderCell)xView).XControlPoint;
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Edit dimmer slide", FontSize = 30 });
            sl.Children.Add(new Label { Text = "" });
            TableView _tv = new TableView();
            _tv.Intent = TableIntent.Settings;
            var _tableSection = new TableSection();
            _tv.Root = new TableRoot();
            _tv.Root.Add(_tableSection);
            EntryCell _titleCell = new EntryCell
            {
                Label = "Title: ",
                Placeholder = _cp.XTitle,
                Text = _cp.XTitle
            };
            _tableSection.Add(_titleCell);
            var _inputAddr = new DimmerControl("Enter dimmmer slide");
            _inputAddr.SelectedItem = _cp.XSWAddr;
            sl.Children.Add(_inputAddr);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // All three checks run before the return, so each missing input shows its message
                // at the same time. A null title becomes "is null", which then passes the blank
                // check on the next line.
                bool _missingInput = false;
                if (_titleCell.Text == null) { _titleCell.Text = "is null"; _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No dimmer selected!"; _missingInput = true; }

                if (_missingInput) return;
                _cp.XTitle = _titleCell.Text;
                _cp.XSWAddr = _inputAddr.SelectedItem.ToString();
                // Each of the two known addresses sets matching status, enable and done addresses;
                // for example, "Q3.HB" gives "R3.HB", "Q3.HEN" and "R3.HDN". Any other address
                // leaves those three fields as they were.
                switch (_cp.XSWAddr)
                {
                    case "Q3.HB":
                        _cp.XStatusAddr = "R3.HB";
                        _cp.XEnBitAddr = "Q3.HEN";
                        _cp.XDnBitAddr = "R3.HDN";
                        break;
                    case "Q3.LB":
                        _cp.XStatusAddr = "R3.LB";
                        _cp.XEnBitAddr = "Q3.LEN";
                        _cp.XDnBitAddr = "R3.LDN";
                        break;
                }
                ((SliderCell)xView).XControlPoint_updated();
                // The save runs after the fields are written and the cell is notified, so the
                // stored configuration holds the new title and addresses.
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
