/*
 * Cancel button that pops the root page's top modal without saving or changing anything.
 */
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
	public class CmdCancelButton : Button
    {
        public CmdCancelButton(RootPage xRootPage)
        {
            this.Text = "Cancel";
            this.Clicked+= async (ss, ee) => {
                await xRootPage.Navigation.PopModalAsync();
                return;
                           };
        }
    }
	}
