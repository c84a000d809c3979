/*
 * Adds a button that edits the stored hostname, port and internet flag through a dialog. The
 * config is saved only when the dialog is confirmed. Unlike the other command buttons, it derives
 * from plain Button.
 */
using System;
using Xamarin.Forms;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Devices.UsrDevice;
using RALVAVIK.Lib3.Pages.Net;
using RALVAVIK.NSConfig;

namespace RALVAVIK
{
    public class CmdSetHostName : Button
    {
        public CmdSetHostName(Page xCurrentPage, RootPage xRootPage)
        {
            Text = "B10 hostname";
            ImageSource = "andriod_normal.png";

            Clicked += async (ss, ee) =>
            {
                // Polling stays paused while the dialog is open, and both the cancel path and the
                // save path resume it.
                xRootPage.XMainz.B10_net.PausePolling();
                ClsConfig _config = xRootPage.XMainz.XConfigStorage.XConfig;
                Enter_Hostname_EventArg result = await Enter_Hostname.DisplayDialogAsync("Enter Hostname",
                                                         xRootPage,
                                                         _config.XHostName,
                                                         _config.XHostPort,
                                                         _config.XEnableInternet);
                if (result.Cancelled)
                {
                    await xRootPage.DisplayAlert("Info", "Enter Hostname, cancelled", "OK");
                    xRootPage.XMainz.B10_net.ResumePolling();
                    return;
                }

                // Edits go into the in-memory config object first and reach storage only through
                // SaveConfig.
                _config.XHostName = result.HostName;
                _config.XHostPort = result.HostPort;
                _config.XEnableInternet = result.EnableInternet;
                xRootPage.XMainz.XConfigStorage.SaveConfig();
                xRootPage.XMainz.B10_net.ResumePolling();
            };
        }
    }
}
