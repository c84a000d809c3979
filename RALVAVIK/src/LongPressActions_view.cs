/*
 * Attaches Edit, Delete and Move menu items to a room view's context-action list, and each handler
 * acts through the root page reached from the room's chain of owners. Edit opens a modal editor
 * chosen by the control point type. Delete asks for confirmation, then removes the view, saves the
 * rooms configuration and rebuilds the home page at the same room. Move opens MoveView with the
 * view's current position. The handlers capture the room and view passed in, and the root page is
 * the only state kept.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using RALVAVIK.NSControlPoint;
namespace RALVAVIK
{
    public class LongPressActions_view
    {
        RootPage _rootPage;
        public LongPressActions_view(RoomPM roomPM, IRoomVW view)
        {
            _rootPage = roomPM.XRoomsPM.XMainz.XrootPage;

            var menuEdit = new MenuItem
            {
                Text = "Edit"
            };
            menuEdit.Clicked += async (object sender, EventArgs e) =>
            {

                // The type is read at click time, so a later change to the control point's type
                // opens the matching editor.
                switch (view.XControlPoint.XType)
                {
                    case ControlPoint_Types.ToggleSwitchType:
                        await _rootPage.Navigation.PushModalAsync(new CP_EditToggleSwitch(_rootPage.XMainz, view));
                        break;
                    case ControlPoint_Types.SceneSwitchType:
                        await _rootPage.Navigation.PushModalAsync(new CP_EditSceneSwitch(_rootPage.XMainz, view));
                        break;
                    case ControlPoint_Types.SlideDimmerType:
                        await _rootPage.Navigation.PushModalAsync(new CP_EditDimmerSlide(_rootPage.XMainz, view));
                        break;
                    default:
                        await _rootPage.DisplayAlert("info", view.XControlPoint.XType.ToString() + "not yet implemented", "OK");
                        break;
                }
            };


            // A view whose XContextAction returns null, as PushImageButton and SliderView do, gets
            // none of these items, though the handlers are still built.
            if (view.XContextAction != null)
            {
                view.XContextAction.Add(menuEdit);
            }

            var menuDelete = new MenuItem
            {
                Text = "Delete",
                IsDestructive = true, // red
            };
            menuDelete.Clicked += async (object sender, EventArgs e) =>
            {
                var res = await _rootPage.DisplayAlert("Delete",
                    "selected item: [" + view.XText + "]", "OK", "cancel");

                if (res)
                {
                    // Remove runs before the save so the stored config no longer holds the view.
                    // The room index is then read and used to reopen the home page on the same
                    // room.
                    roomPM.Remove(view);
                    var _index = roomPM.Indx;
                    await _rootPage.XMainz.XSave_RoomsPM_into_Config();
                    _rootPage.Set_homepage(_index);
                }
            };
            if (view.XContextAction != null)
            {
                view.XContextAction.Add(menuDelete);
            }

            var menuMove = new MenuItem
            {
                Text = "Move"
            };
            menuMove.Clicked += async (object sender, EventArgs e) =>
            {
                // IndexOf gives the view's position at click time, so earlier moves are taken into
                // account.
                await _rootPage.Navigation.PushModalAsync(new MoveView(_rootPage, roomPM, roomPM.IndexOf(view)));
            };
            if (view.XContextAction != null)
                view.XContextAction.Add(menuMove);
        }
    }
}
