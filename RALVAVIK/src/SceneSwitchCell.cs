/*
 * Works as a momentary scene trigger in a table. Tapping turns the switch on, and the OnChanged
 * that follows queues a function-05 write. The next poll through XUpdateValue turns the switch off
 * again without sending. The _lastValueChanged flag is what tells a user-made change apart from
 * that reset. The switch address must convert through Fun5Addr, or construction throws.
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
    public class SceneSwitchCell : SwitchCell, IRoomVW
    {
        private RoomPM _pm;
        private int _swAddr_fun5;
        private DL_B10A _B10;
        /// <summary>
        /// True only inside XUpdateValue while it clears On, so the OnChanged raised by that reset
        /// sends nothing.
        /// </summary>
        private bool _lastValueChanged = false;

        public SceneSwitchCell(ClsControlPoint xControlPoint, RoomPM roomPM)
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

                // Only sets On; the write comes from OnChanged, which fires only when On actually
                // changes. So tapping while the switch is already on sends nothing until a poll
                // has reset it.
                On = true;

            };
            OnChanged += (ss, ee) =>
            {
                // This also fires when the user flips the switch directly, and sends the same
                // write whether the switch went on or off.
                if (!_lastValueChanged)
                {
                    _pm.XRoomsPM.XMainz.XDiagMsg.AppendLine("OnChanged");
                    SendMsg();
                }

            };

        }



        public void XControlPoint_updated()
        {
            Text = XControlPoint.XTitle;
            int? swAdd_fun5 = B10VM.Fun5Addr(XControlPoint.XSWAddr);
            // A switch address that Fun5Addr rejects stops construction with an exception instead
            // of leaving a marker value.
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

                sb.Append("scene");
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
                // Reports 1 for on and 0 for off; the setter treats any nonzero value as on.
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
            // The state is saved before clearing so the OnChanged from the reset below sees it and
            // does not send; it is cleared after, so the next tap sends again.
            _lastValueChanged = On;
            On = false;
            _lastValueChanged = false;

            // Always returns 0, since the switch never stays on past a poll.
            return 0;
        }

        private int SendMsg()
        {

            var writeFrame = new Lib.Comm.Modbus.Modbus_dataFrame();
            writeFrame.Modbus_fun05_cmd(1, _swAddr_fun5, 1);//走到0.0
            _pm.XRoomsPM.XMainz.XDiagMsg.AppendLine(writeFrame.Diagframe);
            _pm.XRoomsPM.XMainz.B10_net.AppendCmd(writeFrame.DataFrame);

            return 0;
        }


    }
}
