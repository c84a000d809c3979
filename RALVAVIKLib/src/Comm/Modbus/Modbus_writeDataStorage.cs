/*
 * Keeps a short-lived list of register values written to a device, one entry per register address,
 * each with an expiry time set when it is stored. AddData replaces an older entry for the same
 * address, ReadData looks a value up, and ClearExpired removes entries whose time has passed.
 * ReadData does not check expiry, so stale values remain readable until ClearExpired runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RALVAVIK.Lib.Comm.Modbus
{
    public class Modbus_writeDataStorage
    {
        /// <summary>
        /// Holds at most one entry per address, because AddData removes any older entry first.
        /// </summary>
        private readonly List<DataRecd> _storage = new List<DataRecd>();
        private readonly int _lifeTime;


        public Modbus_writeDataStorage(int xLifeTime_in_seconds)
        {
            _lifeTime = xLifeTime_in_seconds;
        }

        public int LifeTime { get => _lifeTime;}

        public string Diag
        {
            get
            {
                DataRecd xx;
                StringBuilder rr=new StringBuilder();
                for (int p=0; p<_storage.Count;p++)
                {
                    xx = _storage.ElementAt(p);
                    rr.Append(xx.RegAddr.ToString()+",");
                    rr.Append(xx.RegData.ToString() + ",");
                    rr.Append(xx.ExpiredTime.ToString() + ",");
                    rr.Append(xx.Expired.ToString());
                    rr.AppendLine();
                }

                return rr.ToString();
            }
        }

        public void ClearExpired()
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (int p=_storage.Count-1;p>=0;p--)
            {
                if (_storage.ElementAt(p).Expired)
                {
                    _storage.RemoveAt(p);
                }
            }
        }

        public void AddData(int xAddr, int xData)
        {
            int i= -1;

            for (int p=0;p<=_storage.Count-1;p++)
            {
                if (_storage.ElementAt(p).RegAddr == xAddr)
                {
                    i = p;
                    break;
                }
            }

            // Removing and re-adding moves the address to the end of the list and restarts its
            // lifetime from now.
            if (i != -1)
            {
                _storage.RemoveAt(i);
            }

            _storage.Add(new DataRecd(xAddr, xData, _lifeTime));
        }

        /// <returns>null:  not exist</returns>
        public int? ReadData(int xAddr)
        {
            // Returns null when the address has no entry; an entry past its expiry time is still
            // returned.
            int? retData = null;
            for (int p = 0; p < _storage.Count; p++)
            {
                if (_storage.ElementAt(p).RegAddr == xAddr)
                {
                    retData = _storage.ElementAt(p).RegData;
                    break;
                }
            }

            return retData;
        }

        private class DataRecd
        {
            private readonly int _regAddr;
            private readonly int _regData;
            private readonly DateTime _expired;
            /// <summary>
            /// An entry counts as expired once local time has passed the moment computed from the
            /// lifetime in the constructor.
            /// </summary>
            public bool Expired { get { return DateTime.Compare(_expired, DateTime.Now) < 0; } }

            public int RegAddr { get => _regAddr; }
            public int RegData { get => _regData; }
            public DateTime ExpiredTime { get => _expired; }

            public DataRecd(int xaddr, int xData, int xLifeTime)
            {
                _regAddr = xaddr;
                _regData = xData;
                _expired = DateTime.Now.AddSeconds(xLifeTime);
            }
        }
    }

}
