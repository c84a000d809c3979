/*
 * Enumerates six control point kinds, covering toggle, scene, dimmer and up/down variants, with
 * explicit values starting at zero.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0063 // Use simple 'using' statement
#region using
using System.Xml.Serialization;
#endregion
namespace RALVAVIK.NSControlPoint
{
    public enum ControlPoint_Types
    {
        ToggleSwitchType = 0,
        SceneSwitchType = 1,
        SlideDimmerType = 2,
        UpDownType = 3,
        UpDownStopType = 4,
        SwipePushButtonType = 5,
    }
}
