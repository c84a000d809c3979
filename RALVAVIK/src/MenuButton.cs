/*
 * Adds a menu button captioned with a given page's title. A click shows that same page instance
 * modally and hides the root page's menu.
 */
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    class MenuButton : Button
    {
        #region Fields
        private RootPage _rootpage;
        private Page _page;
        #endregion

        #region Constructor
        public MenuButton(Page page, RootPage rootPage)
        {
            _rootpage = rootPage;
            _page = page;

            Text = _page.Title;
            Clicked += OnButtonClicked;
        }
        #endregion

        #region Methods
        private void OnButtonClicked(object sender, System.EventArgs e)
        {
            // The push is not awaited, so the menu is hidden while the page is still appearing.
            _rootpage.Navigation.PushModalAsync(_page, true);
            _rootpage.IsPresented = false;

        }
        #endregion
    }
}
