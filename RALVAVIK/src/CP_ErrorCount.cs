/*
 * Diagnostic page showing the phone's network interface towards the B10 device and a set of
 * message and error counters. The interface text is built once in the constructor from the network
 * object held by Mainz. Each counter label is data-bound through the page itself: BindingContext
 * is the page, and the binding paths go through the ErrorCount property to the view model taken
 * from Mainz.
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
    public class CP_ErrorCount : PageTemplate
    {
        /// <summary>
        /// Set once in the constructor from Mainz; the binding paths "ErrorCount.…" reach it
        /// through the public property below.
        /// </summary>
        ErrorCount_ViewModel _errorCount;

        // for binding error count
        public ErrorCount_ViewModel ErrorCount { get { return _errorCount; } }


        RootPage _rootPage;

        // --------------------------

        StringBuilder GetInterfaceStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"     Interface on Andriod device:");
            Single_B10_Network b10_net = _rootPage.XMainz.B10_net;

            // The interface is looked up for the B10 remote address. When none is found, only a
            // short notice is written and the device section is skipped.
            CommInterface xci = StaticFun.GetCommInterface(b10_net.XRemoteAddr);

            if (xci == null)
                sb.AppendLine($"     no interface found");
            else
            {


                sb.AppendLine($"     ip addr: [{Conv.NonBlank(xci.HostIP.ToString())}]");
                sb.AppendLine($"     broadcast: [{Conv.NonBlank(xci.Broadcast.ToString())}]");
                sb.AppendLine($"     gateway: [{Conv.NonBlank(xci.Gateway.ToString())}]");


                sb.AppendLine();
                sb.AppendLine($"     B10/B12 device:");

                sb.AppendLine($"     ip addr: [{Conv.NonBlank(b10_net.XRemoteAddr)}]");
                sb.AppendLine($"     port: [{b10_net.XRemotePort.ToString()}]");
                sb.AppendLine();
            }

            return sb;
        }


        // ----------
        void AddOneLabel(String xBindingSource, String msgFormat)
        {
            var _LabelXX = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Rotation = 0,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = Color.Blue,
                IsVisible = true
            };

            ThisLayout.Children.Add(_LabelXX);
            _LabelXX.SetBinding(Label.TextProperty, xBindingSource, stringFormat: msgFormat);

        }

        // --------------------------

        public CP_ErrorCount(RootPage xRootPage) : base("Diagnostic")
        {



            _rootPage = xRootPage;
            _errorCount = xRootPage.XMainz.ErrorCount;

            // binding context and event registration
            BindingContext = this;

            // navigation part
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);


            // --------------------------
            // Add some other page context
            ThisLayout.Children.Add(new Label
            {
                Text = GetInterfaceStr().ToString(),
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Rotation = 0,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = Color.Blue,
            });



            AddOneLabel("ErrorCount.TotalMsg", "     Total Msg: {0}");
            AddOneLabel("ErrorCount.Total_OKMsg", "     Total OK Msg: {0}");
            AddOneLabel("ErrorCount.Total_ErrorMsg", "     Total Error Msg: {0}");
            AddOneLabel("ErrorCount.TotalOpenChannelError", "     Open Channel Error: {0}");
            AddOneLabel("ErrorCount.TotalCloseChannelError", "     Close Channel Error: {0}");
            AddOneLabel("ErrorCount.TotalSendError", "     Send Error: {0}");
            AddOneLabel("ErrorCount.TotalReceiveError", "     Receive Error: {0}");
            AddOneLabel("ErrorCount.TotalOtherError", "     Other Error: {0}");



            ThisLayout.Children.Add(new Label { Text = " " });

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

        }
    }
}
