using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// Menu button with the page actions the Android toolbar offers: edit the title of, add or
    /// delete a page.
    /// </summary>
    public class CmdPages : CmdButton
    {
        public CmdPages(Page xCurrentPage, RootPage xRootPage)
        {
            Text = "pages";
            Clicked += async (ss, ee) =>
            {
                var action = await xCurrentPage.DisplayActionSheet("Pages", "Cancel", null, "Edit page title", "Add new page", "Delete page");
                xRootPage.IsPresented = false;
                switch (action)
                {
                    case "Edit page title":
                        await PageActions.EditPageAsync(xRootPage, xRootPage);
                        break;
                    case "Add new page":
                        await PageActions.AddPageAsync(xRootPage, xRootPage);
                        break;
                    case "Delete page":
                        await PageActions.DeletePageAsync(xRootPage, xRootPage);
                        break;
                }
            };
        }
    }
}
