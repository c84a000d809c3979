/*
 * Abstract base for Modbus devices that implements I_device around one Modbus_device register
 * store, which the constructor creates. Modbus_No, Registers and CoreDevice all reach that same
 * store. ProcessReply wraps a request frame and its reply frame and has the store save the
 * register values. Diag reads holding registers back out of the store as hex. Subclasses decide
 * what to poll through Polling_cmd.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALVAVIK.Lib.Comm;
namespace RALVAVIK.Lib.Devices
{
    public abstract class DL_modbus : I_device
    {
        #region for I_device
        public TJ_products.G_type GenericType { get; set; }
        public TJ_products.S_types SpecificType { get; set; }

        public Device_status DeviceStatus { get; set; }
        /// <summary>
        /// The Modbus address is held in the register store, not in this class, so reads and writes
        /// go straight through to _regs.
        /// </summary>
        public byte Modbus_No
        {
            get
            {
                return _regs.ModbusNo;
            }
            set
            {
                _regs.ModbusNo = value;
            }
        }


        public int DeviceID { get; set; }
        public object CoreDevice
        {
            get
            {
                return _regs;
            } 
        }

        #endregion


        /// <summary>
        /// Each subclass builds the request frames that are sent to poll its device.
        /// </summary>
        public abstract List<ClsDataFrame> Polling_cmd();

        /// <summary>
        /// Assigned only in the constructor; internal, so other code in this assembly can reach it
        /// without going through Registers.
        /// </summary>
        internal RALVAVIK.Lib.Comm.Modbus.Modbus_device _regs;

        public RALVAVIK.Lib.Comm.Modbus.Modbus_device Registers
        {
            get
            {
                return _regs;
            }
        }

        public RALVAVIK.Lib.Comm.I_network Network { get; set; }

        /// <summary>
        /// The first line is "address/generic type/specific type". It is followed by the hex of
        /// `length` holding registers from `starting`, taken from the values the store has saved;
        /// the defaults give registers 0–9.
        /// </summary>
        public string Diag(int starting = 0, int length=10)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.Modbus_No.ToString() + "/" +
                         this.GenericType.ToString() + "/" +
                         this.SpecificType.ToString());
            ClsDataFrame_integer frame = this.Registers.Get_HRegs(starting,length);
            sb.Append(frame.HexSpaceString);
            sb.AppendLine();
            return sb.ToString();
        }

        public void ProcessReply(ClsDataFrame txframe, ClsDataFrame rxframe)
        {
            // The request goes in with the reply, so SaveRegisters gets both frames and not just
            // the reply.
            RALVAVIK.Lib.Comm.Modbus.Modbus_dataFrame mtx = new RALVAVIK.Lib.Comm.Modbus.Modbus_dataFrame()
            {
                DataFrame = txframe
            };
            RALVAVIK.Lib.Comm.Modbus.Modbus_dataFrame mrx = new RALVAVIK.Lib.Comm.Modbus.Modbus_dataFrame()
            {
                DataFrame = rxframe
            };
            // to save "registers value" for "later usage: display, value checking"
            _regs.SaveRegisters(mtx, mrx);
        }

        public DL_modbus(byte modbus_No, int hRegSize, int iRegSize)
        {
            // The store is made here, so Modbus_No, Registers and Diag can be used as soon as
            // construction ends.
            _regs = new RALVAVIK.Lib.Comm.Modbus.Modbus_device(modbus_No, hRegSize, iRegSize, 128); 
        }
    }
}
