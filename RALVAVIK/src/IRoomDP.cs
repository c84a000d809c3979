/*
 * Defines read-only getters for a RoomPM, a RoomsDP and an integer Indx, which implementers
 * supply.
 */
#region using
using System.Xml.Serialization;
using RALVAVIK;
using RALVAVIK.Lib.Diag;
using RALVAVIK.Lib.Net;
using Xamarin.Forms;
#endregion
namespace RALVAVIK
{
    #region Interface: IRoomDP
    public interface IRoomDP
    {
        #region interface getter
        RoomPM XroomPM { get; }
        RoomsDP XroomsDP { get; }
        int Indx { get; }
        #endregion            
    }
    #endregion
}
