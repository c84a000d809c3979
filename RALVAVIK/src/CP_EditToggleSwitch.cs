/*
 * Builds a modal form for editing an existing toggle switch control point. It has a title entry, a
 * SwitchControl picker for the switch address and a SwitchStatus picker for the status address,
 * each starting from the point's current value. OK checks all three, writes them into the same
 * object, tells the cell, saves through Mainz and closes the modal. Cancel closes the modal and
 * writes nothing.
 */
using System;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_EditToggleSwitch : ContentPage
    {
        public CP_EditToggleSwitch(Mainz xMainz, IRoomVW xView)
        {
            // Throws InvalidCastException unless the view is a ToggleSwitchCell. The control point
            // is edited in place.
            ClsControlPoint _cp = ((ToggleSwitchCell)xView).XControlPoint;
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Edit toggle switch", FontSize = 30 });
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
            var _inputAddr = new SwitchControl("Enter toggle switch");
            _inputAddr.SelectedItem = _cp.XSWAddr;
            sl.Children.Add(_inputAddr);
            var _outputAddr = new SwitchStatus("Enter status address");
            _outputAddr.SelectedItem = _cp.XStatusAddr;
            sl.Children.Add(_outputAddr);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // All four checks run before the return, so each empty input shows its own message
                // together with the others.
                bool _missingInput = false;
                if (_titleCell.Text == null) { _titleCell.Text = "is null"; _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No switch selected!"; _missingInput = true; }
                if (_outputAddr.SelectedItem == null) { _outputAddr.Title = "No output selected!"; _missingInput = true; }
                if (_missingInput) return;
                // Fields are written only after every check has passed, so a rejected OK leaves
                // the control point unchanged.
                _cp.XTitle = _titleCell.Text;
                _cp.XSWAddr = _inputAddr.SelectedItem.ToString();
                _cp.XStatusAddr = _outputAddr.SelectedItem.ToString();
                ((ToggleSwitchCell)xView).XControlPoint_updated();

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
