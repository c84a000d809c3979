/*
 * A list of Modbus frames handed out one by one in round-robin order through NextItem, which
 * returns null when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALVAVIK.Lib.Comm.Modbus
{
    public class PollingBuffer:List<Modbus_dataFrame>
    {
        private int _pos;
        public PollingBuffer()
        {
            _pos = 0;
        }

        public Modbus_dataFrame NextItem
        {
            get {
                if (Count == 0) return null;

                // Resets the cursor if the list shrank; e.g. with 3 items, calls return items 0,
                // 1, 2, 0 and so on.
                if (_pos >= this.Count) _pos = 0;
                int i = _pos;
                _pos++;
                if (_pos == this.Count)
                {
                    _pos=0;
                }
                return this.ElementAt(i);
            }
        }
    }
}
