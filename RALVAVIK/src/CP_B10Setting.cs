/*
 * Shows a modal settings page that edits the shared config for a local wifi address, port and
 * gateway, an internet host name and port, and which of the two is enabled. Entries start with the
 * stored values, and each checkbox enables its own group of inputs. OK needs at least one box
 * checked and resolves the host name when internet is checked. It then converts both ports, writes
 * every field to the config, points the B10 network object at either the wifi address or the
 * resolved IP, saves and closes the modal. An exception on the way is shown in an alert instead of
 * closing the page.
 */
using System;
using System.Net.Sockets;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RALVAVIK.Lib.Comm;
using RALVAVIK.NSControlPoint;



namespace RALVAVIK
{
    public class CP_B10Setting:ContentPage
    {
        public CP_B10Setting(RootPage xRootPage)
        {
            new Lib.Net.NetInfo();

            Single_B10_Network _B10_net = xRootPage.XMainz.B10_net;
            var _config = xRootPage.XMainz.XConfigStorage.XConfig;

            StackLayout stkI = new StackLayout();
            Content = new ScrollView() { Content = stkI };
            stkI.Padding = 10;

            Grid gridI = new Grid();
            for (int i = 0; i < 11; i++)
                gridI.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // Two star columns split the width 4:6, with titles in column 0 and inputs in column
            // 1; headings span both.
            gridI.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(4, GridUnitType.Star) });
            gridI.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(6, GridUnitType.Star) });


            stkI.Children.Add(new Label() { Text = "Setting device", FontSize = 30 });
            stkI.Children.Add(new Label() { Text = "" });

            // iRow is the next free grid row. Each title and its input share one row, and every
            // add is followed by iRow++, so the sections stack in the order written.
            int iRow = 0;

            Z_heading _heading_wifi = new Z_heading { Text = "wifi setting" };
            gridI.Children.Add(_heading_wifi, 0, iRow);
            Grid.SetColumnSpan(_heading_wifi,2);
            iRow++;
            gridI.Children.Add(new Z_title { Text = "address:" }, 0, iRow);
            // Placeholder and Text both start as the stored value, so clearing an entry still
            // shows the old value as a hint.
            Entry _usrIP = new Entry { Placeholder = _config.XUsrIP , Text = _config.XUsrIP};
            gridI.Children.Add(_usrIP, 1, iRow);
            iRow++;
            gridI.Children.Add(new Z_title { Text = "port:" }, 0, iRow);
            Entry _usrPort = new Entry { Placeholder = _config.XUsrPort.ToString() , Text = _config.XUsrPort.ToString() };
            gridI.Children.Add(_usrPort, 1, iRow);
            iRow++;
            gridI.Children.Add(new Z_title() { Text = "Gateway:" }, 0, iRow);
            Entry _gateway = new Entry { Placeholder = _config.XGateway, Text = _config.XGateway };
            gridI.Children.Add(_gateway, 1, iRow);
            iRow++;
            gridI.Children.Add(new Label() { Text = "" }, 0, iRow);
            iRow++;

            Z_heading _heading_internet = new Z_heading { Text = "internet setting" };
            gridI.Children.Add(_heading_internet, 0, iRow);
            Grid.SetColumnSpan(_heading_internet, 2);
            iRow++;
            gridI.Children.Add(new Z_title { Text = "host name:" }, 0, iRow);
            Entry _hostName = new Entry { Placeholder = _config.XHostName, Text = _config.XHostName };
            gridI.Children.Add(_hostName, 1, iRow);
            iRow++;
            gridI.Children.Add(new Z_title { Text = "port:" }, 0, iRow);
            Entry _hostPort = new Entry { Placeholder = _config.XHostPort.ToString(), Text = _config.XHostPort.ToString() };
            gridI.Children.Add(_hostPort, 1, iRow);
            iRow++;
            gridI.Children.Add(new Label() { Text = "" }, 0, iRow);
            iRow++;

            Z_heading _heading_select = new Z_heading { Text = "enable wifi / internet" };
            gridI.Children.Add(_heading_select, 0, iRow);
            Grid.SetColumnSpan(_heading_select,2);
            iRow++;

            CheckBox chk_wifi = new CheckBox() { Color = Color.Black };
            gridI.Children.Add(new Z_title() { Text = "wifi:"}, 0, iRow);
            gridI.Children.Add(chk_wifi , 1, iRow);
            iRow++;

            CheckBox chk_internet = new CheckBox() { IsChecked = false, Color = Color.Black };
            gridI.Children.Add(new Z_title() { Text = "internet:"}, 0, iRow);
            gridI.Children.Add(chk_internet , 1, iRow);
            iRow++;
            stkI.Children.Add(gridI);

            stkI.Children.Add(new Label() { Text = "" });

            Label _resolved_msg = new Label() { Text = "resolved IP:" };
            stkI.Children.Add(_resolved_msg);
            Button cmdResolve = new Button() { Text = "try to resolve hostname" };
            // Only shows the diagnostic text of a lookup of the current host name; nothing in the
            // config changes here.
            cmdResolve.Clicked += (ss, ee) =>
            {
                Lib.Net.HostName_Ip _ip = new Lib.Net.HostName_Ip(_hostName.Text);
                _resolved_msg.Text = _ip.Diag;
            };
            stkI.Children.Add(cmdResolve);


            Button cmdI = new Button { Text = "OK" };
            cmdI.Clicked += async (ss, ee) =>
            {
                try
                {
                    // _host_ip starts as a lookup of a fixed name and is replaced by the user's
                    // host only when internet is checked, so in the wifi-only case XResolvedIP
                    // below is taken from this first lookup.
                    Lib.Net.HostName_Ip _host_ip = new Lib.Net.HostName_Ip("default-host.example");
                    bool _error = false;
                    // Neither box checked is rejected first. With internet checked, a host that
                    // does not resolve is rejected and its diagnostic stays visible in the label.
                    if (!chk_internet.IsChecked && !chk_wifi.IsChecked)
                    {
                        _error = true;
                        await DisplayAlert("alert!", "At least, one of wifi or internet is checked", "OK");
                    }
                    else
                    if (chk_internet.IsChecked)
                    {
                        _host_ip = new Lib.Net.HostName_Ip(_hostName.Text);
                        _resolved_msg.Text = _host_ip.Diag;
                        if (!_host_ip.Valid)
                        {
                            _error = true;
                            await DisplayAlert("alert!", "At least, host name is not valid", "OK");
                        }
                    }

                    if (!_error)
                    {
                        // Convert.ToInt32 throws on non-numeric or out-of-range text; the catch
                        // below shows the message and the page stays open. Both ports are
                        // converted before any field is written, so the config stays as it was.
                        int _usrPortNo = Convert.ToInt32(_usrPort.Text);
                        int _hostPortNo = Convert.ToInt32(_hostPort.Text);
                        _config.XUsrIP = _usrIP.Text;
                        _config.XUsrPort = _usrPortNo;
                        _config.XGateway = _gateway.Text;
                        _config.XHostName = _hostName.Text;
                        _config.XResolvedIP = _host_ip.ResolvedAddr[0].MapToIPv4().ToString();

                        _config.XHostPort = _hostPortNo;
                        _config.XEnable_wifi = chk_wifi.IsChecked;
                        _config.XEnableInternet = chk_internet.IsChecked;

                        // Wifi takes precedence: when both boxes are checked the B10 network uses
                        // the wifi address and port, and the resolved IP and host port are only
                        // stored.
                        if (chk_wifi.IsChecked)
                        {
                            _B10_net.XRemoteAddr = _config.XUsrIP;
                            _B10_net.XRemotePort = _config.XUsrPort;
                        }
                        else
                        {
                            _B10_net.XRemoteAddr = _config.XResolvedIP;
                            _B10_net.XRemotePort = _config.XHostPort;
                        }
                        // Saving happens only after every field is assigned, and the modal closes
                        // only after the save returns.
                        xRootPage.XMainz.XConfigStorage.SaveConfig();
                        await xRootPage.Navigation.PopModalAsync();
                    }
                }
                catch (Exception _exc)
                {
                    await DisplayAlert("alert!", "Exception " + _exc.Message, "OK");
                }
            };
            stkI.Children.Add(cmdI);
            stkI.Children.Add(new CmdCancelButton(xRootPage));

            // Keeps the wifi inputs enabled in step with their checkbox whenever the user toggles
            // it.
            chk_wifi.CheckedChanged += ( ss,ee) =>
            {
                _usrIP.IsEnabled = chk_wifi.IsChecked;
                _usrPort.IsEnabled = chk_wifi.IsChecked;
                _gateway.IsEnabled = chk_wifi.IsChecked;
            };

            // Besides enabling the host inputs, hides the resolve button and result label while
            // internet is off.
            chk_internet.CheckedChanged += (ss, ee) =>
            {

                _hostName.IsEnabled = chk_internet.IsChecked;
                _hostPort.IsEnabled = chk_internet.IsChecked;
                cmdResolve.IsVisible = chk_internet.IsChecked;
                _resolved_msg.IsVisible = chk_internet.IsChecked;

            };

            // CheckedChanged is raised only when the value differs from the initial false, so the
            // enabled and visible states are also set directly here to cover an unchecked stored
            // setting.
            chk_wifi.IsChecked = _config.XEnable_wifi;
            _usrIP.IsEnabled = _config.XEnable_wifi;
            _usrPort.IsEnabled = _config.XEnable_wifi;
            _gateway.IsEnabled = _config.XEnable_wifi;

            chk_internet.IsChecked = _config.XEnableInternet;
            _hostName.IsEnabled = _config.XEnableInternet;
            _hostPort.IsEnabled = _config.XEnableInternet;
            _resolved_msg.IsVisible = _config.XEnableInternet;
            cmdResolve.IsVisible = _config.XEnableInternet;
        }



    }
}
