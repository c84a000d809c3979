/*
 * Adds a debug button whose click shows an action sheet and runs the chosen diagnostic: a dump of
 * the room data, a home page rebuild, removal of the config file, a DNS lookup, or a list of
 * network interfaces. Choices that have no case of their own, and Cancel, reach default and do
 * nothing. Whatever was picked, the menu pane is closed at the end.
 */
using System;
using System.Text;
using Xamarin.Forms;

using RALVAVIK.Lib.Net;

namespace RALVAVIK
{
    public class CmdDebugMenu : CmdButton
    {
        public CmdDebugMenu(Page xCurrentPage, RootPage xRootPage)
        {
            Text = "debug functions";
            ImageSource = "android_normal.png";
            Clicked += async (ss, ee) =>
            {
                var action = await xRootPage.DisplayActionSheet("Debug functions?", "Cancel", null, "display roomPM", "Re-generate roomSDP", "remove configFile", "Get version", "dns", "comm interface", "Exit"); //asks user what they want to do.


                switch (action)
                {
                    case "display roomPM":
                        await xCurrentPage.DisplayAlert("Info", xRootPage.XMainz.XroomsPM.Diag, null, "OK");
                        break;
                    case "Re-generate roomSDP":
                        xRootPage.Set_homepage();
                        break;
                    case "remove configFile":
                        // RemoveConfig reports success as 0, and any other value is shown as a
                        // failure.
                        int ret = xRootPage.XMainz.XConfigStorage.RemoveConfig();
                        await xCurrentPage.DisplayAlert("Info", ret == 0 ? "Config file has removed" : "fail to remove config file", null, "OK");
                        break;
                    case "dns":
                        HostName_Ip hostip = new HostName_Ip("dns-test.example");
                        await xCurrentPage.DisplayAlert("info", hostip.Diag, "OK");
                        break;
                    case "comm interface":
                        StringBuilder sb = new StringBuilder();
                        NetInfo v = new NetInfo();
                        // Appends one Diag line for each of the first InterfaceCount entries of
                        // CommInterfaces, so the alert lists them in that order.
                        for (int i = 0; i < v.InterfaceCount; i++)
                        {
                            sb.AppendLine(v.CommInterfaces[i].Diag);
                        }
                        await xCurrentPage.DisplayAlert("comm interface", sb.ToString(), "OK");
                        break;
                    default:
                        break;
                }
                // Runs after every choice, Cancel included, so the flyout menu is hidden once the
                // sheet is done.
                xRootPage.IsPresented = false;
            };

        }
    }
}
