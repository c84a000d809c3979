/*
 * Same counting scheme as LoopTimer_msec, but Interval is in seconds and Loop_interval in
 * milliseconds, so the action runs once every Interval * 1000 / Loop_interval calls to Tick.
 */
namespace RALVAVIK.Lib.Tools
{
    public class LoopTimer_sec
    {
        private int _loop_interval;
        public int Loop_interval
        {
            get { return _loop_interval; }
            // Example: 5 seconds at 100 ms gives 50 ticks. An interval shorter than one loop gives
            // 0, so the action then runs on every tick.
            set { _loop_interval = value; _target_cnt = _interval  * 1000 / _loop_interval; }
        }

        // unit is sec
        private int _interval;

        public int Interval
        {
            get { return _interval; }
            set { _interval = value; _target_cnt = _interval  * 1000 / _loop_interval; }
        }

        public bool Enabled { get; set; }
        public TickElapsed TickElaspedAction { get; set; }

        public delegate void TickElapsed();

        private int _target_cnt;
        private int _cnt;

        public void Tick()
        {
            if (Enabled)
                if (++_cnt >= _target_cnt)
                {
                    _cnt = 0;
                    TickElaspedAction();
                }
        }

        public LoopTimer_sec(int interval, int loop_interval, TickElapsed tickElapsed)
        {
            // Set through the field, because the Interval setter divides by Loop_interval, which
            // is still zero here.
            _interval = interval;
            Loop_interval = loop_interval;
            TickElaspedAction = tickElapsed;
            Enabled = true;
            _cnt = 0;
        }
    }
}
