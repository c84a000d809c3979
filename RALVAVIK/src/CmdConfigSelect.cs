/*
 * Adds a menu button that lists the preset books by name. On a choice, it installs a fresh book
 * from the matching factory, saves the configuration, regenerates the room pages and shows page 0.
 * The side menu is closed whether or not a choice was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    /// <summary>
    /// Menu button that replaces the book with one of the preset books, saves it and rebuilds the
    /// rooms.
    /// </summary>
    public class CmdConfigSelect : CmdButton
    {
        private static readonly Dictionary<string, Func<ClsControlBook>> _books = new Dictionary<string, Func<ClsControlBook>>
        {
            { "all toggle switches", Preset_B10.Config_All_Toggle },
            { "all scene switches", Preset_B10.Config_All_SceneSwitch },
            { "half toggle switches", Preset_B10.Config_Half_Toggle },
            { "tester", Preset_B10.Config_Tester },
            { "demo case", Preset_B10.Config_DemoCase },
            { "valvivel project (predefined page)", Preset_B10.Config_valviVelProject_old },
        };

        public CmdConfigSelect(RootPage xRootPage)
        {
            Text = "select config";
            Clicked += async (ss, ee) =>
            {
                var action = await xRootPage.DisplayActionSheet("Select config", "Cancel", null, _books.Keys.ToArray());
                // A null result or the "Cancel" text is not a key of _books, so neither one
                // changes the book.
                if (action != null && _books.ContainsKey(action))
                {
                    var _storage = xRootPage.XMainz.XConfigStorage;
                    _storage.XConfig.XBook = _books[action]();
                    _storage.SaveConfig();
                    // The rooms are rebuilt only after the save, from the book just installed.
                    await xRootPage.XMainz.XGenerate_RoomsDP_from_Config();
                    xRootPage.Set_homepage(0);
                }
                xRootPage.IsPresented = false;
            };
        }
    }
}
