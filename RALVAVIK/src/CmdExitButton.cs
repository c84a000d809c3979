using System;
using Xamarin.Forms;

namespace RALVAVIK
{
	/// <summary>
	/// Button that leaves an information page: closes the top modal page of the root page's
	/// navigation stack.
	/// </summary>
	public class CmdExitButton : Button
    {
        public CmdExitButton(RootPage xRootPage)
        {
            this.Text = "Exit";
            this.Clicked += async (ss, ee) => {
                await xRootPage.Navigation.PopModalAsync();
            };
        }
    }
}
