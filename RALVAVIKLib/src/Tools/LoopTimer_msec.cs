/*
 * Counts calls to Tick, which a loop makes every Loop_interval milliseconds, and runs
 * TickElaspedAction once every Interval / Loop_interval calls.
 */
namespace RALVAVIK.Lib.Tools
{
    public class LoopTimer_msec
    {
        private int _loop_interval;
        public int Loop_interval
        {
            get { return _loop_interval; }
            // This is integer division, so 1000 and 100 give 10 ticks; a Loop_interval of 0
            // throws.
            set { _loop_interval = value; _target_cnt = _interval / _loop_interval; }
        }

        private int _interval;

        public int Interval
        {
            get { return _interval; }
            set { _interval = value; _target_cnt = _interval / _loop_interval; }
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
                    // The action must be set, or this throws when the count is reached.
                    TickElaspedAction();
                }
        }

        public LoopTimer_msec(int interval, int loop_interval, TickElapsed tickElapsed)
        {
            // The field is set directly, before Loop_interval, because the Interval setter would
            // divide by the loop interval while it is still zero.
            _interval = interval;
            Loop_interval = loop_interval;
            TickElaspedAction = tickElapsed;
            Enabled = true;
            _cnt = 0;
        }
    }
}
