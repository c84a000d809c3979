/*
 * Asks the user, by action sheet on the given page, to pick something. SelectComInterface lists
 * the interfaces NetInfo reports, skips the prompt when there is one or none, and maps the chosen
 * host IP text back to its interface.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using RALVAVIK.Lib.Net;

namespace RALVAVIK.Lib3.Pages {
    public class Fun {
        public static async System.Threading.Tasks.Task<CommInterface> SelectComInterface(Page xPage) {
            NetInfo netinfo = new NetInfo();
            var _infs = netinfo.CommInterfaces;
            string[] _choice;
            // With no interfaces the result is null, and a lone interface is returned without
            // asking.
            if (_infs.Count == 0) return null;
            if (_infs.Count == 1) return _infs.ElementAt(0);
            _choice = new string[_infs.Count];
            for (int i = 0; i < _infs.Count; i++) {
                _choice[i] = _infs.ElementAt(i).HostIP.ToString();
            }
            
            string action = await xPage.DisplayActionSheet("select interface", "cancel", null, _choice);
            if (action == "cancel") return null;
            for (int i = 0; i < _infs.Count; i++) {
                // Matching is by IP string, so two interfaces with the same IP text resolve to the
                // first; cancel or no match gives null.
                if (_infs.ElementAt(i).HostIP.ToString() == action) {
                    return _infs.ElementAt(i);
                }
            }
            return null;
        }
        public static async System.Threading.Tasks.Task<int> ActionOnSelectedUsr(Page xPage) {
            string action = await xPage.DisplayActionSheet("select interface", "cancel", null, "Confirm Selection 2", "Change IP 2");
            if (action == "cancel") return 0;
            await xPage.DisplayAlert("selection", action, "OK");
            // Returns 0 whatever was picked; the choice is only shown in the alert.
            return 0;
        }
    }
}
