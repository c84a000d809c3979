/*
 * Builds a modal form that adds a new standard page, with a title entry. OK checks the title,
 * creates a RoomPM of type StdPage, appends it to the rooms collection held by Mainz, saves and
 * closes the modal. Cancel closes the modal and adds nothing.
 */
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_NewPage : ContentPage
    {
        public CP_NewPage(Mainz xMainz)
        {
            StackLayout sl = new StackLayout();
            Content = sl;
            sl.Padding = 10;
            sl.Children.Add(new Label { Text = "Add new page", FontSize = 30 });
            sl.Children.Add(new Label { Text = "" });
            TableView _tv = new TableView();
            _tv.Intent = TableIntent.Settings;
            var _tableSection = new TableSection();
            _tv.Root = new TableRoot();
            _tv.Root.Add(_tableSection);
            // The entry starts with "Title" filled in, so pressing OK without typing creates a
            // page with that title.
            EntryCell _titleCell = new EntryCell
            {
                Label = "Title: ",
                Placeholder = "<title>",
                Text = "Title"
            };
            _tableSection.Add(_titleCell);
            sl.Children.Add(_tv);
            var _xOK = new Button { Text = "OK" };
            _xOK.Clicked += async (ss, ee) =>
            {
                // A failed check writes a message into the entry and returns at once, so no page
                // is added and nothing is saved.
                if (_titleCell.Text == null) { _titleCell.Text = "no title"; return; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; return; }
                // The new page receives the same rooms collection it is then added to, and it is
                // added before the save.
                RoomPM _pm = new RoomPM(xMainz.XroomsPM, NSControlPoint.PageTypeEnum.StdPage , _titleCell.Text);
                xMainz.XroomsPM.Add(_pm);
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
