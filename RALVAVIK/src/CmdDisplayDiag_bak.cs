/*
 * Adds a button that builds a plain-text report on the phone's chosen network interface and on the
 * B10 connection, then shows it on a diagnostic page. The interface block comes first. When
 * SelectComInterface yields null, only a "no interface found" line is written. The B10 block
 * (remote address, port, channel status and transaction counts) is always added.
 */
using System;
using System.Text;
using Xamarin.Forms;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib3.Pages;
using RALVAVIK.Lib.Tools;
using RALVAVIK.Lib.Net;

namespace RALVAVIK
{
    public class CmdDisplayDiag_bak : CmdButton
    {
        public CmdDisplayDiag_bak(RootPage xRootPage)
        {
            Text = "display diag msg";
            ImageSource = "andriod_normal.png";
            Clicked += async (ss, ee) =>
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Interface on Andriod device:");
                CommInterface inf = await Fun.SelectComInterface(xRootPage.XNavigationPage.CurrentPage);
                if (inf == null)  sb.AppendLine("\t\tno interface found");
                else 
                {
                    sb.AppendLine("\t\tip addr: [" + inf.HostIP.ToString().NonBlank() + "]");
                    sb.AppendLine("\t\tbroadcast: [" + inf.Broadcast.ToString().NonBlank() + "]");
                    sb.AppendLine("\t\tgateway: [" + inf.Gateway.ToString().NonBlank() + "]");
                }
                Single_B10_Network _b10_net = xRootPage.XMainz.B10_net;
                sb.AppendLine("B10 device:");
                sb.AppendLine("\t\tip addr: [" + _b10_net.XRemoteAddr.NonBlank() + "]");
                sb.AppendLine("\t\tport: [" + _b10_net.XRemotePort + "]");
                sb.AppendLine("\t\ttcp status: " + _b10_net.XChannelStatus);
                sb.AppendLine("\t\tTransaction: \n" + _b10_net.XErrorCount.Diag);
                // The report is handed over as the StringBuilder itself, after every line has been
                // appended.
                await XDisplayPage(new CP_DiagPage("diagnostic display", sb, xRootPage) , xRootPage);
            };
        }
    }
}
