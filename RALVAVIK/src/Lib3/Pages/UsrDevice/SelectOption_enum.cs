/*
 * Lists three selection outcomes, cancel, change IP or select, with fixed values 0 to 2.
 */
#pragma warning disable IDE1006 // Naming Styles
#region using
using RALVAVIK;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Diag;
using RALVAVIK.Lib.Net;
using Xamarin.Forms;
#endregion
namespace RALVAVIK.Lib3.Pages.UsrDevice
{
    public enum SelectOption_enum
    {
        Cancel = 0,
        ChangeIP = 1,
        Select = 2,
    }
}
