using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// Menu button with the control point actions the Android toolbar offers: add a toggle
    /// switch, a scene switch or a dimmer slide to the current page.
    /// </summary>
    public class CmdControlPoint : CmdButton
    {
        public CmdControlPoint(Page xCurrentPage, RootPage xRootPage)
        {
            Text = "control points";
            Clicked += async (ss, ee) =>
            {
                var action = await xCurrentPage.DisplayActionSheet("Control points", "Cancel", null, "Add toggle switch", "Add scene switch", "Add dimmer slide");
                xRootPage.IsPresented = false;
                switch (action)
                {
                    case "Add toggle switch":
                        await ControlPointAction.AddToggleSwitchAsync(xRootPage);
                        break;
                    case "Add scene switch":
                        await ControlPointAction.AddSceneSwitchAsync(xRootPage);
                        break;
                    case "Add dimmer slide":
                        await ControlPointAction.AddDimmerSlideAsync(xRootPage);
                        break;
                }
            };
        }
    }
}
