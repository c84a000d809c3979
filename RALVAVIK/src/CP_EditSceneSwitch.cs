/*
 * Builds a modal form for editing an existing scene switch control point, with a title entry and a
 * SwitchControl picker that both start from the point's current values. OK checks the inputs,
 * writes the title and switch address back into the same object, tells the cell, saves through
 * Mainz and closes the modal. Cancel closes the modal and writes nothing.
 */
using System;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_EditSceneSwitch : ContentPage
    {
        public CP_EditSceneSwitch(Mainz xMainz, IRoomVW xView)
        {
            // Throws InvalidCastException unless the view is a SceneSwitchCell. Edits change this
            // control point in place.
            ClsControlPoint _cp = ((SceneSwitchCell)xView).XControlPoint;
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Edit scene switch", FontSize = 30 });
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
            var _inputAddr = new SwitchControl("Enter scene switch");
            _inputAddr.SelectedItem = _cp.XSWAddr;
            sl.Children.Add(_inputAddr);
            
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // The checks collect their results before the single return, so the title message
                // and the picker message can both appear together.
                bool _missingInput = false;
                if (_titleCell.Text == null) { _titleCell.Text = "is null"; _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No switch selected!"; _missingInput = true; }
                
                if (_missingInput) return;
                _cp.XTitle = _titleCell.Text;
                // Only the string form of the picked item is stored. A scene switch gets no
                // status, enable or done address from this form.
                _cp.XSWAddr = _inputAddr.SelectedItem.ToString();
                ((SceneSwitchCell)xView).XControlPoint_updated();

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
