/*
 * A dimmer slider for one control point, ranging from 0 to 255. It writes its value to a B10
 * register over Modbus and follows the device status while idle. Dragging sets Moving, so polls
 * leave the thumb alone. Releasing sets Locked, sends the value and starts a 3000 ms hold, and a
 * poll after the hold sets Idle. While Idle, each poll shows the status register, or 0 when the
 * done bit reads 0. The constructor adds the slider to its room and attaches the long-press menu.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using RALVAVIK.Lib.Comm.Modbus;
using static RALVAVIK.Lib.Devices.B10.B10VM;
using RALVAVIK.Lib.Devices;
using RALVAVIK.NSControlPoint;


namespace RALVAVIK
{
    public class SliderView : Slider, IRoomVW
    {
        #region private
        private RoomPM _pm;
        private DL_B10A _B10;
        private Label _label;
        private B10_Maddr _statusMAddr;
        private B10_Maddr _ctrlAddr, _enAddr, _dnAddr;

        private DateTime _sendMsgTime;
        private const int C_minLockTime = 3000;
        #endregion 
        #region public 
        public ClsControlPoint XControlPoint { get; set; }
        public SliderCellState XState { get; set; }
        public SliderView(ClsControlPoint xControlPoint, RoomPM roomPM)
        {
            XControlPoint = xControlPoint;
            // This runs before _B10 and _pm are set, which XControlPoint_updated does not use.
            XControlPoint_updated();
            _B10 = roomPM.XRoomsPM.XMainz.B10_net.B10A;
            _pm = roomPM;
            Minimum = 0;
            Maximum = 255;
            MinimumTrackColor = Color.Green;
            MaximumTrackColor = Color.Red;
            XState = SliderCellState.Idle;

            _pm.Add(this);
            LongPressActions_view s = new LongPressActions_view(_pm, this);

            DragStarted += (ss, ee) =>
            {
                XState = SliderCellState.Moving;
            };
            DragCompleted += (ss, ee) =>
             {
                 XState = SliderCellState.Locked;
                 _sendMsgTime = DateTime.Now;
                 SendMsg();
             };
        }

        public void XControlPoint_updated()
        {
            // A new label replaces the old one on each call, so XText and XDiag read the current
            // title afterwards.
            _label = new Label { Text = XControlPoint.XTitle };
            _ctrlAddr = new B10_Maddr(XControlPoint.XSWAddr);
            _statusMAddr = new B10_Maddr(XControlPoint.XStatusAddr);

            // When either stored bit address cannot be built, both are derived from the switch
            // address through B10_RM2D_addr. They are written back into the control point, so
            // later calls find the derived values.
            try
            {
                _enAddr = new B10_Maddr(XControlPoint.XEnBitAddr);
                _dnAddr = new B10_Maddr(XControlPoint.XDnBitAddr);
            }
            catch
            {
                var tempAddr = new B10_RM2D_addr(XControlPoint.XSWAddr);
                XControlPoint.XEnBitAddr = tempAddr.EnbitAddr;
                XControlPoint.XDnBitAddr = tempAddr.DnBitAddr;
                _enAddr = new B10_Maddr(XControlPoint.XEnBitAddr);
                _dnAddr = new B10_Maddr(XControlPoint.XDnBitAddr);
            }
        }
        #endregion 

        #region private 
        private RoomPM XRoomPM { get { return _pm; } }
        #endregion 

        #region interface
        string IRoomVW.XText
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }
        string IRoomVW.XDiag
        {
            get
            {
                var res = "dimmer ";
                if (_label.Text == null || _label.Text.Length == 0)
                    return res + "<blank>";
                else
                    return res + _label.Text;
            }
        }

        IList<MenuItem> IRoomVW.XContextAction { get { return null; } }

        int IRoomVW.XValue
        {
            get { return (int)Value; }
            set { Value = value; }
        }

        int IRoomVW.XUpdateValue()
        {
            var resValue = _B10.Registers.ReadData(_statusMAddr);
            int dnBbit;
            // A failed read counts as 0, which in the Idle state shows the slider at 0.
            try
            {
                dnBbit = _B10.Registers.ReadData(_dnAddr);
            }
            catch
            {
                dnBbit = 0; // for some reason control point xdnbit is incurrect
            }

            switch (XState)
            {
                case SliderCellState.Locked:
                    // The lock ends on the first poll after 3000 ms. That poll leaves Value
                    // unchanged, so the status shows on the next one.
                    if ((DateTime.Now - _sendMsgTime).TotalMilliseconds > C_minLockTime)  
                        XState = SliderCellState.Idle;
                    break;
                case SliderCellState.Idle:
                    if (dnBbit == 0)    // for some reason dnbit is incurrect and to avoid unlation due to fluctution of light
                        Value = 0;
                    else
                        Value = resValue;
                    break;
                case SliderCellState.Moving:
                    break; // do nothing 
            }
            // The raw status value is returned in every state, even when Value was set to 0 or
            // left untouched.
            return resValue;
        }

        private int SendMsg()
        {
            var xframe = new Modbus_dataFrame();

            // Only bit 15 (0x8000) of the current register word is kept and merged with the slider
            // value, and the cast drops the fractional part of Value. Example: a current word of
            // 0x8012 and a Value of 200.7 send 0x8000 | 200 = 0x80C8.
            var curValue = _B10.Registers.ReadData_baseAddr(_ctrlAddr) & 0x8000;
            // Function 10 hex is the Modbus write-multiple-registers command, aimed at the
            // register where the control address starts.
            xframe.Modbus_fun10_cmd(1, _ctrlAddr.StartingRegister, (int)Value | curValue);

            _pm.XRoomsPM.XMainz.B10_net.AppendCmd(xframe.DataFrame);
            return 0;
        }

        #endregion
    }
}
