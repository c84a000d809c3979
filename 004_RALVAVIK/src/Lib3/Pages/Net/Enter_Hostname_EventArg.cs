using System;
using RALVAVIK.Lib.Net;
using RALVAVIK.Lib.Diag;

using Xamarin.Forms;

namespace RALVAVIK.Lib3.Pages.Net
{
    /// <summary>
    /// Result holder with no logic; HostName is null and HostPort 0 unless set.
    /// </summary>
    public class Enter_Hostname_EventArg : System.EventArgs
    {
        public String HostName { get; set; }
        public int HostPort { get; set; }
        public bool EnableInternet { get; set; }
        public bool Cancelled { get; set; }
    }
}
