/*
 * Shows a modal page where the user picks a predefined page from a PredefinedPagePicker. OK turns
 * the choice into a new RoomPM, appends it to xMainz.XroomsPM, saves the rooms to config, closes
 * the modal and then rebuilds the home page. Cancel only closes the modal and changes nothing.
 */
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class CP_SelectPrddefinedPage : ContentPage
    {
        public CP_SelectPrddefinedPage(Mainz xMainz)
        {
            StackLayout stackLayout_de = new StackLayout() { Padding = 10 };
            stackLayout_de.Children.Add(new Label() { Text = "Select predefined page", FontSize = 30 });
            // An empty label used as vertical space under the heading.
            stackLayout_de.Children.Add(new Label() { Text = "" });

            TableView tableView = new TableView() { Intent = TableIntent.Settings };
            TableSection tableSection = new TableSection();
            tableView.Root = new TableRoot
            {
                tableSection,
            };
            stackLayout_de.Children.Add(tableView);

            var _inputPages = new PredefinedPagePicker("Select a page");
            stackLayout_de.Children.Add(_inputPages);


            Button OK_button = new Button()
            {
                Text = "OK"
               ,
            };
            OK_button.Clicked += async (ss, ee) => {
                // The picker's selected item names the new page; OK before a choice does nothing.
                if (_inputPages.SelectedItem == null) return;
                // The selected item's text is passed to the constructor as the page title, and the
                // next line also stores it as PredefinePageName.
                RoomPM _pm = new RoomPM(xMainz.XroomsPM, NSControlPoint.PageTypeEnum.PredefinePage, _inputPages.SelectedItem.ToString());
                _pm.PredefinePageName = _inputPages.SelectedItem.ToString();
                // Order matters: the new RoomPM is added before saving, and the modal is popped
                // before Set_homepage, so the rebuilt home page includes the new room.
                xMainz.XroomsPM.Add(_pm);
                await xMainz.XSave_RoomsPM_into_Config();
                await Navigation.PopModalAsync();
                xMainz.XrootPage.Set_homepage();
            };
            stackLayout_de.Children.Add(OK_button);

            Button Cancel_button = new Button()
            {
                Text = "Cancel"
               ,
            };
            Cancel_button.Clicked += async (ss, ee) => {
                await Navigation.PopModalAsync();
            };
            stackLayout_de.Children.Add(Cancel_button);


            Content = stackLayout_de;
        }
    }
}
