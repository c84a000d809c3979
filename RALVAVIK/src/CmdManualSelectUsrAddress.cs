using System;
using Xamarin.Forms;

using RALVAVIK.Lib3.Pages.Net;
using RALVAVIK.NSConfig;

namespace RALVAVIK
{
    /// <summary>
    /// Menu button to type the address and port of the controller's ethernet module by hand,
    /// instead of searching for it; the app then connects there.
    /// </summary>
    public class CmdManualSelectUsrAddress : CmdButton
    {
        public CmdManualSelectUsrAddress(Page xCurrentPage, RootPage xRootPage)
        {
            Text = "enter B10 address";
            ImageSource = "andriod_normal.png";

            Clicked += async (ss, ee) =>
            {
                // Polling is paused while the dialog is open and resumed on both paths.
                xRootPage.XMainz.B10_net.PausePolling();
                xRootPage.IsPresented = false;
                Enter_IPAddr_EventArg result = await Enter_IPAddr.DisplayDialogAsync("Enter B10 address", xRootPage);
                if (result.Cancelled)
                {
                    await xCurrentPage.DisplayAlert("Info", "Enter address, cancelled", "OK");
                    xRootPage.XMainz.B10_net.ResumePolling();
                    return;
                }

                ClsConfig _config = xRootPage.XMainz.XConfigStorage.XConfig;
                xRootPage.XMainz.B10_net.XRemoteAddr = result.Address;
                xRootPage.XMainz.B10_net.XRemotePort = result.Port;
                _config.XUsrIP = result.Address;
                _config.XUsrPort = result.Port;
                xRootPage.XMainz.XConfigStorage.SaveConfig();
                xRootPage.XMainz.B10_net.ResumePolling();
            };
        }
    }
}
