/*
 * Adds a button that searches the local network for USR devices and lets the user pick one. The
 * user can then either adopt it as the B10 endpoint or give it a new IP, port and gateway. Polling
 * on B10_net is paused at the start of a click and resumed on each path that returns early or
 * finishes a handled option. Choosing or reconfiguring a device copies its address and port into
 * B10_net, and its MAC, address and port into the stored config, which is then saved.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;

using RALVAVIK.Lib3.ViewModel;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Tools;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Devices.UsrDevice;
using RALVAVIK.Lib3.Pages;
using RALVAVIK.Lib3.Pages.UsrDevice;
using RALVAVIK.Lib3.Pages.Net;

namespace RALVAVIK
{
    public class CmdUsrPing : CmdButton
    {
        public CmdUsrPing(Page xCurrentPage, RootPage xRootPage)
        {
            int _port = xRootPage.XMainz.B10_net.XRemotePort;
            string _addr = xRootPage.XMainz.B10_net.XRemoteAddr;
            int _temp = new IPAddressX(_addr).GetAddressBytes()[3];
            Text = "search B10 device";
            ImageSource = "andriod_normal.png";

            Clicked += async (ss, ee) =>
            {
                xRootPage.XMainz.B10_net.PausePolling();
                UsrTcpServer dev = xRootPage.XMainz.XUsrDevice;
                // A result of 0 is treated as no device found; any other value leads to listing
                // XFoundDevices.
                int ret = await dev.FindDevice();
                if (ret == 0)
                {
                    await xCurrentPage.DisplayAlert("Info", "no device found\n\nre-try later\n\nif it has happen after several re-try\ncheck/do followings\n\t\t- check if device's power is ON\n\t\t- check if yellow LED is blanking on Ethernet port\n\t\t- remove/insert Ethernet jack", null, "OK");
                    xRootPage.XMainz.B10_net.ResumePolling();
                    return;
                }
                // yChoice has one slot per found device, filled in the same order so its indexes
                // line up with XFoundDevices.
                string[] yChoice = new string[dev.XFoundDevices.Count];
                for (int i = 0; i < dev.XFoundDevices.Count; i++)
                {
                    UsrSetting yDevInfo = dev.XFoundDevices.ElementAt(i);
                    // Each label begins with the MAC hex string so the choice can be mapped back
                    // to a device by prefix below. The bracketed address, port and gateway are
                    // only for display.
                    yChoice[i] = yDevInfo.XMac.HexString
                               + " [" 
                               + yDevInfo.XUsrIP + "/"
                               + yDevInfo.XUsrPort + "/"
                               + yDevInfo.XGateway + "]";
                }
                // The sheet shows one button per found device, in XFoundDevices order.
                string action = await xCurrentPage.DisplayActionSheet("Select a device", "cancel", null, yChoice);
                // The action sheet returns the cancel label text, so this comparison must match
                // the "cancel" argument above; it returns null when dismissed without a button.
                if (action == null || action == "cancel")
                {
                    await xCurrentPage.DisplayAlert("Info", "quit without selection", null, "OK");
                    xRootPage.XMainz.B10_net.ResumePolling();
                    return;
                }
                // The first 12 characters of the chosen label are compared with each device's MAC
                // hex string. If none matches, _selectedItem stays 0 and the first found device is
                // used.
                string _selectedMac = action.Substring(0, 12);
                int _selectedItem = 0;
                for (int i = 0; i< dev.XFoundDevices.Count; i++)
                {
                    if (dev.XFoundDevices.ElementAt(i).XMac.HexString == _selectedMac)
                    {
                        _selectedItem = i;
                        break;
                    }
                }
                UsrSetting _selectedDevice = dev.XFoundDevices.ElementAt(_selectedItem);
                // The option dialog decides what follows. Cancel only resumes polling, ChangeIP
                // rewrites the device's address, and Select adopts the device's current settings.
                SelectOption_enum aa = await SelectOption.DisplayDialogAsync(xRootPage, _selectedDevice);
                switch (aa)
                {
                    case SelectOption_enum.Cancel:
                        xRootPage.XMainz.B10_net.ResumePolling();
                        break;
                    case SelectOption_enum.ChangeIP:
                        Enter_IP_and_gateway_EventArg result = await Enter_IP_and_gateway.DisplayDialogAsync("Enter IP",
                                                                 xRootPage,
                                                                 _selectedDevice.XUsrIP.ToString(),
                                                                 _selectedDevice.XUsrPort,
                                                                 _selectedDevice.XGateway.ToString() );
                        if (result.Cancelled)
                        {
                            await xCurrentPage.DisplayAlert("Info", "Change IP, cancelled", "OK");
                            xRootPage.XMainz.B10_net.ResumePolling();
                            break;
                        }
                        StringBuilder sb = new StringBuilder();
                        // The new address, port and gateway come back from the dialog as strings
                        // and an int, and the chosen device's MAC is passed to Config_B10 along
                        // with them.
                        ClsDataFrame _targetMAC = _selectedDevice.XMac;
                        string _newUsrIP = result.Address;
                        int _newUsrPort = result.Port;
                        string _newUsrGateway = result.Gateway;
                        sb.AppendLine("Setting address on device ...");
                        sb.AppendLine("MAC: " + _targetMAC.HexString);
                        sb.AppendLine("device IP: " + _newUsrIP);
                        sb.AppendLine("device port: " + _newUsrPort);
                        sb.AppendLine("gateway: " + _newUsrGateway);
                        CP_DiagPage cp_temp = new CP_DiagPage("info", sb.ToString());
                        // The info page stays on top as a modal during the update and is popped
                        // after the result alert, on both success and failure.
                        await xRootPage.Navigation.PushModalAsync(cp_temp);
                        {
                            // These settings are applied to B10_net and saved before Config_B10
                            // runs, including the new gateway. So the stored config points at the
                            // new address even when the change cannot be confirmed.
                            xRootPage.XMainz.B10_net.XRemoteAddr = _newUsrIP.ToString();
                            xRootPage.XMainz.B10_net.XRemotePort = _newUsrPort;
                            xRootPage.XMainz.XConfigStorage.XConfig.XMAC = _targetMAC.HexString;
                            xRootPage.XMainz.XConfigStorage.XConfig.XUsrIP = _newUsrIP.ToString();
                            xRootPage.XMainz.XConfigStorage.XConfig.XUsrPort = _newUsrPort;
                            xRootPage.XMainz.XConfigStorage.XConfig.XGateway = _newUsrGateway;
                            xRootPage.XMainz.XConfigStorage.SaveConfig();

                            // Config_B10 receives the first local interface's host IP and mask
                            // alongside the new device address, port and gateway.
                            CommInterface _inf2 = new NetInfo().FirstCommInterface;
                            int yB10ConfigReply = await dev.Config_B10(_targetMAC,
                                                new IPAddressX(_inf2.HostIP),
                                                4002,
                                                new IPAddressX(_newUsrIP),
                                                _newUsrPort, 
                                                new IPAddressX(_newUsrGateway),
                                                new IPAddressX(_inf2.Mask) );
                            // Success is judged only by IsExist_UsrEP, called with the device's
                            // MAC bytes and the address and port entered in the dialog. A false
                            // result leads to the retry alert.
                            bool ck_OK = await RALVAVIK.Lib.Devices.UsrDevice.Fun.IsExist_UsrEP(_selectedDevice.XMac.DataArray, result.Address, result.Port);
                            if (!ck_OK)
                            {
                                await xCurrentPage.DisplayAlert("info", "fail to cross check\ntry later to see if addr has been changed\nAnd re-select the device", null, "OK");
                            }
                            else
                            {
                                await xCurrentPage.DisplayAlert("info", "change IP successfully\nnew IP addr: " + _newUsrIP.ToString() + "\nnew IP port: " + _newUsrPort, null, "OK");
                                // Only on success the settings are written a second time; the
                                // gateway is not written again here.
                                xRootPage.XMainz.B10_net.XRemoteAddr = _newUsrIP.ToString();
                                xRootPage.XMainz.B10_net.XRemotePort = _newUsrPort;
                                xRootPage.XMainz.XConfigStorage.XConfig.XMAC = _targetMAC.HexString;
                                xRootPage.XMainz.XConfigStorage.XConfig.XUsrIP = _newUsrIP.ToString();
                                xRootPage.XMainz.XConfigStorage.XConfig.XUsrPort = _newUsrPort;
                                xRootPage.XMainz.XConfigStorage.SaveConfig();
                            }
                            await xRootPage.Navigation.PopModalAsync();
                        }
                        // Runs after the modal is popped; the cancelled branch above resumes on
                        // its own before breaking.
                        xRootPage.XMainz.B10_net.ResumePolling();
                        break;
                    case SelectOption_enum.Select:
                        // Select takes the device's current address, port and gateway unchanged,
                        // and makes no call to the device itself.
                        xRootPage.XMainz.B10_net.XRemoteAddr = _selectedDevice.XUsrIP.ToString();
                        xRootPage.XMainz.B10_net.XRemotePort = _selectedDevice.XUsrPort;
                        xRootPage.XMainz.XConfigStorage.XConfig.XMAC = _selectedDevice.XMac.HexString;
                        xRootPage.XMainz.XConfigStorage.XConfig.XUsrIP = _selectedDevice.XUsrIP.ToString();
                        xRootPage.XMainz.XConfigStorage.XConfig.XUsrPort = _selectedDevice.XUsrPort;
                        xRootPage.XMainz.XConfigStorage.XConfig.XGateway = _selectedDevice.XGateway.ToString();
                        xRootPage.XMainz.XConfigStorage.SaveConfig();
                        xRootPage.XMainz.B10_net.ResumePolling();
                        break;
                    default:
                        break;
                }
            };
        }
    }
}
