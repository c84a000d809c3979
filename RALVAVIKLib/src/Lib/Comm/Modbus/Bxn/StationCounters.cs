/*
 * Keeps one StationCounter for each station number from 0 through stationNo_max, so a station byte
 * indexes the array directly. Diag lists every station, with all of its per-send counts. The other
 * Diag overload prints one compact line for each listed station through Diag_1. ResetCnt clears
 * them all.
 */
#region using
using System.Collections.Generic;
using System.Text;
using Lib.Comm.Modbus.Bxn;
using RALVAVIK.Lib.Comm.Modbus.Bxn;
#endregion

namespace Lib.Comm.Modbus.Bxn
{
    public class StationCounters
    {
        #region private member data
        private readonly int _sendOutTimes_max;
        private readonly int _stationNo_max;
        #endregion

        #region public member data
        public StationCounter[] MsgCnt_1_array { get; set; }
        #endregion

        #region constructor
        public StationCounters(int stationNo_max, int sendOutTimes_max)
        {
            _sendOutTimes_max = sendOutTimes_max;
            _stationNo_max = stationNo_max;
            // The array needs one extra slot to include station 0 as well as stationNo_max: with
            // stationNo_max 10 it has 11 entries, indexed 0 to 10.
            MsgCnt_1_array = new StationCounter[_stationNo_max + 1];
            for (int i = 0; i <= _stationNo_max; i++)
                MsgCnt_1_array[i] = new StationCounter(i, sendOutTimes_max);
        }
        #endregion

        #region MsgCnt
        public string Diag()
        {
            var firesult = new StringBuilder();
            StationCounter aMsgCnt_1;
            for (int i = 0; i < MsgCnt_1_array.Length; i++)
            {
                aMsgCnt_1 = MsgCnt_1_array[i];
                firesult.Append("station: " + i.ToString() + " : ");
                firesult.Append("total: " + aMsgCnt_1.TotalMsg.ToString() + " : ");
                firesult.Append("OK: " + aMsgCnt_1.OKMsg.ToString() + " : ");
                firesult.Append("Failed: " + aMsgCnt_1.FailMsg.ToString() + " : ");
                firesult.Append("Rejected: " + aMsgCnt_1.RejectMsg.ToString() + " : ");
                firesult.Append("counter per each retries {");
                for (int j = 0; j < aMsgCnt_1.SendMsg.Length; j++)
                {
                    firesult.Append(aMsgCnt_1.SendMsg[j]);
                    // GetUpperBound(0) is the last index, so no separator follows the final count:
                    // counts 2, 5, 0 print as {2, 5, 0}.
                    if (j != aMsgCnt_1.SendMsg.GetUpperBound(0))
                        firesult.Append(", ");
                }
                firesult.AppendLine("}");
            }
            return (firesult.ToString());
        }

        private string Diag_1(int stationNo)
        {
            var firesult = new StringBuilder();
            var aMsgCnt_1 = MsgCnt_1_array[stationNo];
            firesult.Append(stationNo.ToString() + " =>  ");
            firesult.Append(aMsgCnt_1.TotalMsg.ToString() + ",  ");
            firesult.Append(aMsgCnt_1.OKMsg.ToString() + ",  ");
            firesult.Append(aMsgCnt_1.FailMsg.ToString() + ",  ");
            firesult.Append(aMsgCnt_1.RejectMsg.ToString() + ",  ");
            firesult.Append("  {");
            // Starts at 1, so SendMsg[0] is left out of this compact line, unlike in Diag.
            for (int j = 1; j < aMsgCnt_1.SendMsg.Length; j++)
            {
                firesult.Append(aMsgCnt_1.SendMsg[j]);
                if (j != aMsgCnt_1.SendMsg.GetUpperBound(0))
                    firesult.Append(", ");
            }
            firesult.AppendLine("}");
            return (firesult.ToString());
        }

        /// <summary>
        /// Each ModbusNo is used as an array index and must be at most stationNo_max, otherwise
        /// Diag_1 throws.
        /// </summary>
        public string Diag(List<BxnTargetStation> targetStations)
        {
            var firesult = new StringBuilder();
            for (int i = 0; i < targetStations.Count; i++)
                firesult.AppendLine(Diag_1(targetStations[i].ModbusNo));
            return (firesult.ToString());
        }

        public void ResetCnt()
        {
            for (int i = 0; i < MsgCnt_1_array.Length; i++)
                MsgCnt_1_array[i].ResetCnt();
        }
        #endregion
    }
}
