/*
 * Shows a modal page that displays a chosen device and lets the user confirm it, ask to change its
 * IP, or cancel, and returns the choice as a SelectOption_enum. It uses the same pattern as the IP
 * entry dialog. The constructor builds a private CP page and hooks its Exiting and Disappearing
 * events. ExecuteAsync pushes the page and waits on an auto-reset handle that is set when the page
 * disappears, and C_Exiting stores the choice before popping. Confirm succeeds only after the user
 * picks a communication interface whose subnet contains the device's IP.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using Xamarin.Forms;

using RALVAVIK.Lib.Devices.UsrDevice;
using RALVAVIK.Lib;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Diag;
using RALVAVIK.Lib.Comm;

namespace RALVAVIK.Lib3.Pages.UsrDevice
{
    public class SelectOption_EventArg : System.EventArgs
    {
        public SelectOption_enum Choice{get;set;}
    }

    // event based modal dialog
    public class SelectOption
    {
        // data member
        private readonly RootPage _rootPage;
        private readonly UsrSetting _usr;
        private CP _page;
        /// <summary>
        /// Auto-reset and unset at the start; only Disappearing releases it.
        /// </summary>
        private EventWaitHandle _waitHandle;

        // external interface
        static public async Task<SelectOption_enum> DisplayDialogAsync(RootPage xRootPage, UsrSetting selectedDevice)
        {
            SelectOption dialog = new SelectOption(xRootPage, selectedDevice);
            return await dialog.ExecuteAsync();
        }


        // property
        private SelectOption_enum Choice2 { get; set; }


        // ctor
        public SelectOption(RootPage xRootPage, UsrSetting selectedDevice)
        {
            this._rootPage = xRootPage;
            this._usr = selectedDevice;
            this._waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            // create page
            _page = new CP(_rootPage, this._usr);
            _page.Exiting += this.C_Exiting;

            _page.Disappearing += (sender2, e2) =>
            {
                _waitHandle.Set();
            };
        }

        // async execution
        public async Task<SelectOption_enum> ExecuteAsync()
        {
            await _rootPage.Navigation.PushModalAsync(_page);
            // The blocking wait runs on a pool thread, so the UI thread stays free for the page's
            // buttons and alerts.
            await Task.Run(() => _waitHandle.WaitOne());
            return Choice2;
        }


        // local function
        private async void C_Exiting(object ss, SelectOption_EventArg ee)
        {
            // Set before popping, since the pop raises Disappearing and so lets ExecuteAsync
            // return.
            this.Choice2 = ee.Choice;
            await _rootPage.Navigation.PopModalAsync();
        }


        // === inner class ===
        private class CP : ContentPage
        {
            public event EventHandler<SelectOption_EventArg> Exiting;
            protected virtual void OnExiting(SelectOption_EventArg ee)
            {
                // Copying the delegate to a local means a handler removed during the call cannot
                // make it null between the check and the invoke.
                EventHandler<SelectOption_EventArg> xEvent = Exiting;
                xEvent?.Invoke(this, ee);
            }



            public CP(RootPage xRootPage, UsrSetting selectedDevice)
            {
                // box
                var content = new StackLayout();
                this.Content = content;
                content.Padding = 10;


                // display selected device
                // title
                content.Children.Add(new Label() { Text = "Selected device", FontSize = 30 });
                content.Children.Add(new Label() { Text = "" });
                // KeyInfo is shown as given; the page has no field to edit it.
                content.Children.Add(new Label() { Text = selectedDevice.KeyInfo, FontSize = 15 });


                // OK button
                var ok = new Button() { Text = "Confirm selection" };
                ok.Clicked += async (object ss, EventArgs ee) =>
                {
                    // Confirm exits only when the device IP is in the host interface's subnet
                    // under its mask. Otherwise the alert is shown and the dialog stays open, as it
                    // does when the interface choice is cancelled.
                    var commInterface = await Fun.SelectComInterface(this);
                    if (commInterface == null) return;
                    // The device's stored IP is tested against the chosen interface's host address
                    // and mask.
                    var ip = selectedDevice.XUsrIP;
                    if(!ip.IsSameSubnet( new IPAddressX( commInterface.HostIP), new IPAddressX(commInterface.Mask)))
                    {
                        // Passing null as the accept text gives a single-button alert; its bool
                        // result is not used.
                        var ff = await this.DisplayAlert("alert", "Device is not on same subnet\nneed to change IP", null, "OK");
                        return;
                    }

                    this.OnExiting(new SelectOption_EventArg() { Choice = SelectOption_enum.Select });
                };
                content.Children.Add(ok);

                // change IP button
                var changeIP = new Button() { Text = "Change IP" };
                changeIP.Clicked += (object ss, EventArgs ee) =>
                {
                    // Change IP closes at once, with no checks; what to do with that choice is up
                    // to the caller.
                    this.OnExiting(new SelectOption_EventArg() { Choice = SelectOption_enum.ChangeIP });
                };
                content.Children.Add(changeIP);


                // cancel
                var cancel = new Button() { Text = "Cancel" };
                cancel.Clicked += async (object ss, EventArgs ee) =>
                {
                    // The info alert is awaited first, so the page closes only after the user
                    // dismisses it.
                    await this.DisplayAlert(title: "Info", message: "quit without selection", cancel: "OK");
                    this.OnExiting(new SelectOption_EventArg() { Choice = SelectOption_enum.Cancel });
                };
                content.Children.Add(cancel);
            }
        }
    }
}
