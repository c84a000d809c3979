/*
 * Shows a modal Xamarin.Forms page where the user edits a host name, a port and an internet-access
 * switch, and hands the choice back to an awaiting caller. DisplayDialogAsync builds the dialog
 * and calls ExecuteAsync. ExecuteAsync pushes the nested CP page modally and then blocks a
 * thread-pool task on an auto-reset wait handle. CP raises Exiting from its OK or Cancel button.
 * The handler stores the event arguments in Choice2 and pops the page, and the page's Disappearing
 * event then sets the handle so ExecuteAsync returns the stored result. OK closes the page only
 * when the port parses as an integer and the host name resolves as valid.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0063 // Use simple 'using' statement
//
#region using
using System;
using System.Threading.Tasks;
using RALVAVIK;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Net;
using Xamarin.Forms;
#endregion
namespace RALVAVIK.Lib3.Pages.Net
{
    #region class definition: Enter_Hostname
    /// <summary>
    /// host name dialog
    /// </summary>
    public class Enter_Hostname
    {
        #region class variables
        /// <summary>
        /// Root page whose Navigation stack is used both to push and to pop the dialog page.
        /// </summary>
        private readonly RootPage _rootPage;
        private CP _page;
        /// <summary>
        /// Signalled from the page's Disappearing handler; ExecuteAsync waits on it before reading
        /// Choice2.
        /// </summary>
        private System.Threading.EventWaitHandle _waitHandle;
        #endregion
        #region static method: DisplayDialogAsync
        public static async Task<Enter_Hostname_EventArg> DisplayDialogAsync(
            string xTitle,
            RootPage xRootPage,
            string xHostName,
            int xHostPort,
            bool XEnableInternet)
        {
            Enter_Hostname pp = new Enter_Hostname(xTitle, xRootPage, xHostName, xHostPort, XEnableInternet);
            return await pp.ExecuteAsync();
        }
        #endregion
        #region constructor: Enter_Hostname
        /// <summary>
        /// Set by C_Exiting before the page is popped; it stays null if the page disappears without
        /// Exiting having been raised.
        /// </summary>
        private Enter_Hostname_EventArg Choice2
        {
            get;
            set;
        }
        public Enter_Hostname(
            string xTitle,
            RootPage xRootPage,
            string xHostName,
            int xHostPort,
            bool xEnbleInternet)
        {
            this._rootPage = xRootPage;
            // Auto-reset, so one Set releases a single WaitOne and the handle returns to the
            // unsignalled state.
            this._waitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);
            this._page = new CP(xTitle, xRootPage, xHostName, xHostPort, xEnbleInternet);
            this._page.Exiting += C_Exiting;
            // C_Exiting assigns Choice2 before it starts the pop, and Disappearing fires during
            // the pop, so the result is already stored when the waiter is released.
            this._page.Disappearing += (sender2, e2) =>
            {
                this._waitHandle.Set();
            };
        }
        public async Task<Enter_Hostname_EventArg> ExecuteAsync()
        {
            await this._rootPage.Navigation.PushModalAsync(this._page);
            // WaitOne runs on a thread-pool task, so the UI thread stays free while the modal page
            // is shown and its buttons can still raise Exiting.
            await Task.Run(() => this._waitHandle.WaitOne());
            return Choice2;
        }
        /// <summary>
        /// Stores the result first and then pops the modal page, which in turn raises Disappearing
        /// and releases ExecuteAsync.
        /// </summary>
        private async void C_Exiting(object ss, Enter_Hostname_EventArg ee)
        {
            Choice2 = ee;
            await this._rootPage.Navigation.PopModalAsync();
        }
        #endregion
        #region embedded class be displayed: CP
        public class CP : ContentPage
        {
            public event EventHandler<Enter_Hostname_EventArg> Exiting;
            /// <summary>
            /// Raises Exiting with the given result; when no handler is attached, nothing happens.
            /// </summary>
            protected virtual void OnExiting(Enter_Hostname_EventArg ee)
            {
                if (Exiting != null)
                {
                    Exiting(this, ee);
                }
            }
            public CP(string xTitle, RootPage xRootPage, string xHostName, int xHostPort, bool xEnableInternet)
            {
                NetInfo ni = new NetInfo();
                Single_B10_Network nw = xRootPage.XMainz.B10_net;
                //
                StackLayout st = new StackLayout();
                Content = st;
                st.Padding = 10.0;
                //
                st.Children.Add(new Label
                {
                    Text = xTitle,
                    FontSize = 30,
                });
                //
                st.Children.Add(new Label
                {
                    Text = "",
                });
                //
                TableView _tv = new TableView();
                st.Children.Add(_tv);
                _tv.Intent = TableIntent.Data;
                //
                TableSection _sc = new TableSection();
                _tv.Root = new TableRoot();
                _tv.Root.Add(_sc);
                //
                // add hostName entry
                EntryCell _hostName
                    = new EntryCell
                    {
                        Label = "host name: ",
                        Placeholder = xHostName,
                        Text = xHostName,
                    };
                _sc.Add(_hostName);
                //
                // add hostPort entry
                EntryCell _hostPort
                    = new EntryCell
                    {
                        Label = "host port",
                        Placeholder = xHostPort.ToString(),
                        Text = xHostPort.ToString(),
                    };
                _sc.Add(_hostPort);
                //
                // add enable Internet
                SwitchCell _enableInternet
                    = new SwitchCell
                    {
                        Text = "Emable internet access",
                        On = xEnableInternet,
                    };
                _sc.Add(_enableInternet);
                //
                Label _resolvedIP
                    = new Label()
                    {
                        Text = "resolved IP:",
                    };
                st.Children.Add(_resolvedIP);
                //
                Button _resolveHostName = new Button()
                {
                    Text = "try to resolve hostname",
                };
                // Resolves the entered host name through HostName_Ip and shows its Diag text,
                // without closing the dialog.
                _resolveHostName.Clicked += (ss, ee) =>
                {
                    HostName_Ip xx = new HostName_Ip(_hostName.Text);
                    _resolvedIP.Text = xx.Diag;
                };
                st.Children.Add(_resolveHostName);
                //
                Button _Ok = new Button()
                {
                    Text = "OK",
                };
                // On OK, the port text must parse with Convert.ToInt32 and the host name must be
                // Valid, otherwise the dialog stays open. For example, "8080" gives 8080, while
                // "abc" throws and shows the port message.
                _Ok.Clicked += (ss, ee) =>
                {
                    try
                    {
                        int _ppp = Convert.ToInt32(_hostPort.Text);
                        HostName_Ip ipp = new HostName_Ip(_hostName.Text);
                        _resolvedIP.Text = ipp.Diag;
                        // When the host is not valid, only the Diag text is updated and the page
                        // stays open for another attempt.
                        if (ipp.Valid)
                        {
                            try
                            {
                                // The port is parsed a second time from the same text. Exceptions
                                // from Exiting handlers are caught here and ignored, so they never
                                // reach the outer port-error message.
                                this.OnExiting(new Enter_Hostname_EventArg
                                {
                                    HostName = _hostName.Text,
                                    HostPort = Convert.ToInt32(_hostPort.Text),
                                    EnableInternet = _enableInternet.On,
                                    Cancelled = false,
                                });
                            }
                            catch { }
                        }
                    }
                    catch 
                    {
                        _resolvedIP.Text = "port number [" + _hostPort.Text + "] is not valid";
                    }
                };
                st.Children.Add(_Ok);
                //
                Button _Cancel = new Button()
                {
                    Text = "Cancel",
                };
                // Cancel fills only Cancelled = true. HostName stays null, while HostPort and
                // EnableInternet keep their default values 0 and false.
                _Cancel.Clicked += (ss, ee) =>
                {
                    this.OnExiting(new Enter_Hostname_EventArg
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
    /// Result of the dialog; HostName, HostPort and EnableInternet are only filled when Cancelled
    /// is false.
    /// </summary>
    public class Enter_Hostname_EventArg: EventArgs
    {
        public string HostName
        {
            get;
            set;
        }
        public int HostPort
        {
            get;
            set;
        }
        public bool EnableInternet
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
