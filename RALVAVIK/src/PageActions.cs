using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// Page actions of the root page's toolbar (and the iOS menu): edit the current page's title,
    /// add a standard or predefined page, delete the current page. xPage shows the dialogs.
    /// </summary>
    public static class PageActions
    {
        /// <summary>
        /// The room page on screen, found as RootPage.Set_homepage finds it; null when the rooms
        /// page is not on top.
        /// </summary>
        public static Page XCurrentRoom(RootPage xRootPage)
        {
            return (xRootPage.XNavigationPage.CurrentPage as RoomsDP)?.CurrentPage;
        }

        public static async Task EditPageAsync(Page xPage, RootPage xRootPage)
        {
            if (XCurrentRoom(xRootPage) is RoomDP _dp)
                await xRootPage.Navigation.PushModalAsync(new CP_EditPageTitle(xRootPage.XMainz, _dp));
            else
                await xPage.DisplayAlert("Info", "the title of this page cannot be edited", "OK");
        }

        public static async Task AddPageAsync(Page xPage, RootPage xRootPage)
        {
            var action = await xPage.DisplayActionSheet("Add new page", "Cancel", null, "standard page", "predefined page");
            switch (action)
            {
                case "standard page":
                    await xRootPage.Navigation.PushModalAsync(new CP_NewPage(xRootPage.XMainz));
                    break;
                case "predefined page":
                    await xRootPage.Navigation.PushModalAsync(new CP_SelectPrddefinedPage(xRootPage.XMainz));
                    break;
            }
        }

        public static async Task DeletePageAsync(Page xPage, RootPage xRootPage)
        {
            var _mainz = xRootPage.XMainz;
            // The last page stays, since the rooms page needs one to show.
            if (!(XCurrentRoom(xRootPage) is IRoomDP _dp) || _mainz.XroomsPM.Count < 2)
            {
                await xPage.DisplayAlert("Info", "this page cannot be deleted", "OK");
                return;
            }
            if (!await xPage.DisplayAlert("Delete page", "delete page " + _dp.XroomPM.Title + "?", "OK", "Cancel"))
                return;
            int _idx = _dp.Indx;
            _mainz.XroomsPM.Remove(_dp.XroomPM);
            await _mainz.XSave_RoomsPM_into_Config();
            xRootPage.Set_homepage(Math.Max(0, _idx - 1));
        }
    }
}
