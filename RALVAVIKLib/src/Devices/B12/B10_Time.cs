/*
 * Stores a time as one integer with the hour in the high byte and the minute in the low byte: 9:30
 * is 9*256+30 = 2334, which Display shows as "09:30".
 */
namespace RALVAVIK.Lib.Devices.B12
{
    /// <summary>
    /// For Time datatype decode
    /// </summary>

    public class B10_Time
    {
        readonly int _time;
        public int Hour
        {
            get { return (_time / 256); }
        }
        public int Minute
        {
            get { return (_time % 256); }
        }
        public string Display
        {
            get { return string.Format("{0:D2}",Hour) + ":" + string.Format("{0:D2}",Minute); }
        }

        public B10_Time(int xTime)
        {
            _time = xTime;
        }
        public B10_Time(int xHour, int xMin)
        {
            _time = xHour * 256 + xMin;

        }
    }
}
