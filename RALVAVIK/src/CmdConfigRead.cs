using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// Menu button that reads the stored config file again and rebuilds the rooms from its book.
    /// </summary>
    public class CmdConfigRead : CmdButton
    {
        public CmdConfigRead(RootPage xRootPage)
        {
            Text = "read config";
            Clicked += async (ss, ee) =>
            {
                // Without a readable file the config in memory is kept and the rooms are rebuilt
                // from it.
                await xRootPage.XMainz.XGenerate_RoomsDP_from_Config();
                xRootPage.Set_homepage(0);
                xRootPage.IsPresented = false;
            };
        }
    }
}
