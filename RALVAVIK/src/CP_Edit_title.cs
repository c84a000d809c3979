/*
 * Modal page that edits the title of the control point behind a swipe button. The entry starts
 * filled with the current title. OK validates it, stores it on the control point, tells the button
 * to refresh, saves the rooms into the configuration, closes the modal and returns the root page
 * to its home page, in that order. Cancel only closes the modal and leaves the control point
 * untouched.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RALVAVIK.NSControlPoint;
using RALVAVIK.Lib3.ViewModel;
using Xamarin.Essentials;
using Newtonsoft.Json;
using RALVAVIK.Lib.Tools;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.FileSys;
using RALVAVIK.Lib.Comm;

namespace RALVAVIK
{
    public class CP_Edit_title : ContentPage
    {
        public CP_Edit_title(Mainz xMainz, IRoomVW xView)
        {
            // The cast assumes the view passed in is a SwipePushButton; any other IRoomVW throws
            // InvalidCastException here, before the page is built.
            SwipePushButton _swipePushButton = (SwipePushButton)xView;
            ClsControlPoint _cp = _swipePushButton.XControlPoint;

            StackLayout stackLayout = new StackLayout();
            Content = stackLayout;
            stackLayout.Padding = 10;

            // title
            stackLayout.Children.Add(new Label { Text = "Edit title", FontSize = 30, });

            // more space
            stackLayout.Children.Add(new Label { Text = "" });

            // entry
            TableView tableView = new TableView { Intent = TableIntent.Settings };
            TableSection tableSection = new TableSection();
            tableView.Root = new TableRoot();
            tableView.Root.Add(tableSection);
            EntryCell _titleCell = new EntryCell { Label = "Title: ", Placeholder = _cp.XTitle, Text = _cp.XTitle };
            tableSection.Add(_titleCell);
            stackLayout.Children.Add(tableView);


            CmdButton cmdButton_changeImage = new CmdButton { Text = "change image" };
            cmdButton_changeImage.Clicked += async (ss, ee) =>
            {
                // push
                RootPage _rootPage = xMainz.XrootPage;
                await _rootPage.Navigation.PushModalAsync(new CP_Select_image(_rootPage.XMainz, xView));
            };
            stackLayout.Children.Add(cmdButton_changeImage);


            // OK button
            Button okButton = new Button { Text = "OK" };
            okButton.Clicked += async (ss, ee) =>
            {
                bool _missingInput = false;
                // Invalid input is reported by overwriting the entry text and returning without
                // saving. A null text becomes "is null", which is not blank, so only one message
                // is shown.
                if (_titleCell.Text == null) { _titleCell.Text = "is null"; _missingInput = true; }
                if (_titleCell.Text.Trim().Length == 0) { _titleCell.Text = "Is Blank"; _missingInput = true; }
                if (_missingInput) return;



                // save
                _cp.XTitle = _titleCell.Text;
                _swipePushButton.XControlPoint_updated();
                // The save is awaited before the modal is popped, so the new title is stored
                // before the page goes away and the home page is reset.
                await xMainz.XSave_RoomsPM_into_Config();

                await Navigation.PopModalAsync();

                xMainz.XrootPage.Set_homepage();
            };
            stackLayout.Children.Add(okButton);


            // cancel button
            Button cancelButton = new Button { Text = "Cancel" };
            cancelButton.Clicked += async (ss, ee) =>
            {
                await Navigation.PopModalAsync();

            };
            stackLayout.Children.Add(cancelButton);
        }
    }
}
