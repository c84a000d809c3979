/*
 * Shows one Modbus status value as a Xamarin.Forms button whose image and colours come from
 * dictionaries keyed by that value, and queues a function-05 write when the button is clicked. The
 * constructor takes the B10A device from the room's shared B10 network. If the control point has
 * an image scheme, it also fills the three dictionaries from the RoomsPM. Each poll through
 * XUpdateValue reads the status register and repaints through UpdateAppearance. The exception is a
 * short lock window after a click, which keeps the old look while the sent command settles.
 */
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices;
using static RALVAVIK.Lib.Devices.B10.B10VM;
using RALVAVIK.Lib.Devices.B10;
using RALVAVIK.NSControlPoint;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Xamarin.Forms;


namespace RALVAVIK
{
    public class PushButton : Button, IRoomVW
    {
        private B10_Maddr _statusMAddr;
        /// <summary>
        /// Holds the address returned by Fun5Addr, or 23130 when Fun5Addr gives no value; SendMsg
        /// sends nothing while it holds 23130.
        /// </summary>
        private int _swAddr_fun5;
        private DL_B10A _B10;
        private DateTime _lastOutputTime;
        /// <summary>
        /// Length in milliseconds of the lock window, measured from _lastOutputTime.
        /// </summary>
        private const int C_lockStatustime = 100;
        private bool _lockStatus = false; //確保輸出mAddr output和紀錄內mADDr一致 防止資料在落地過程中無端拿到錯誤數值

        public RoomPM XRoomPM { get; }

        public DataTable Display_table { get; set; }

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

        int IRoomVW.XValue
        {
            get
            {
                return _dispValue;
            }
            set
            {
                UpdateAppearance(value);
            }
        }


        /// <summary>
        /// The value currently drawn. UpdateAppearance repaints only when a new value differs from
        /// it, so setting it to an unused value forces the next repaint.
        /// </summary>
        private int _dispValue = 0;

        public Dictionary<int, string> Image_dict { get; private set; } = new Dictionary<int, string>();
        public Dictionary<int, Color> BackgroundColor_dict { get; } = new Dictionary<int, Color>();
        public Dictionary<int, Color> TextColor_dict { get; } = new Dictionary<int, Color>();


        public PushButton(ClsControlPoint xControlPoint, RoomPM roomPM)
        {
            // constructor
            this.XControlPoint = xControlPoint;
            // XControlPoint_updated runs before XRoomPM is assigned, so its scheme lookup is
            // skipped here and done by the block further down instead.
            this.XControlPoint_updated();

            this.XRoomPM = roomPM;
            _B10 = XRoomPM.XRoomsPM.XMainz.B10_net.B10A;

            BackgroundColor = Color.LightGray;
            TextColor = Color.Black;
            BorderColor = Color.Black;
            BorderWidth = 1;
            CornerRadius = 5;
            ImageSource = "question_mark.png";
            // Set to 10 after the defaults so that a first poll returning 0 still differs and
            // repaints from the dictionaries. The UpdateAppearance(0) inside XControlPoint_updated
            // did nothing, because _dispValue was still 0 then.
            _dispValue = 10;


            //get image, background color and text color
            // A button without schemes (RoomDP_valviVelPage_Old) keeps the dictionaries its page
            // fills.
            if (xControlPoint.XImage_scheme != null)
            {
                // Only the image scheme is tested; the background and text schemes are passed on
                // as they are, whatever they hold.
                Image_dict = XRoomPM.XRoomsPM.Get_image_dict(xControlPoint.XImage_scheme);
                BackgroundColor_dict = XRoomPM.XRoomsPM.Get_backgroundColor_dict(xControlPoint.XBackgroundColor_scheme);
                TextColor_dict = XRoomPM.XRoomsPM.Get_textColor_dict(xControlPoint.XTextColor_scheme);
            }

            //end up with SendMsg
            Clicked += (sender, e) =>
            {
                SendMsg();
            };

        }

        /// <summary>
        /// Rebuilds the title, status address and switch address from XControlPoint. Call it again
        /// after the control point changes so all three stay in step.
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
            if (XRoomPM != null && XControlPoint.XImage_scheme != null)
            {
                // After the constructor, a changed image scheme (CP_Select_image) is looked up
                // again and redrawn.
                Image_dict = XRoomPM.XRoomsPM.Get_image_dict(XControlPoint.XImage_scheme);
                _dispValue = 10;
            }
            // Repaints with value 0 only if _dispValue is not already 0. After the reset to 10
            // above it does repaint, and keys missing from a dictionary fall back to
            // question_mark.png, LightCyan and Red.
            UpdateAppearance(0);
        }

        private void UpdateAppearance(int xValue)
        {
            if (_dispValue != xValue)
            {
                // Each of the three lookups is made on its own, so a value can match an image yet
                // fall back on colour. Example: value 2 with images only for 0 and 1 shows
                // question_mark.png.
                if (Image_dict.ContainsKey(xValue)) ImageSource = Image_dict[xValue]; else ImageSource = "question_mark.png";
                if (BackgroundColor_dict.ContainsKey(xValue)) BackgroundColor = BackgroundColor_dict[xValue];
                else BackgroundColor = Color.LightCyan;
                if (TextColor_dict.ContainsKey(xValue)) TextColor = TextColor_dict[xValue];
                else TextColor = Color.Red;

                _dispValue = xValue;


            }
        }

        IList<MenuItem> IRoomVW.XContextAction => null;

        int IRoomVW.XUpdateValue()
        {

            // The read happens on every poll, even while locked, but its result is dropped until
            // the lock is over.
            int xValue = _B10.Registers.ReadData(_statusMAddr, Modbus_device.ReadActionType.none);

            // Example with the 100 ms window: a click at t=0, a poll at 50 ms keeps the old look,
            // a poll at 120 ms only clears the lock, and the next poll repaints.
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


            // Returns the drawn value, which during a lock is still the value from before the
            // click, not the one just read.
            return _dispValue;
        }

        private int SendMsg()
        {
            // 23130 marks a control point without a usable switch address, so clicking it does
            // nothing.
            if (_swAddr_fun5 != 23130)
            {
                var writeFrame = new Lib.Comm.Modbus.Modbus_dataFrame();
                writeFrame.Modbus_fun05_cmd(1, _swAddr_fun5, 1);//走到0.0
                XRoomPM.XRoomsPM.XMainz.XDiagMsg.AppendLine(writeFrame.Diagframe);
                XRoomPM.XRoomsPM.XMainz.B10_net.AppendCmd(writeFrame.DataFrame);

                // Starts the lock window that XUpdateValue checks, so polls do not redraw until it
                // has passed.
                _lastOutputTime = DateTime.Now;
                _lockStatus = true;
            }

            return 0;
        }




    }
}
