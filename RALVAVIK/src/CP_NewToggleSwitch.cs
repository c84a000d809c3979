/*
 * Builds a modal form that adds a toggle switch to a room, using a blank title entry, a
 * SwitchControl picker for the switch address and a SwitchStatus picker for the status address. OK
 * checks all three, creates a control point of ToggleSwitchType holding them, wraps it in a
 * ToggleSwitchCell, adds the cell to the room's page model, saves through Mainz and closes the
 * modal. Cancel closes the modal and creates nothing.
 */
using System;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_NewToggleSwitch : ContentPage
    {
        public CP_NewToggleSwitch(Mainz xMainz, RoomDP xRoomDP)
        {
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Add new toggle switch", FontSize = 30 });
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
            var _inputAddr = new SwitchControl("Enter toggle switch");
            var _outputAddr = new SwitchStatus("Enter status address");
            
            sl.Children.Add(_inputAddr);
            sl.Children.Add(_outputAddr);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // All four checks run before the return, so each empty input shows its message at
                // once and no control point is built.
                bool _missingInput = false;
                if (_titleCell.Text == null) { _titleCell.Text = "is null";  _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No switch selected!"; _missingInput = true; }
                if (_outputAddr.SelectedItem == null) { _outputAddr.Title = "No output selected!"; _missingInput = true; }
                if (_missingInput) return;
                // Both addresses are taken as the string forms of the two independent picker
                // selections.
                ClsControlPoint cp = new ClsControlPoint
                {
                    XType = ControlPoint_Types.ToggleSwitchType,
                    XTitle = _titleCell.Text,
                    XSWAddr = _inputAddr.SelectedItem.ToString(),
                    XStatusAddr = _outputAddr.SelectedItem.ToString()
                };

                // The cell is built with the room's page model and added to it before the save, so
                // the new toggle switch is part of the saved configuration.
                IRoomVW vs = new ToggleSwitchCell(cp, xRoomDP.XroomPM);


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
