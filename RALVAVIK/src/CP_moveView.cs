/*
 * Shows a modal list of a room collection's items plus one "<at the end>" row, so the user can
 * pick where the item at xSrcPos should move. OK removes that item and reinserts it before the
 * chosen row, saves the collection into the config and calls Set_homepage with the collection's
 * index. The modal closes whether or not a row was picked.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace RALVAVIK
{
    public partial class CP_moveView : ContentPage
    {
        /// <summary>
        /// One list row. Indx is the item's position before the move, and Control is null only for
        /// the end row.
        /// </summary>
        class ClsViewItem
        {
            public string ImageSource { set; get; }
            public string Desc { set; get; }
            public int Indx { get; set; }
            public IRoomVW Control { set; get; }
        }
        public CP_moveView(RootPage xRootPage,RoomPM xPM,int xSrcPos)
        {
            var list = new List<ClsViewItem>();
            for ( int i=0;i<xPM.Count;i++)
            {
                NSControlPoint.ClsControlPoint _c = xPM[i].XControlPoint;
                list.Add(new ClsViewItem { Control = xPM[i],
                    Indx = i,
                    ImageSource = xPM.XRoomsPM.Get_image_dict(_c.XImage_scheme)[1],
                    Desc = _c.XTitle
                });
            }
            // The end row's Indx equals Count, one past the last item, which the OK handler
            // recognises after removal as Count + 1.
            list.Add(new ClsViewItem { Control = null,
                Indx =xPM.Count,
                ImageSource = null,
                Desc = "<at the end>"
            });

            var _listView = new ListView
            {
                ItemsSource = list,

                ItemTemplate = new DataTemplate(typeof(ViewCell_grid))
            };

            Button _cmdOK = new Button { Text = "OK" };
            _cmdOK.Clicked += async (ss, ee) => {
                if (_listView.SelectedItem == null)
                {
                    await DisplayAlert("info","no item has been selected\nSkip..",null,"OK");
                }
                else
                {
                    int _target=((ClsViewItem)_listView.SelectedItem).Indx;
                    IRoomVW _o = xPM[xSrcPos];
                    // Picking the item's own row leaves the order unchanged, but the collection is
                    // still saved and the home page set.
                    if ( _target!=xSrcPos)
                    {
                        // Removing first shifts later items down by one, so a target after the
                        // source is inserted at _target - 1 to land before the chosen row. With 4
                        // items moving 1 to 3, the removal leaves 3 items and the insert at 2 puts
                        // it just before the old item 3. Picking the end row (Indx 4) meets Count
                        // + 1 and appends.
                        xPM.RemoveAt(xSrcPos);

                        if (_target ==xPM.Count + 1)
                            xPM.Add(_o);
                        else if ( xSrcPos > _target)
                        {
                            xPM.Insert(_target, _o);
                        }
                        else
                        {
                            xPM.Insert(_target - 1, _o);
                        }
                    }
                    await xRootPage.XMainz.XSave_RoomsPM_into_Config();
                    xRootPage.Set_homepage(xPM.Indx);
                }
            
            await Navigation.PopModalAsync();
            };

            StackLayout stki = new StackLayout();

            stki.Padding = 10;
            stki.Spacing = 6;

            stki.Children.Add(new Label { Text = "Select a place to insert",FontSize=30});
            stki.Children.Add(new Label { Text = ""});
            stki.Children.Add(_listView);
            stki.Children.Add(_cmdOK);
            stki.Children.Add(new CmdCancelButton(xRootPage));

            Content = stki;

            Title = xPM.Title;
        }
    }
}
