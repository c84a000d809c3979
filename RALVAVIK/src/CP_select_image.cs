/*
 * Modal page listing the images from the rooms' Image_dicts, each row showing the image entry
 * keyed 1 next to the dictionary key. OK looks up the selected row's image name, shows it with its
 * index in an alert and closes the modal. With nothing selected, it shows a notice and closes
 * anyway. Cancel just closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using RALVAVIK.Lib.FileSys;
using RALVAVIK.Lib.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RALVAVIK.NSControlPoint;
using Xamarin.Essentials;

namespace RALVAVIK
{
    public class CP_select_image : ContentPage
    {
        public CP_select_image(Mainz xMainz, IRoomVW xView)
        {
            ListView listView = new ListView();
            List<ViewCell> listItem = new List<ViewCell>();

            // Sized to the dictionary count and filled in the same loop as listItem, so position i
            // of both refers to the same dictionary entry.
            String[] imageNameArray = new string[xMainz.XroomsPM.Image_dicts.Count];
            int listCounter = 0;

            foreach (KeyValuePair<string, Dictionary<int, string>> kvp in xMainz.XroomsPM.Image_dicts)

            {
                StackLayout rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                // row image icon
                rowLayout.Children.Add(new Image { Source = kvp.Value[1], HorizontalOptions = LayoutOptions.Start });

                // row label
                rowLayout.Children.Add(new Label { Text = kvp.Key, HorizontalOptions = LayoutOptions.Center });

                // add this stack into a listview
                listItem.Add(new ViewCell { View = rowLayout });


                imageNameArray[listCounter] = kvp.Key;
                listCounter++;

            }

            // Each row shows the view of its item's cell; the items stay the cells, so the
            // selected item is one of listItem.
            listView.ItemTemplate = new DataTemplate(() =>
            {
                // Each generated row copies the View of the ViewCell it is bound to. The list
                // therefore shows the prebuilt rows, while SelectedItem stays the original
                // ViewCell from listItem.
                ViewCell row = new ViewCell();
                row.BindingContextChanged += (ss, ee) => row.View = ((ViewCell)row.BindingContext).View;
                return row;
            });
            listView.ItemsSource = listItem;  // convert list into listview


            // select button
            Button selectTodoButton = new Button { Text = "OK" };
            selectTodoButton.Clicked += async (ss, ee) =>
            {
                if (listView.SelectedItem == null)
                {
                    await DisplayAlert("info", "no item has been selected\nSkip..", null, "OK");
                }
                else
                {
                    ViewCell sel = (ViewCell)listView.SelectedItem;
                    // IndexOf finds the cell by reference, and that index picks the name from
                    // imageNameArray; for example, selecting the third row gives indx 2 and the
                    // third key.
                    int indx = listItem.IndexOf(sel);
                    string selectedImage = imageNameArray[indx];
                    await DisplayAlert("info", $"selected item [{selectedImage}] at {indx}", null, "OK");
                }


                await Navigation.PopModalAsync();
            };

            // cancel button
            Button cancelButton = new Button { Text = "Cancel" };
            cancelButton.Clicked += async (ss, ee) =>
            {
                await Navigation.PopModalAsync();

            };


            StackLayout stackLayout = new StackLayout();
            Content = stackLayout;
            stackLayout.Padding = 10;

            // title
            stackLayout.Children.Add(new Label { Text = "Select a target", FontSize = 30 });

            // more space
            stackLayout.Children.Add(new Label { Text = "" });

            // list
            stackLayout.Children.Add(listView);

            // select button
            stackLayout.Children.Add(selectTodoButton);

            // cancel button
            stackLayout.Children.Add(cancelButton);



            Content = stackLayout;
        }
    }
}
