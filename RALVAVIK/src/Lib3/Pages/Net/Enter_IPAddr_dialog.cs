/*
 * Shows a modal page where the user edits the last octet of the host's IP address and a port, then
 * hands the result back to an awaiting caller. DisplayDialogAsync builds an Enter_IPAddr, whose
 * constructor creates the inner CP page and hooks its Exiting and Disappearing events.
 * ExecuteAsync pushes the page and then waits on an auto-reset handle that Disappearing sets. The
 * OK and Cancel buttons raise Exiting, and its handler stores the result in Choice2 before popping
 * the page, so the value is in place when the wait ends.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Diag;
using System.Net;
using Xamarin.Forms;

namespace RALVAVIK.Lib3.Pages.Net
{
    /// <summary>
    /// Result of the dialog. On cancel only Cancelled is set, so Address stays null and Port stays
    /// 0.
    /// </summary>
    public class Enter_IPAddr_EventArg : System.EventArgs
    {
        public String Address { get; set; }
        public int Port { get; set; }
        public bool Cancelled { get; set; }
    }

    // event based modal dialog
    public class Enter_IPAddr
    {
        // external interface
        static public async Task<Enter_IPAddr_EventArg> DisplayDialogAsync(string xTitle, RootPage xRootPage)
        {
            // Each call builds a fresh dialog and page, so no state carries over from one call to
            // the next.
            Enter_IPAddr dialog = new Enter_IPAddr(xTitle, xRootPage);
            return await dialog.ExecuteAsync();
        }


        // data member
        private readonly RootPage _rootPage;
        private CP _page;
        /// <summary>
        /// Auto-reset and initially unset, so the wait in ExecuteAsync blocks until the page
        /// disappears.
        /// </summary>
        private EventWaitHandle _waitHandle;

        // property
        private Enter_IPAddr_EventArg Choice2 { get; set; }


        // ctor
        public Enter_IPAddr(string xTitle, RootPage  xRootPage )
        {
            this._rootPage = xRootPage;
            this._waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            // create page
            _page = new CP(xTitle, xRootPage);
            // Exiting carries the user's choice, but the page never closes itself: this handler
            // pops it.
            _page.Exiting += this.C_Exiting;

            // Any disappearance of the page releases ExecuteAsync. If that happens without
            // Exiting, Choice2 is still null and the caller gets null.
            _page.Disappearing += (sender2, e2) =>
            {
                _waitHandle.Set();
            };
        }

        // async execution
        public async Task<Enter_IPAddr_EventArg> ExecuteAsync()
        {
            await _rootPage.Navigation.PushModalAsync(_page);
            // WaitOne blocks, so it runs on a pool thread and leaves the UI thread free to show
            // the page and run its buttons.
            await Task.Run(() => _waitHandle.WaitOne());
            return Choice2;
        }


        // local function
        private async void C_Exiting(object ss, Enter_IPAddr_EventArg ee)
        {
            // Stored before the pop, because popping raises Disappearing, which releases
            // ExecuteAsync to read Choice2.
            this.Choice2 = ee;
            await _rootPage.Navigation.PopModalAsync();
        }
    

        // == inner class ===
        public class CP : ContentPage
        {
            public event EventHandler<Enter_IPAddr_EventArg> Exiting;
            protected virtual void OnExiting(Enter_IPAddr_EventArg ee)
            {
                Exiting?.Invoke(this, ee);
            }


            /// <summary>
            /// Builds the form. The defaults come from the saved user IP and port in the
            /// configuration, and the address prefix comes from the first network interface's host
            /// address.
            /// </summary>
            public CP(string xTitle, RootPage xRootPage)
            {
                // to store net default if any
                var n1 = xRootPage.XMainz.XConfigStorage.XConfig.XUsrIP;
                var n2 = xRootPage.XMainz.XConfigStorage.XConfig.XUsrPort;

                // estimate default net to use in IP address and path
                NetInfo local_net = new NetInfo();
                RALVAVIK.Lib.Comm.Single_B10_Network _cur_net = xRootPage.XMainz.B10_net;
                CommInterface intface = local_net.FirstCommInterface;
                // The first three bytes form the fixed prefix shown in the IP label, and only the
                // fourth is editable.
                var position = intface.HostIP.GetAddressBytes();
                // use last digit as default
                int default_last_digit = new IPAddressX(n1).GetAddressBytes()[3];
                int default_port = n2;

                // box
                var content = new StackLayout();
                this.Content = content;
                content.Padding = 10;

                // title
                content.Children.Add(new Label() { Text = xTitle, FontSize = 30 });
                content.Children.Add(new Label() { Text = "" });

                // change host last IP digit
                var tv = new TableView() { Intent = TableIntent.Settings };
                content.Children.Add(tv);

                var tsOptions = new TableSection();
                tv.Root = new TableRoot();
                tv.Root.Add(tsOptions);

                // The label reads like "IP address: a.b.c." and the cell holds the saved last
                // octet as both text and placeholder.
                var _lastDigit = new EntryCell { Label = "IP address: " + position[0].ToString() + "." + position[1].ToString() + "." + position[2].ToString() + ".", Placeholder = default_last_digit.ToString(), Text = default_last_digit.ToString() };
                tsOptions.Add(_lastDigit);

                var _port = new EntryCell { Label = "port: ", Placeholder = default_port.ToString(), Text = default_port.ToString() };
                tsOptions.Add(_port);

                var _errorMsg = new TextCell() { Text = ""};
                tsOptions.Add(_errorMsg);


                var ok = new Button() { Text = "OK" };
                ok.Clicked += (object ss, EventArgs ee) =>
                {

                    // Collects validDigit's error text, which is shown and then cleared for the
                    // next press.
                    StringBuilder xS = new StringBuilder();


                    // check last digit validity
                    if (IP_entry.validDigit(_lastDigit.Text, xS) == false)
                    {
                        // The dialog stays open, so the user can correct the value and press OK
                        // again.
                        _errorMsg.Text = xS.ToString();
                        xS.Clear();
                    }
                    else
                    {
                        // update _address
                        byte[] xbyte = intface.HostIP.GetAddressBytes();
                        xbyte[3] = (byte)Convert.ToInt32(_lastDigit.Text);

                        // A port that is not an integer makes Convert.ToInt32 throw. The catch
                        // then leaves the dialog open and says so.
                        try
                        {
                            // The port is converted while the argument is being built, so a bad
                            // port throws before OnExiting runs and Exiting is never raised.
                            this.OnExiting(new Enter_IPAddr_EventArg() { Address = new IPAddress(xbyte).ToString(), Port = Convert.ToInt32(_port.Text), Cancelled = false });
                        }
                        catch { _errorMsg.Text = "port number [" + _port.Text + "] is not valid"; }
                    }
                };
                content.Children.Add(ok);


                // cancel
                var cancel = new Button() { Text = "Cancel" };
                cancel.Clicked += (object ss, EventArgs ee) =>
                {
                    // Cancel closes through the same Exiting path, so the caller still gets a
                    // non-null result, with Cancelled true.
                    this.OnExiting(new Enter_IPAddr_EventArg() { Cancelled = true });
                };
                content.Children.Add(cancel);

            }
        }
    }
}
