/*
 * A modal page for moving the entry at xSrcPos to another place in the room list xPM. It shows one
 * row for each entry, labelled by its control point title, and then an "<at the end>" row whose
 * index is xPM.Count. On OK, the chosen row's index drives a remove-then-reinsert of the item. The
 * list is then saved to config, the home page is reset to xPM.Indx, and the page closes.
 */
using Xamarin.Forms;
using RALVAVIK.NSInfo;

namespace RALVAVIK
{
public class CP_moveView_3 : ContentPage
{
public CP_moveView_3(RootPage xRootPage,RoomPM xPM, int xSrcPos)
{
//--------- list of presentation
var xViewItems = new System.Collections.Generic.List<ViewItem>();
 for (int i = 0; i < xPM.Count; ++i)
{
xViewItems.Add(new ViewItem
{
Indx = i,
Desc = xPM[i].XControlPoint.XTitle
});
}
xViewItems.Add(new ViewItem
{
Indx = xPM.Count,
Desc = "<at the end>"
});
//--- view and link to Model
ListView _listView = new ListView
{
ItemsSource = xViewItems,
ItemTemplate = new DataTemplate(() =>
{
TextCell _textCell = new TextCell { TextColor = Color.Black };
_textCell.SetBinding(TextCell.TextProperty, "Desc");
return _textCell;
})
};
//====================== prepare OK button
Button  XBtnOK = new Button
{
Text ="OK"
};
XBtnOK.Clicked += async(ss, ee) =>
{
        if (_listView.SelectedItem == null)
        {
            await DisplayAlert("info", "no item has been selected\nSkip..", null, "OK");
        }
        else
        {
            var          xNewPos = ((ViewItem)_listView.SelectedItem).Indx;
            IRoomVW      xItem = xPM[xSrcPos];
            if(xNewPos != xSrcPos)
            {
                  // Removing the item shifts every later item down by one, so the target index is
                  // adjusted. The end row (the old Count, now Count + 1) uses Add. A target before
                  // the source is used unchanged. A target after the source drops by one: for
                  // example, with source 0 and target 2, the item is inserted at 1, just before
                  // the entry that was at 2.
                  xPM.RemoveAt(xSrcPos);
              //after removal a newSlot needed
                  if (xNewPos == xPM.Count + 1)
                  {
                      //add into last chunk
                      xPM.Add(xItem);
                  }
                  else if (xSrcPos > xNewPos)
                  {
                      xPM.Insert(xNewPos, xItem);
                  }
                  else
                  {
                      xPM.Insert(xNewPos - 1, xItem);
                  }
            }
await xRootPage.XMainz.XSave_RoomsPM_into_Config();
            xRootPage.Set_homepage(xPM.Indx);

        }
// Runs whether or not a row was selected, so dismissing the empty-selection alert also closes the
// page.
await Navigation.PopModalAsync();

};
//========== layout
StackLayout stackLayout = new StackLayout
{
Padding = 10,
Spacing = 6,
Children = {
            new Label{Text="Select a place to insert",FontSize=30},
            new Label{Text="" },
             _listView,
             XBtnOK,
            new CmdCancelButton(xRootPage)
            }
};
Content = stackLayout;
Title= xPM.Title;
}
private class ViewItem
{
public int Indx { get; set; }
public string Desc { get => lt; set => lt = value; }
private string lt;
}
}
}
