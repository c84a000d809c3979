/*
 * Binds a table switch to a B10 status bit and lets a tap send a function-05 write for it. A tap
 * flips On and sets _isTapped, so only the OnChanged that follows a tap sends; On changes made by
 * polling do not. After a send, SendMsg flips the stored status bit for the UI. For 1500 ms after
 * that, XUpdateValue reads without moving the switch.
 */
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;
using static RALVAVIK.Lib.Devices.B10.B10VM;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.NSControlPoint;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;


namespace RALVAVIK
{
    public class ToggleSwitchCell : SwitchCell, IRoomVW
    {
        private RoomPM _pm;
        private B10_Maddr _statusMAddr;
        private int _swAddr_fun5;
        private DL_B10A _B10;
        private DateTime _lastOutputTime;
        private const int C_lockStatustime = 1500;
        /// <summary>
        /// Set by Tapped and cleared by the next OnChanged. It separates user taps from On changes
        /// made by XUpdateValue or the XValue setter.
        /// </summary>
        private bool _isTapped = false;

        private bool _lockStatus = false; //確保輸出mAddr output和紀錄內mADDr一致 防止資料在落地過程中無端拿到錯誤數值


        public ToggleSwitchCell(ClsControlPoint xControlPoint, RoomPM roomPM)
        {
            // constructor
            XControlPoint = xControlPoint;
            XControlPoint_updated();


            //assgin value to internal properties
            _B10 = roomPM.XRoomsPM.XMainz.B10_net.B10A;
            _pm = roomPM;

            //Support long tap actions
            LongPressActions_view longPressActions_view = new LongPressActions_view(_pm, this);

            //end up with SendMsg
            Tapped += (sender, e) =>
            {
                _isTapped = true;
                // Flipping On raises OnChanged, which sees _isTapped and sends.
                if (On) On = false;
                else On = true;

            };
            OnChanged += (ss, ee) =>
            {

                if (_isTapped)
                {
                    _isTapped = false;
                    SendMsg();
                }

            };

        }

       

        public void XControlPoint_updated()
        {
            Text = XControlPoint.XTitle;
            _statusMAddr = new B10_Maddr(XControlPoint.XStatusAddr); //XControlPoint.XStatusControlPointAddress
            int? swAdd_fun5 = B10VM.Fun5Addr(XControlPoint.XSWAddr);
            // An address that Fun5Addr rejects throws, so the cell cannot be built without a
            // usable switch address.
            if (!swAdd_fun5.HasValue) throw new Exception("SW address is invalid");
            _swAddr_fun5 = swAdd_fun5.Value;
        }
        private RoomPM XRoomPM { get { return _pm; } }

        string IRoomVW.XText { get { return Text; } set { Text = value; } }

        string IRoomVW.XDiag
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("toggle");
                sb.Append("/" + XControlPoint.XSWAddr);
                sb.Append("/" + XControlPoint.XStatusAddr + "/");

                string msg = XControlPoint.XTitle;
                if (msg == null || msg.Length == 0)
                {
                    sb.Append("<blank>");
                }
                else
                {
                    sb.Append(msg);
                }
                return sb.ToString();
            }
        }

        public ClsControlPoint XControlPoint { get; set; }

        int IRoomVW.XValue
        {
            get
            {
                // On gives 1 and off gives 0, as the setter maps them.
                if (On)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (value == 0)
                {
                    On = false;
                }
                else
                {
                    On = true;
                }

            }
        }

        IList<MenuItem> IRoomVW.XContextAction => ContextActions;

        int IRoomVW.XUpdateValue()
        {

            int xValue = _B10.Registers.ReadData(_statusMAddr, Modbus_device.ReadActionType.none);

            // Example with the 1500 ms window: after a tap at t=0, polls before 1500 ms leave On
            // alone, the first poll at or after 1500 ms only clears the lock, and the next poll
            // sets On from the read value.
            if (_lockStatus)
            {
                TimeSpan ts = DateTime.Now - _lastOutputTime;
                if (ts.TotalMilliseconds >= C_lockStatustime)
                {
                    _lockStatus = false;
                }

            }
            else
            {
                // Any nonzero status counts as on. Setting On here raises OnChanged, but with
                // _isTapped false nothing is sent.
                if (xValue == 0) On = false; else On = true;
            }


            // Returns the value read, even while the lock keeps it off the switch.
            return xValue;
        }

        private int SendMsg() {

            var writeFrame = new Lib.Comm.Modbus.Modbus_dataFrame();
            writeFrame.Modbus_fun05_cmd(1, _swAddr_fun5, 1);//走到0.0
            _pm.XRoomsPM.XMainz.XDiagMsg.AppendLine(writeFrame.Diagframe);
            _pm.XRoomsPM.XMainz.B10_net.AppendCmd(writeFrame.DataFrame);

            // The lock starts here so that the next polls do not overwrite On before the device
            // reports the change. ToggleBit below then flips the locally stored status bit.
            _lastOutputTime = DateTime.Now;
            _lockStatus = true;

            //切UI
            _B10.Registers.ToggleBit(_statusMAddr);
            return 0;
        }


    }
}
