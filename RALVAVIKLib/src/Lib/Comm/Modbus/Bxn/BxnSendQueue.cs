/*
 * Keeps a bounded, lock-guarded list of outgoing frames that are handed out again until a reply
 * removes them or their sends run out. Frame[0] selects the station counter in _msgCnts, and
 * Frame[3] is the transaction number that RemoveMsg matches. NextMsg looks only at the head: when
 * the head is not yet due, it records that time so CanCall_NextMsg stays false until then. When
 * the head is due, NextMsg takes it off and either counts it failed or returns a copy and
 * re-appends it at the tail with a new due time.
 */
#region using
using System;
using System.Collections.Generic;
using System.Text;

using RALVAVIK.Lib.Comm;
using Lib.Comm.Modbus.Bxn;
using RALVAVIK.Lib.Comm.Modbus.Bxn;
#endregion

namespace Lib.Comm.Modbus.Bxn
{
    #region BxnSendQueue

    /// <summary>
	/// This class is a queue object to store messages to send
    /// </summary>
    public class BxnSendQueue : List<BxnSendMsg>
    {
        private readonly int cQueueSize;
        private readonly int cSendOutMax;
        private readonly int _retry_interval;
        private readonly TimeSpan _retry_duration;

        private readonly StationCounters _msgCnts;
        public StationCounter[] MsgCntArray { get { return _msgCnts.MsgCnt_1_array; } }

        private DateTime _nextScheduleTime;
        /// <summary>
        /// This property makes sure the request access to the Nxt_msg are kept quivalent to retry interval 
		/// and the the request to the messgae-to-send are not executed before the time of retry interval. 
        /// </summary>
        public bool CanCall_NextMsg()
        {
            // A strict comparison, so a schedule time equal to now still blocks.
            return (DateTime.Now > _nextScheduleTime);
        }
        public StationCounters MsgCnts { get { return _msgCnts; } }
        private readonly object _lock = new object();

        public BxnSendQueue(int queueSize, int stationMax, int sendOutMax, int retry_interval)
        {
            cQueueSize = queueSize;
            cSendOutMax = sendOutMax;
            _retry_interval = retry_interval;
            _retry_duration = new TimeSpan(0, 0, 0, 0, _retry_interval);
            _msgCnts = new StationCounters(stationMax, sendOutMax);
            _nextScheduleTime = DateTime.Now;    // so that the first request is never rejected
        }

        /// <summary>
        /// To insert next massage to send
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pos"></param>
        public int InsertMsg(ClsDataFrame data, int pos)
        {
            int firesult = 0;
            lock (_lock)
            {
                try
                {
                    // A full queue counts the frame as rejected but still returns 0, so only
                    // RejectMsg shows it.
                    if (this.Count < cQueueSize)
                    {
                        // A Frame[0] above stationMax indexes past the counter array; the
                        // exception is caught, -1 is returned and nothing is added.
                        _msgCnts.MsgCnt_1_array[data.Frame[0]].TotalMsg++;
                        BxnSendMsg tooAdd = new BxnSendMsg(data);
                        base.Insert(pos, tooAdd);
                        // AppendMsg does not reset this, so an appended frame waits for any
                        // schedule time already set.
                        _nextScheduleTime = DateTime.Now;   // something new started so set upt for right away handling
                    }
                    else
                    {
                        _msgCnts.MsgCnt_1_array[data.Frame[0]].RejectMsg++;
                    }
                }
                catch
                {
                    firesult = -1;
                }
            }
            return firesult;
        }

        public int AppendMsg(ClsDataFrame data)
        {
            int firesult = 0;
            lock (_lock)
            {
                try
                {
                    if (this.Count < cQueueSize)
                    {
                        _msgCnts.MsgCnt_1_array[data.Frame[0]].TotalMsg++;
                        BxnSendMsg tooAdd = new BxnSendMsg(data);
                        base.Add(tooAdd);
                    }
                    else
                    {
                        _msgCnts.MsgCnt_1_array[data.Frame[0]].RejectMsg++;
                    }
                }
                catch
                {
                    firesult = -1;
                }
            }
            return firesult;
        }

