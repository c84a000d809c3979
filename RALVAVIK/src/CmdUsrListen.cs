/*
 * Adds a "listen usr" button that, on each click, shows a new diagnostic page titled "start udp
 * listen" through XDisplayPage.
 */
using System;
using Xamarin.Forms;

using RALVAVIK.Lib3.ViewModel;
using RALVAVIK.Lib.Devices.UsrDevice;

namespace RALVAVIK
{
    public class CmdUsrListen : CmdButton
    {
        public CmdUsrListen(RootPage xRootPage)
        {
            Text = "listen usr";
            ImageSource = "andriod_normal.png";
            Clicked += async (ss, ee) =>
            {
                await XDisplayPage(new CP_DiagPage("start udp listen"), xRootPage);
            };
        }
    }
}
