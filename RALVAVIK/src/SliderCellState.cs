#pragma warning disable IDE1006 // Naming Styles
#region using
using System;
using RALVAVIK;
using RALVAVIK.Lib.Diag;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;
#endregion
namespace RALVAVIK
{
    #region Enum: SliderCellState
    /// Dimming action status, full control dimming, idle
    public enum SliderCellState
    {
        /// <summary>
        /// SCS_Idle The control is Idle
        /// </summary>
        Idle = 0,
        /// <summary>
        /// SCS_Moving The control is currently under moving
        /// </summary>
        Moving = 1,
        /// <summary>
        /// If user touches the control, the status is Locked
        /// This is for Up/Stop/Down control, but for Slide control 
        /// this is just as same as Idle
        /// </summary>
        Locked = 2,
    }
    #endregion
}
