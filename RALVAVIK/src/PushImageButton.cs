/*
 * An image button for one control point. On click it builds a Modbus function 05 frame for the
 * switch address, logs it to the diagnostic text and hands it to B10_net.AppendCmd. Polling
 * through XUpdateValue reads the status register and shows the ImageList entry at that index, or a
 * question-mark image for any index the list lacks. Each send sets a short lock so the polls right
 * after a click do not apply a status read before the device acts. The constructor adds the button
 * to its room and attaches the long-press menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;

using RALVAVIK.Lib.Comm.Modbus;
using static RALVAVIK.Lib.Devices.B10.B10VM;
using RALVAVIK.Lib.Devices;
using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    public class PushImageButton : ImageButton, IRoomVW
    {
        #region private 
        private RoomPM _pm;
        private B10_Maddr _statusMAddr;
        private int _swAddr_fun5;
        private DL_B10A _B10;
        private List<string> _imageList = new List<string>();
        private int _imageValue = 0; // image index of ImageList

        private DateTime _lastOutputTime;
        private const int C_lockStatustime = 100;   // if the device is really on it will be reset soon. 
        private bool _lockStatus = false;           //  if its moving for specfic millisec (it means the data is not reached to device yet) status result is not reliable.
        #endregion

        #region public
        public ClsControlPoint XControlPoint { get; set; }
        public PushImageButton(ClsControlPoint xControlPoint, RoomPM roomPM)
        {
            XControlPoint = xControlPoint;
            // This is called before _B10 and _pm are set, which XControlPoint_updated does not
            // use. It throws for an invalid switch address, which aborts construction.
            XControlPoint_updated();
            _B10 = roomPM.XRoomsPM.XMainz.B10_net.B10A;
            _pm = roomPM; 
            Aspect = Aspect.AspectFit;
            BackgroundColor = Color.Transparent;
            Source = "question_mark.png";
            // Starting at 10 means a first status read of any other value passes the change check
            // in UpdateImageValue and sets the image.
            _imageValue = 10;
            _pm.Add(this);
            LongPressActions_view s = new LongPressActions_view(_pm, this);

            Clicked += (object sender, EventArgs e) => 
            {
                SendMsg();
            };
        }

        public void XControlPoint_updated()
        {
            // The status address is rebuilt on every call, so a changed XStatusAddr takes effect
            // on the next poll.
            _statusMAddr = new B10_Maddr(XControlPoint.XStatusAddr);

            // An empty switch address disables the button; a later valid one enables it again.
            if (XControlPoint.XSWAddr.Length == 0)
            {
                IsEnabled = false;
                _swAddr_fun5 = 0;
            }
            else
            {
                // Fun5Addr returns null for an address it cannot convert, and that case throws
                // rather than keeping the previous coil address.
                var res = RALVAVIK.Lib.Devices.B10.B10VM.Fun5Addr(XControlPoint.XSWAddr);
                if (res == null)
                    throw new Exception("SW address is invalid");

                _swAddr_fun5 = (int)res;
                IsEnabled = true;
            }

            // When images are already loaded, the display restarts at index 0.
            if (_imageList.Count > 0)
            {
                Source = _imageList.ElementAt(0);
                _imageValue = 0;
            }
        }

        #endregion

        #region private 
        private RoomPM XRoomPM { get { return _pm; } }

        public List<string> ImageList { get { return _imageList; } }
        #endregion 

        #region IRoomVW interface
        string IRoomVW.XText
        {
            get { return string.Empty; }
            set { }
        }
        string IRoomVW.XDiag
        {
            get
            {
                var res = new StringBuilder();
                res.Append("pushbutton");
                // Example: switch address S, status address T and an empty title give
                // "pushbutton/S/T/<blank>".
                res.Append("/" + XControlPoint.XSWAddr);
                res.Append("/" + XControlPoint.XStatusAddr + "/");
                var act = XControlPoint.XTitle;
                if (act == null || act.Length == 0)
                    res.Append("<blank>");
                else
                    res.Append(act);
                return res.ToString();
            }
        }

        int IRoomVW.XValue
        {
            get { return _imageValue; }
            set { UpdateImageValue(value); }
        }
        IList<MenuItem> IRoomVW.XContextAction { get { return null; } }
        #endregion 

        #region public 
        int IRoomVW.XUpdateValue()
        {
            // The status register is read on every poll, even while locked, but its value is
            // applied only once the lock has cleared.
            int res = _B10.Registers.ReadData(_statusMAddr);
            if (_lockStatus)
            {
                var deltaTime = DateTime.Now - _lastOutputTime;
                // The lock clears on the first poll at least 100 ms after SendMsg. That poll still
                // skips the update, so the new status shows on the following poll.
                _lockStatus = (deltaTime.TotalMilliseconds < C_lockStatustime); 
            }
            else
                UpdateImageValue(res);
            return _imageValue;
        }

        private void UpdateImageValue(int xValue)
        {
            // An unchanged value skips the image reload.
            if (_imageValue != xValue)
            {
                try
                {
                    // ElementAt throws for an index outside the list, which lands in the catch.
                    Source = _imageList.ElementAt(xValue);
                    _imageValue = xValue;
                }
                catch
                {
                    Source = "question_mark.png";
                    // Example: with an empty list, a read of 0 fails and sets _imageValue to 0, so
                    // later reads of 0 are skipped. With two images, a read of 5 sets 2, so each
                    // later read of 5 retries and falls back again.
                    _imageValue = _imageList.Count;
                }
            }
        }

        #endregion
        #region gesture
        private int SendMsg()
        {
            var xframe = new Modbus_dataFrame();

            // Function 05 is the Modbus write-single-coil command, and the value passed here is
            // always 1.
            xframe.Modbus_fun05_cmd(1, _swAddr_fun5, true ? 1 : 0);
            _pm.XRoomsPM.XMainz.XDiagMsg.AppendLine(xframe.Diagframe);
            _pm.XRoomsPM.XMainz.B10_net.AppendCmd(xframe.DataFrame);

            // These two fields open the 100 ms window that XUpdateValue checks.
            _lastOutputTime = DateTime.Now;
            _lockStatus = true;

            return 0;
        }
        #endregion 
    }
}
