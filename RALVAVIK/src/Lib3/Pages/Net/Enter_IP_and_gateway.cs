/*
 * Modal dialog for editing a device address, port and gateway, where the user types only the last
 * octet of each address and the first three octets come from the local interface.
 * DisplayDialogAsync builds an instance and awaits ExecuteAsync, which pushes the CP page modally
 * and then blocks a worker thread on an auto-reset handle. OK or Cancel on CP raises Exiting,
 * C_Exiting stores the result in Choice2 and pops the page, and the page's Disappearing event sets
 * the handle so ExecuteAsync returns Choice2. The page and handle are created once per instance in
 * the constructor.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0063 // Use simple 'using' statement
//
#region using
using System;
using System.Text;
using System.Threading.Tasks;
using RALVAVIK;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Diag;
using RALVAVIK.Lib.Net;
using Xamarin.Forms;
#endregion
namespace RALVAVIK.Lib3.Pages.Net
{
    #region class definition: Enter_IP_and_gateway
    public class Enter_IP_and_gateway
    {
        #region class variables
        private readonly RootPage _rootPage;
        private CP _page;
        /// <summary>
        /// Shared between the Disappearing handler, which sets it, and ExecuteAsync, which waits on
        /// it.
        /// </summary>
        private System.Threading.EventWaitHandle _waitHandle;
        #endregion
        #region static method: DisplayDialogAsync
        /// <summary>
        /// Shows the address dialog modally and waits for it to close. Address and Gateway keep the
        /// first three octets of the device's first interface and take only the last octet from the
        /// user.
        /// </summary>
        public static async Task<Enter_IP_and_gateway_EventArg> DisplayDialogAsync(
            string xTitle,
            RootPage xRootPage,
            string xOriginalAddr,
            int xOriginalPort,
            string xGateway)
        {
            Enter_IP_and_gateway pp = new Enter_IP_and_gateway(xTitle, xRootPage, xOriginalAddr, xOriginalPort, xGateway);
            return await pp.ExecuteAsync();
        }
        #endregion
        #region constructor: Enter_IP_and_gateway
        /// <summary>
        /// Only C_Exiting assigns this, so it stays null if the page disappears before OK or Cancel
        /// raised Exiting.
        /// </summary>
        private Enter_IP_and_gateway_EventArg Choice2
        {
            get;
            set;
        }
        public Enter_IP_and_gateway(
            string xTitle,
            RootPage xRootPage,
            string xOriginalAddr,
            int xOriginalPort,
            string xGateway)
        {
            this._rootPage = xRootPage;
            // Auto-reset, so one Disappearing signal releases one waiting ExecuteAsync.
            this._waitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);
            this._page = new CP(xTitle, xRootPage, xOriginalAddr, xOriginalPort, xGateway);
            this._page.Exiting += C_Exiting;
            // Any disappearance of the page releases the wait, not only the pop done by C_Exiting.
            this._page.Disappearing += (sender2, e2) =>
                {
                    this._waitHandle.Set();
                };
        }
        public async Task<Enter_IP_and_gateway_EventArg> ExecuteAsync()
        {
            await this._rootPage.Navigation.PushModalAsync(this._page);
            // Waits on a worker thread so the UI thread can still process the page and the
            // PopModalAsync call.
            await Task.Run(() => this._waitHandle.WaitOne());
            return Choice2;
        }
        /// <summary>
        /// Choice2 has to be set before the pop, because the pop raises Disappearing, which
        /// releases ExecuteAsync.
        /// </summary>
        private async void C_Exiting(object ss, Enter_IP_and_gateway_EventArg ee)
        {
            Choice2 = ee;
            await this._rootPage.Navigation.PopModalAsync();
        }
        #endregion
        #region embedded class be displayed: CP
        public class CP : ContentPage
        {
            public event EventHandler<Enter_IP_and_gateway_EventArg> Exiting;
            /// <summary>
            /// With no handler attached, OK and Cancel do nothing and the page stays open.
            /// </summary>
            protected virtual void OnExiting(Enter_IP_and_gateway_EventArg ee)
            {
                if (Exiting != null)
                {
                    Exiting(this, ee);
                }
            }
            public CP(string xTitle, RootPage xRootPage, string xOriginalAddr, int xOriginalPort, string xGateway)
            {
                NetInfo ni = new NetInfo();
                Single_B10_Network nw = xRootPage.XMainz.B10_net;
                // The first interface's host IP supplies the subnet prefix for both labels and
                // both results, which assumes an IPv4 address with four bytes.
                CommInterface intface = ni.FirstCommInterface;
                // baddr supplies the three-octet prefix shown in both address labels; the OK
                // handler reads HostIP again for the results.
                byte[] baddr = intface.HostIP.GetAddressBytes();
                // Only the fourth byte of the passed address is kept; its own prefix is dropped.
                // If the interface is a.b.c.5 and xOriginalAddr ends in 37, the cell is labelled
                // "IP address: a.b.c." and holds 37.
                int _lastDigit = new IPAddressX(xOriginalAddr).GetAddressBytes()[3];
                // Same for the gateway: only its last byte is shown and edited, under the
                // interface's prefix.
                int _gateLastDigit = new IPAddressX(xGateway).GetAddressBytes()[3];
                //
                StackLayout st = new StackLayout();
                Content = st;
                st.Padding = 10.0;
                //
                st.Children.Add(new Label { Text = xTitle, FontSize = 30, });
                //
                st.Children.Add(new Label { Text = "", });
                //
                TableView _tv = new TableView();
                st.Children.Add(_tv);
                _tv.Intent = TableIntent.Data;
                //
                TableSection _sc = new TableSection();
                _tv.Root = new TableRoot();
                _tv.Root.Add(_sc);
                //
                EntryCell _lastDigitCell = new EntryCell
                {
                    Label = "IP address: " + baddr[0].ToString()  + "." + baddr[1].ToString() + "." + baddr[2].ToString() + ".",
                    Placeholder = _lastDigit.ToString(),
                    Text = _lastDigit.ToString(),
                };
                _sc.Add(_lastDigitCell);
                //
                EntryCell _portCell = new EntryCell
                {
                    Label = "port: ",
                    Placeholder = xOriginalPort.ToString(),
                    Text = xOriginalPort.ToString(),
                };
                _sc.Add(_portCell);
                //
                EntryCell _gatewayLastDigitCell = new EntryCell
                {
                    Label = "IP address: " + baddr[0].ToString() + "." + baddr[1].ToString() + "." + baddr[2].ToString() + ".",
                    Placeholder = _gateLastDigit.ToString(),
                    Text = _gateLastDigit.ToString(),
                };
                _sc.Add(_gatewayLastDigitCell);
                //
                TextCell _errorMsg = new TextCell()
                {
                    Text = "",
                };
                _sc.Add(_errorMsg);
                //
                Button _Ok = new Button()
                {
                    Text = "OK",
                };
                _Ok.Clicked += (ss, ee) =>
                {
                    StringBuilder sb = new StringBuilder();
                    // sb is cleared after each error so a later message does not start with old
                    // text.
                    if (!IP_entry.validDigit(_lastDigitCell.Text, sb))
                    {
                        _errorMsg.Text = sb.ToString();
                        sb.Length = 0;
                        return;
                    }
                    if (!IP_entry.validDigit(_gatewayLastDigitCell.Text, sb))
                    {
                        _errorMsg.Text = sb.ToString();
                        sb.Length = 0;
                        return;
                    }
                    // Each result starts from the interface address with only byte 3 replaced.
                    // With interface a.b.c.5 and typed 37, bb becomes a.b.c.37; the gateway is
                    // built the same way in its own array gg.
                    byte[] bb = intface.HostIP.GetAddressBytes();
                    bb[3] = (byte)Convert.ToInt32(_lastDigitCell.Text);
                    byte[] gg = intface.HostIP.GetAddressBytes();
                    gg[3] = (byte)Convert.ToInt32(_gatewayLastDigitCell.Text);
                    // A non-numeric port makes Convert throw inside this try; the page then stays
                    // open and says so.
                    try
                    {
                        // The address strings are built from the byte arrays with
                        // System.Net.IPAddress, so for four bytes they come out in dotted-decimal
                        // form.
                        this.OnExiting(new Enter_IP_and_gateway_EventArg
                        {
                            Address = new System.Net.IPAddress(bb).ToString(),
                            Port = Convert.ToInt32(_portCell.Text),
                            Gateway = new System.Net.IPAddress(gg).ToString(),
                            Cancelled = false,
                        });
                    }
                    catch { _errorMsg.Text = "port number [" + _portCell.Text + "] is not valid"; }
                };
                st.Children.Add(_Ok);
                //
                Button _Cancel = new Button()
                {
                    Text = "Cancel",
                };
                // Cancel skips all validation; the result has Cancelled true, Address and Gateway
                // null, and Port 0.
                _Cancel.Clicked += (ss, ee) =>
                {
                    this.OnExiting(new Enter_IP_and_gateway_EventArg
                    {
                        Cancelled = true,
                    });
                };
                st.Children.Add(_Cancel);
            }
        }
        #endregion
    }
    #endregion
    /// <summary>
    /// Dialog result. Address and Gateway are dotted strings and are null when Cancelled is true.
    /// </summary>
    public class Enter_IP_and_gateway_EventArg: EventArgs
    {
        public string Address
        {
            get;
            set;
        }
        public int Port
        {
            get;
            set;
        }
        public string Gateway
        {
            get;
            set;
        }
        public bool Cancelled
        {
            get;
            set;
        }
    }
}
