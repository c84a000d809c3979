/*
 * Shows a 0–255 dimmer level as a slider under a title label, and writes the chosen level to the
 * B10 control register when a drag ends. XState runs a small state machine shared by the UI and
 * polling. It is Moving while dragging, Locked for at least 3 seconds after the write, and Idle
 * otherwise. Only in Idle does XUpdateValue move the slider to the read status. The En and Dn bit
 * addresses come from the control point, or are derived from the switch address when they do not
 * parse.
 */
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;
using static RALVAVIK.Lib.Devices.B10.B10VM;
using RALVAVIK.NSControlPoint;
using System;
using System.Collections.Generic;
using Xamarin.Forms;


namespace RALVAVIK
{
    public class SliderCell : ViewCell, IRoomVW
    {
        //control relative
        private RoomPM _pm;
        private Slider _slider;
        /// <summary>
        /// Created in XControlPoint_updated, which runs before the layout below adds it.
        /// </summary>
        private Label _label;

        private DL_B10A _B10;
        private B10_Maddr _statusMAddr;
        private B10_Maddr _ctrlAddr;
        private B10_Maddr _enAddr;
        private B10_Maddr _dnAddr;

        private DateTime _sendMsgTime;
        /// <summary>
        /// Counted from _sendMsgTime, which is set when a drag completes.
        /// </summary>
        private const int C_minLockTime = 3000; //最少鎖住3秒, 避免其他thread進來干擾

        public SliderCell(ClsControlPoint xControlPoint, RoomPM roomPM)
        {
            // constructor
            XControlPoint = xControlPoint;
            // Runs before _B10 and _slider exist; it touches only the label and the addresses.
            XControlPoint_updated();
            _B10 = roomPM.XRoomsPM.XMainz.B10_net.B10A;

            //assgin value to internal properties
            _pm = roomPM;

            _slider = new Slider();
            _slider.Minimum = 0;
            _slider.Maximum = 255;
            _slider.MinimumTrackColor = Color.Green;
            _slider.MaximumTrackColor = Color.Red;
            // Starting in Idle lets the first poll set the slider from the device.
            XState = SliderCellState.Idle;

            StackLayout s = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            s.Children.Add(_label);
            s.Children.Add(_slider);

            View = s;

            //Support long tap actions
            LongPressActions_view longPressActions_view = new LongPressActions_view(_pm, this);

            //start with locking status and end up with SendMsg or result in lock status
            _slider.DragStarted += (ss, ee) =>
            {
                XState = SliderCellState.Moving;
            };

            _slider.DragCompleted += (ss, ee) =>
            {
                // Locked is set before the write, so a poll arriving meanwhile does not move the
                // slider back.
                XState = SliderCellState.Locked;
                _sendMsgTime = DateTime.Now;
                SendMsg();
            };

        }

        public void XControlPoint_updated()
        {
            if (_label == null) _label = new Label();
            _label.Text = XControlPoint.XTitle;
            _ctrlAddr = new B10_Maddr(XControlPoint.XSWAddr);
            // Parsed from the switch address only to supply fallback En and Dn bit addresses
            // below.
            B10_RM2D_addr addr = new B10_RM2D_addr(XControlPoint.XSWAddr);
            _statusMAddr = new B10_Maddr(XControlPoint.XStatusAddr); //XControlPoint.XStatusControlPointAddress

            // If XEnBitAddr does not parse, the address derived from XSWAddr is written back into
            // the control point and used. XDnBitAddr is handled the same way below.
            try
            {
                _enAddr = new B10_Maddr(XControlPoint.XEnBitAddr);
            }
            catch
            {
                XControlPoint.XEnBitAddr = addr.EnbitAddr;
                _enAddr = new B10_Maddr(XControlPoint.XEnBitAddr);
            }
            try
            {
                _dnAddr = new B10_Maddr(XControlPoint.XDnBitAddr);
            }
            catch
            {
                XControlPoint.XDnBitAddr = addr.DnBitAddr;
                _dnAddr = new B10_Maddr(XControlPoint.XDnBitAddr);
            }
        }

        private RoomPM XRoomPM { get { return _pm; } }

        string IRoomVW.XText { get { return _label.Text; } set { _label.Text = value; } }

        string IRoomVW.XDiag
        {
            get
            {
                string prefix = "dimmer ";
                string msg = _label.Text;
                if (msg == null || msg.Length == 0)
                {
                    return prefix + "<blank>";
                }
                else
                {
                    return prefix + msg;
                }
            }
        }

        public ClsControlPoint XControlPoint { get; set; }

        public SliderCellState XState { get; set; }

        int IRoomVW.XValue
        {
            get
            {
                return (int)_slider.Value;

            }
            set
            {
                // Clamps to the slider range: 300 becomes 255 and -5 becomes 0.
                if (value > 255)
                {
                    _slider.Value = 255;
                }
                else if (value < 0)
                {
                    _slider.Value = 0;
                }
                else
                {
                    _slider.Value = value;
                }


            }
        }

        IList<MenuItem> IRoomVW.XContextAction => ContextActions;

        int IRoomVW.XUpdateValue()
        {
            // Both reads happen on every poll whatever the state, and a failed read of the Dn bit
            // counts as 0.
            int value = _B10.Registers.ReadData(_statusMAddr, Modbus_device.ReadActionType.none);
            int enable_val;
            try
            {
                enable_val = _B10.Registers.ReadData(_dnAddr, Modbus_device.ReadActionType.none);
            }
            catch
            {
                enable_val = 0;
            }
            switch (XState)
            {
                case SliderCellState.Locked:
                    // Locked ends only on the first poll more than 3000 ms after the send, and
                    // that poll still leaves the slider alone.
                    if ((DateTime.Now - _sendMsgTime).TotalMilliseconds > C_minLockTime) XState = SliderCellState.Idle; //避免其他thread進來影響UI問題
                    break;
                case SliderCellState.Idle:
                    //如果enable_bit=0 則灰燈
                    if (enable_val == 0) _slider.Value = 0;
                    else _slider.Value = value;
                    break;
                case SliderCellState.Moving:
                    break;
            }

            // Returns the raw status read, not the slider position.
            return value;
        }

        private int SendMsg()
        {
            var writeFrame = new Lib.Comm.Modbus.Modbus_dataFrame();
            //取得Addr 控制位元數值 0或1000
            int b15 = _B10.Registers.ReadData_baseAddr(_ctrlAddr, Modbus_device.ReadActionType.none) & 0x8000;
            // Bit 15 of the current control register is kept, and the slider level goes into the
            // low bits. Example: register 0x8040 with level 200 gives 0x8000 | 200 = 0x80C8; with
            // bit 15 clear, plain 200 is written.
            writeFrame.Modbus_fun10_cmd(1, _ctrlAddr.StartingRegister, ((int)_slider.Value) | b15);
            _pm.XRoomsPM.XMainz.B10_net.AppendCmd(writeFrame.DataFrame);

            return 0;

        }

        private void OnDragStarted(object ss, EventArgs ee)
        {
            XState = SliderCellState.Moving;
        }

        private void OnDragCompleted(object ss, EventArgs ee)
        {
            XState = SliderCellState.Locked;
            _sendMsgTime = DateTime.Now;
            SendMsg();
        }
    }
}
