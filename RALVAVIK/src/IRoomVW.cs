/*
 * Describes a contract holding a ClsControlPoint, editable text and integer value, a read-only
 * diagnostic string, context menu items and two update hooks.
 */
#region using
using System.Collections.Generic;
using RALVAVIK.Lib.Diag;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;
#endregion
namespace RALVAVIK
{
    #region Interface: IRoomVW
    public interface IRoomVW
    {
        ClsControlPoint XControlPoint { get; set; }
        string XText { get; set; }
        string XDiag { get; }
        int XValue { get; set; }
        IList<MenuItem> XContextAction { get; }
        int XUpdateValue();
        void XControlPoint_updated();
    }
    #endregion
}
