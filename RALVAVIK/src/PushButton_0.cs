/*
 * Shows one Modbus status value as a button whose image and colours are picked by using that value
 * as an index into three lists, which the caller fills after construction. The constructor
 * registers the button with its RoomPM and attaches long-press actions. Each click queues a
 * function-05 write on the shared B10 network. Polling through XUpdateValue reads the status
 * register and repaints unless the 100 ms lock after a click is still running. Callers that fill
 * the lists must call XControlPoint_updated again so that element 0 is shown.
 */
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;
using static RALVAVIK.Lib.Devices.B10.B10VM;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.NSControlPoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;


namespace RALVAVIK
{
    public class PushButton_0 : Button, IRoomVW
    {
        private RoomPM _pm;
        private B10_Maddr _statusMAddr;
        private int _swAddr_fun5;
        private DL_B10A _B10;
        private DateTime _lastOutputTime;
        private const int C_lockStatustime = 100;
        private bool _lockStatus = false; //確保輸出mAddr output和紀錄內mADDr一致 防止資料在落地過程中無端拿到錯誤數值

        /// <summary>
        /// The index currently shown. UpdateAppearance repaints only when a new value differs from
        /// it.
        /// </summary>
        private int _imageValue = 0;
        private List<string> _imageList = new List<string>();
        private List<Color> _backgroudColorList = new List<Color>();
        private List<Color> _textColorList = new List<Color>();

        public PushButton_0(ClsControlPoint xControlPoint, RoomPM roomPM)
        {
            // constructor
            XControlPoint = xControlPoint;
            XControlPoint_updated();


            //assgin value to internal properties
            _B10 = roomPM.XRoomsPM.XMainz.B10_net.B10A;
            _pm = roomPM;


            BackgroundColor = Color.LightGray;
            TextColor = Color.Black;
            BorderColor = Color.Black;
            BorderWidth = 1;
            CornerRadius = 5;
            ImageSource = "question_mark.png";
            // Set to 10 so that the first poll differs and repaints, even when the status reads 0.
            _imageValue = 10;

            // Registers this button with the RoomPM through its Add method.
            _pm.Add(this);

            //Support long tap actions
            LongPressActions_view longPressActions_view = new LongPressActions_view(_pm, this);

            //end up with SendMsg
            Clicked += (sender, e) =>
            {
                SendMsg();
            };

        }

        /// <summary>
        /// Called from the constructor, the lists are still empty, so only the title and addresses
        /// are set. Later calls, after the lists are filled, show element 0 and set _imageValue to
        /// 0.
        /// </summary>
        public void XControlPoint_updated()
        {
            Text = XControlPoint.XTitle;
            _statusMAddr = new B10_Maddr(XControlPoint.XStatusAddr); //XControlPoint.XStatusControlPointAddress
            int? swAdd_fun5 = B10VM.Fun5Addr(XControlPoint.XSWAddr);
            if (!swAdd_fun5.HasValue)
            {
                _swAddr_fun5 = 23130; //0X5A5A
            }
            else _swAddr_fun5 = swAdd_fun5.Value;

            //load default value and update appearance 
            if (_imageList.Count > 0)
            {
                ImageSource = _imageList.ElementAt(0);
                _imageValue = 0;
            }
            if (_backgroudColorList.Count > 0) BackgroundColor = _backgroudColorList.ElementAt(0);
            if (_textColorList.Count > 0) TextColor = _textColorList.ElementAt(0);
        }
        private RoomPM XRoomPM { get { return _pm; } }

        public List<string> ImageList { get { return _imageList; } }
        public List<Color> BackgroundColorList { get { return _backgroudColorList; } }
        public List<Color> TextColorList { get { return _textColorList; } }

        string IRoomVW.XText { get { return Text; } set { Text = value; } }

        string IRoomVW.XDiag
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("pushbutton");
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

        private void UpdateAppearance(int xValue)
        {
            if (_imageValue != xValue)
            {
                // Each list is used only when the value is a valid index into it. Example: with
                // two background colours, value 1 picks the second, while value 5 keeps the
                // current colours and shows question_mark.png.
                if (_imageList.Count > 0 & xValue < _imageList.Count) ImageSource = _imageList.ElementAt(xValue);
                else ImageSource = ImageSource = "question_mark.png";

                if (_backgroudColorList.Count > 0 & xValue < _backgroudColorList.Count) BackgroundColor = _backgroudColorList.ElementAt(xValue);
                if (_textColorList.Count > 0 & xValue < _textColorList.Count) TextColor = _textColorList.ElementAt(xValue);

                _imageValue = xValue;
            }
        }

        int IRoomVW.XValue
        {
            get
            {
                return _imageValue;

            }
            set
            {
                UpdateAppearance(value);

            }
        }
        IList<MenuItem> IRoomVW.XContextAction => null;

        int IRoomVW.XUpdateValue()
        {

            int xValue = _B10.Registers.ReadData(_statusMAddr, Modbus_device.ReadActionType.none);

            // After a click, polls skip the repaint until 100 ms have passed. The poll that clears
            // the lock still skips it, so the next poll redraws.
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
                UpdateAppearance(xValue);
            }


            // Returns the shown index, so during the lock it is the value from before the click.
            return _imageValue;
        }

        private int SendMsg()
        {
            // No write is made for a control point whose switch address became the 23130 marker in
            // XControlPoint_updated.
            if (_swAddr_fun5 != 23130)
            {
                var writeFrame = new Lib.Comm.Modbus.Modbus_dataFrame();
                writeFrame.Modbus_fun05_cmd(1, _swAddr_fun5, 1);//走到0.0
                _pm.XRoomsPM.XMainz.XDiagMsg.AppendLine(writeFrame.Diagframe);
                _pm.XRoomsPM.XMainz.B10_net.AppendCmd(writeFrame.DataFrame);

                // The timestamp and flag together start the lock that XUpdateValue measures
                // against C_lockStatustime.
                _lastOutputTime = DateTime.Now;
                _lockStatus = true;
            }

            return 0;
        }




    }
}
