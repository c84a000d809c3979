/*
 * Diagnostic page that shows the configured B10 device settings, the current connection, and live
 * message and error counters. The settings text is built once from the stored configuration. The
 * connection and counter labels are created empty and filled by a refresh delegate. OnAppearing
 * starts a 500 ms timer that runs that delegate, and OnAppearing and OnDisappearing share the
 * _shown counter so each timer stops once the appearance it was started for has ended.
 */
using System;
using System.Text;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Tools;
using RALVAVIK.Lib3.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace RALVAVIK
{
    public class CP_ErrorCount2 : PageTemplate
    {
        ErrorCount_ViewModel _errorCount;

        RootPage _rootPage;

        RALVAVIK.NSConfig.ClsConfig _config;

        // the refresh of the labels, and the count of times the page has appeared and disappeared
        Func<bool> _refresh;
        /// <summary>
        /// Generation number of the current appearance. Every appearance and every disappearance
        /// increments it, so a timer whose captured number no longer matches belongs to an earlier
        /// appearance.
        /// </summary>
        int _shown;

        // --------------------------

        StringBuilder GetInterfaceStr()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"B10 device");

            sb.AppendLine($"     MAC: {_config.XMAC}");
            sb.AppendLine($"     Addr: {_config.XUsrIP}");
            sb.AppendLine($"     Port: {_config.XUsrPort}");
            sb.AppendLine($"     Gateway: {_config.XGateway}");

            sb.AppendLine($"     Hostname: {_config.XHostName}");
            sb.AppendLine($"     Hostport: {_config.XHostPort}");


            sb.AppendLine();

            return sb;
        }

        Label AddOneLabel()
        {
            var _LabelXX = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Rotation = 0,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = Color.Blue,
                IsVisible = true
            };

            ThisLayout.Children.Add(_LabelXX);

            return _LabelXX;
        }

        // --------------------------

        public CP_ErrorCount2(RootPage xRootPage) : base("Diagnostic")
        {


            _rootPage = xRootPage;
            _errorCount = xRootPage.XMainz.ErrorCount;

            // binding context and event registration
            BindingContext = this;

            // navigation part
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);

            // Read before the page content is built, since GetInterfaceStr and the refresh
            // delegate both use _config.
            _config = _rootPage.XMainz.XConfigStorage.XConfig;


            // --------------------------
            // Add some other page context
            ThisLayout.Children.Add(new Label
            {
                Text = GetInterfaceStr().ToString(),
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Rotation = 0,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = Color.Blue,
            });



            // The labels are added in this order below the settings text. All but the header stay
            // empty until the first timer tick fills them, about 500 ms after the page appears.
            Label lbl_currentConnection = AddOneLabel();

            Label lbl_header = AddOneLabel();
            lbl_header.Text = $"Error count:";

            Label lbl_totalmsg = AddOneLabel();
            Label lbl_totalOKMsg = AddOneLabel();
            Label lbl_totalErrorMsg = AddOneLabel();
            Label lbl_totalOpenChannelError = AddOneLabel();
            Label lbl_totalCloseChannelError = AddOneLabel();
            Label lbl_totalSendSError = AddOneLabel();
            Label lbl_totalReceiveError = AddOneLabel();
            Label lbl_totalOtherError = AddOneLabel();




            Button cmd_exit = new Button()
            {
                Text = "Exit",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
            };

            cmd_exit.Clicked += async (sender, e) =>
            {
                await _rootPage.Navigation.PopModalAsync();
            };

            ThisLayout.Children.Add(cmd_exit);


            // Run every 500 ms while the page is shown (OnAppearing).
            _refresh = () =>
            {
                // for refreshing error count
                StringBuilder sbCurrentConnection = new StringBuilder();
                Single_B10_Network b10_net = _rootPage.XMainz.B10_net;
                // A remote address equal to the configured user IP counts as a WIFI connection;
                // any other address is reported as an internet connection.
                if (b10_net.XRemoteAddr.ToString() == _config.XUsrIP)
                    sbCurrentConnection.AppendLine($"connected via WIFI");
                else
                    sbCurrentConnection.AppendLine($"connected via internet");

                sbCurrentConnection.AppendLine($"     remote addr: {b10_net.XRemoteAddr}");
                sbCurrentConnection.AppendLine($"     remote port: {b10_net.XRemotePort.ToString()}");


                sbCurrentConnection.AppendLine($"     error after switch addr: {_errorCount.ErrorMsgAfterSwitch.ToString()}");

                lbl_currentConnection.Text = sbCurrentConnection.ToString();



                lbl_totalmsg.Text = $"     Total Msg: {_errorCount.TotalMsg.ToString()}";
                lbl_totalOKMsg.Text = $"     Total OK Msg: {_errorCount.Total_OKMsg.ToString()}";
                lbl_totalErrorMsg.Text = $"     Total Error Msg: {_errorCount.Total_ErrorMsg.ToString()}";
                lbl_totalOpenChannelError.Text = $"     Open channel error: {_errorCount.TotalOpenChannelError.ToString()}";
                lbl_totalCloseChannelError.Text = $"     Close channel error: {_errorCount.TotalCloseChannelError.ToString()}";
                lbl_totalSendSError.Text = $"     Send error: {_errorCount.TotalSendError.ToString()}";
                lbl_totalReceiveError.Text = $"     Receive error: {_errorCount.TotalReceiveError.ToString()}";
                lbl_totalOtherError.Text = $"     Other error: {_errorCount.TotalOtherError.ToString()}";
                // Returning true keeps the timer running; stopping is left to the generation check
                // in OnAppearing.
                return true;
            };


        }

        // Each appearance starts a timer that stops once the page disappears.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            int shown = ++_shown;
            // The && short-circuits, so once the numbers differ the timer returns false,
            // Device.StartTimer stops it, and _refresh is not called. Example: the first
            // appearance makes _shown 1 and captures 1; disappearing makes it 2, so that timer
            // stops at its next tick. Appearing again makes it 3 and starts a new timer capturing
            // 3. If the old timer has not ticked yet, it also sees 1 ≠ 3, so only one timer keeps
            // refreshing.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => shown == _shown && _refresh());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _shown++;
        }

    }
}
