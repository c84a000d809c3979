/*
 * Wraps a PushButton in a SwipeView whose only swipe item opens a modal title editor for this
 * button. The button is the SwipeView's content, and grid room pages add XSwipeView rather than
 * the button, so the swipe action comes with it.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace RALVAVIK
{
    public class SwipePushButton : PushButton
    {
        public SwipeView XSwipeView { get; }
        public SwipePushButton(RALVAVIK.NSControlPoint.ClsControlPoint xControlPoint, RoomPM roomPM) : base(xControlPoint, roomPM)
        {
            var editItem = new SwipeItem
            {
                Text = "Edit",
                IconImageSource = "modify_red.png",
                BackgroundColor = Color.LightGreen
            };

            editItem.Invoked += async (ss, ee) => {
                // The root page is looked up when the item is invoked, not at construction.
                var _rootPage = roomPM.XRoomsPM.XMainz.XrootPage;
                await _rootPage.Navigation.PushModalAsync(new CP_Edit_title(_rootPage.XMainz, this));
            };

            // Assigned to LeftItems, so the Edit action appears on a left-to-right swipe.
            var leftSwipeItems = new List<SwipeItem> { editItem };
            XSwipeView = new SwipeView
            {
                LeftItems = new SwipeItems(leftSwipeItems),
                Content = this,
            };
        }

    }
}
