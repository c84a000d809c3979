/*
 * Subclass of SwipePushButton that only forwards its control point and room model to the base
 * constructor.
 */
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class SwipePushButton_1 : SwipePushButton
    {
        public SwipePushButton_1(ClsControlPoint xControlPoint, RoomPM roomPM)
            : base(xControlPoint, roomPM)
        {

        }
    }   
}
