/*
 * A modal page for reordering one view inside a room. It lists every view by its XDiag text plus a
 * final "<at the end>" row. On OK it removes the view at the source position and reinserts it at
 * the chosen row, then saves the rooms configuration and rebuilds the home page at this room. OK
 * and Cancel both close the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    public class MoveView : ContentPage
    {
        public MoveView(RootPage xRootPage, RoomPM xPM, int xSrcPos)
        {
            Title = xPM.Title;

            {
                var listView = new ListView();
                var listItem = new List<string>();
                // Row i matches view i, so a row's index doubles as the target position, and the
                // extra row has index Count.
                for (int i = 0; i < xPM.Count; i++)
                    listItem.Add(xPM.ElementAt(i).XDiag);

                listItem.Add("<at the end>");

                listView.ItemsSource = listItem;
                var btnAccept = new Button
                {
                    Text = "OK",
                };
                btnAccept.Clicked += async (ss, ee) =>
                {
                    if (listView.SelectedItem == null)
                    {
                        await DisplayAlert("info", "no item has been selected\nSkip..", null, "OK");
                        // do nothing
                    }
                    else
                    {
                        var slctText = (string)listView.SelectedItem;
                        // IndexOf returns the first match, so when two views share the same XDiag
                        // text the first of them is taken as the target.
                        var _index = listItem.IndexOf(slctText);

                        // swape
                        var _view = xPM.ElementAt(xSrcPos);
                        // Example: a room with 3 views shows 4 rows. Picking "<at the end>" gives
                        // index 3, equal to Count, so the view is removed and appended. Picking
                        // row 0 with source 2 removes index 2 and inserts at 0.
                        if (_index == xPM.Count)
                        {
                            xPM.RemoveAt(xSrcPos); // delete first 
                            xPM.Add(_view); // re insert at the end, no worry about last position
                        }
                        else
                        {
                            xPM.RemoveAt(xSrcPos);
                            xPM.Insert(_index, _view);
                        }

                        await xRootPage.XMainz.XSave_RoomsPM_into_Config(); // push it.
                        xRootPage.Set_homepage(xPM.Indx);
                    }
                    // This runs on both branches, so OK with no selection also closes the page
                    // once the alert is dismissed.
                    await Navigation.PopModalAsync();
                };
                var btnReject = new Button
                {
                    Text = "Cancel",
                };
                btnReject.Clicked += async (ss, ee) =>
                {
                    await Navigation.PopModalAsync();
                };

                var layout = new StackLayout();
                Content = layout;
                layout.Padding = 10;
                {
                    layout.Children.Add(new Label { Text = "Select a target", FontSize = 30 });
                    layout.Children.Add(new Label { Text = "" });
                    {
                        layout.Children.Add(listView);
                    }
                    layout.Children.Add(btnAccept);
                    layout.Children.Add(btnReject);
                }
                Content = layout;
            }
        }
    }
}
