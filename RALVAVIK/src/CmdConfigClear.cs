using System;
using Xamarin.Forms;

using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    /// <summary>
    /// Menu button that removes the stored config file and goes back to the book a start without
    /// a config file uses.
    /// </summary>
    public class CmdConfigClear : CmdButton
    {
        public CmdConfigClear(RootPage xRootPage)
        {
            Text = "clear config";
            Clicked += async (ss, ee) =>
            {
                var _storage = xRootPage.XMainz.XConfigStorage;
                _storage.RemoveConfig();
                _storage.XConfig.XBook = Preset_B10.Config_valviVelProject();
                // The file is gone, so this rebuilds the rooms from the book set above.
                await xRootPage.XMainz.XGenerate_RoomsDP_from_Config();
                xRootPage.Set_homepage(0);
                xRootPage.IsPresented = false;
            };
        }
    }
}