        /// <summary>
        /// Depending on how many retries for the current messages, this code would decide 
		/// if send out the massage, fail the message or just hold it for reiteration
        /// </summary>
        public ClsDataFrame NextMsg()
        {
            ClsDataFrame tReturn = null;
            lock (_lock)
            {
                try
                {
                    if (this.Count > 0)
                    {
                        BxnSendMsg nextMsg = this[0];

                        #region calculate nextScheduleTime
                        // Only the head is checked, so later entries that are already due still
                        // wait behind it.
                        if (DateTime.Now < nextMsg.NextAccess_time)
                        {
                            _nextScheduleTime = nextMsg.NextAccess_time;
                        }
                        #endregion
                        else
                        {
                            base.RemoveAt(0);
                            // The count rises once per hand-out, so a frame is handed out until
                            // SendOutTimes reaches cSendOutMax; the next due call drops it and
                            // counts it failed.
                            if (nextMsg.SendOutTimes == cSendOutMax)
                            {
                                _msgCnts.MsgCnt_1_array[nextMsg.DataFrame.Frame[0]].FailMsg++;
                            }
                            else
                            {
                                nextMsg.SendOutTimes++;
                                tReturn = nextMsg.DataFrame.ObjectCopy();
                                // Station 0 frames are handed out once, counted OK at once and not
                                // re-queued, so RemoveMsg never finds them.
                                if (nextMsg.DataFrame.Frame[0] == 0)
                                    _msgCnts.MsgCnt_1_array[0].OKMsg++;
                                else
                                {
                                    // _nextScheduleTime is left as it was here, so CanCall_NextMsg
                                    // stays true and the next call checks the new head.
                                    nextMsg.NextAccess_time = DateTime.Now + _retry_duration; // only schedule time updated here
                                    base.Add(nextMsg);
                                }
                            }
                        }
                    }
                }                                   // if something wrong, just return null, order will be sent out in the next round
                catch
                {
                }
            }
            return tReturn;
        }

        public int RemoveMsg(byte tranNo)
        {
            int firesult = 0;
            lock (_lock)
            {
                try
                {
                    // Only the first frame whose Frame[3] matches is removed. The break is needed
                    // because changing the list during the foreach would make the next step throw.
                    // When nothing matches, 0 is returned.
                    foreach (var item in this)
                    {
                        if (item.DataFrame.Frame[3] == tranNo)
                        {
                            // SendMsg is indexed by how many times the frame was sent before its
                            // reply came, which builds a per-station histogram of sends needed.
                            _msgCnts.MsgCnt_1_array[item.DataFrame.Frame[0]].SendMsg[item.SendOutTimes]++;
                            _msgCnts.MsgCnt_1_array[item.DataFrame.Frame[0]].OKMsg++;
                            base.Remove(item);
                            break;
                        }
                    }
                }
                catch
                {
                    firesult = -1;
                }
            }
            return firesult;
        }

        public string Diag()
        {
            StringBuilder sb = new StringBuilder();
            lock (_lock)
            {
                sb.AppendLine("BxnSendQueue: Count: " + this.Count.ToString());
                if (this.Count > 0)
                {
                    sb.AppendLine("Cnt No <TranNo : retries : lastaccess> dataFrame");
                    for (int i = 0; i < this.Count; i++)
                    {
                        sb.AppendLine(i.ToString() + "  <" + this[i].DataFrame.Frame[3].ToString() + " : " +
                                this[i].SendOutTimes.ToString() + " : " +
                                this[i].NextAccess_time.ToString() + "> " +
                                this[i].DataFrame.DiagFrame);
                    }
                }
            }

            return sb.ToString();
        }
    }
    #endregion
}
