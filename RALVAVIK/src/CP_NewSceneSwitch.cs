/*
 * Builds a modal form that adds a scene switch to a room, using a blank title entry and a
 * SwitchControl picker. OK checks both inputs, creates a control point of SceneSwitchType from
 * them, wraps it in a SceneSwitchCell, adds the cell to the room's page model, saves through Mainz
 * and closes the modal. Cancel closes the modal and creates nothing.
 */
using System;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_NewSceneSwitch : ContentPage
    {
        public CP_NewSceneSwitch(Mainz xMainz, RoomDP xRoomDP)
        {
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Add new scene switch", FontSize = 30 });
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
            var _inputAddr = new SwitchControl("Enter scene switch");

            sl.Children.Add(_inputAddr);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // The checks collect their results before the single return, so the title message
                // and the picker message can both appear, and no control point is built.
                bool _missingInput = false;
                if (_titleCell.Text == null) { _titleCell.Text = "is null"; _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No switch selected!"; _missingInput = true; }
                if (_missingInput) return;
                ClsControlPoint cp = new ClsControlPoint();
                cp.XType = ControlPoint_Types.SceneSwitchType;
                cp.XTitle = _titleCell.Text;
                // Only the string form of the picked switch is stored. A scene switch gets no
                // status, enable or done address here.
                cp.XSWAddr = _inputAddr.SelectedItem.ToString();
                

                // The cell is built with the room's page model and added to it before the save, so
                // the new point is part of the saved configuration.
                IRoomVW vs = new SceneSwitchCell(cp, xRoomDP.XroomPM);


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
