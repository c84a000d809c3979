/*
 * Adds a menu button that opens a new CP_ErrorCount2 page as a modal over the root page on each
 * click.
 */
using System;
using Xamarin.Forms;

using RALVAVIK.Lib3.ViewModel;

namespace RALVAVIK
{
    public class CmdDisplayDiag : CmdButton
    {
        public CmdDisplayDiag(RootPage xRootPage)
        {
            Text = "comm diagnostic info";
            Clicked += async (ss, ee) =>
            {
                await xRootPage.Navigation.PushModalAsync(new CP_ErrorCount2(xRootPage));
            };
        }
    }
}
