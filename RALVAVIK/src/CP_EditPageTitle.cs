/*
 * Builds a modal form that renames a page from a single title entry, which starts with the current
 * RoomDP title. OK checks the entry, copies it to both the RoomDP and its XroomPM, saves through
 * Mainz and closes the modal. Cancel closes the modal and changes nothing.
 */
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_EditPageTitle : ContentPage
    {
        public CP_EditPageTitle(Mainz xMainz, RoomDP xDp)
        {
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Edit page title", FontSize = 30 });
            sl.Children.Add(new Label { Text = "" });
            TableView _tv = new TableView();
            _tv.Intent = TableIntent.Settings;
            var _tableSection = new TableSection();
            _tv.Root = new TableRoot();
            _tv.Root.Add(_tableSection);
            EntryCell _titleCell = new EntryCell
            {
                Label = "Title: ",
                Placeholder = xDp.Title,
                Text = xDp.Title
            };
            _tableSection.Add(_titleCell);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // Each failed check writes a message into the entry and returns at once, so no
                // title is changed and nothing is saved.
                if (_titleCell.Text == null) { _titleCell.Text = "no title"; return; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; return; }
                // Both objects get the title so that they agree before the configuration is saved.
                xDp.Title = _titleCell.Text;
                xDp.XroomPM.Title = _titleCell.Text;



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
