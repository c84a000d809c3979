using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    /// <summary>
    /// Control point actions of the root page's toolbar (and the iOS menu): open the page that
    /// adds a toggle switch, scene switch or dimmer slide to the room page on screen.
    /// </summary>
    public static class ControlPointAction
    {
        public static Task AddToggleSwitchAsync(RootPage xRootPage)
        {
            return AddAsync(xRootPage, _dp => new CP_NewToggleSwitch(xRootPage.XMainz, _dp));
        }

        public static Task AddSceneSwitchAsync(RootPage xRootPage)
        {
            return AddAsync(xRootPage, _dp => new CP_NewSceneSwitch(xRootPage.XMainz, _dp));
        }

        public static Task AddDimmerSlideAsync(RootPage xRootPage)
        {
            return AddAsync(xRootPage, _dp => new CP_NewDimmerSlide(xRootPage.XMainz, _dp));
        }

        private static async Task AddAsync(RootPage xRootPage, Func<RoomDP, Page> xNewPage)
        {
            // Toggle, scene and slider cells belong on standard pages only (RoomDP, XGet_RoomsPM).
            if (PageActions.XCurrentRoom(xRootPage) is RoomDP _dp && _dp.XroomPM.PageType == PageTypeEnum.StdPage)
                await xRootPage.Navigation.PushModalAsync(xNewPage(_dp));
            else
                await xRootPage.DisplayAlert("Info", "control points can be added to a standard page only", "OK");
        }
    }
}
