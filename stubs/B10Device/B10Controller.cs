using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;
using RALVAVIK.Lib.Devices.B10;

namespace B10Device
{
    /// <summary>
    /// Stands for the B10 controller: Modbus RTU slave 1 with holding registers Qn = 2n, 2n+1 and
    /// Rn = 16+2n, 17+2n (bits 16-31 in the second). fun03 reads them, fun10 writes them, fun05 on
    /// coil 0x3000+i with value 1 presses input R0.i: that bit toggles, and so does every output
    /// wired to it ("R0.0=Q1.0"), which here plays the controller's own program. A dimmer wired
    /// "Q3=R3" reports back in R3, after each request, what Q3 holds: its levels (LB, HB) as
    /// status and its enable bits (LEN, HEN) as done bits (LDN, HDN).
    /// </summary>
    public class B10Controller
    {
        public const int C_Registers = 64;

        public Modbus_device Registers { get; } = new Modbus_device(1, C_Registers, 0, 0);
        private readonly Dictionary<int, List<B10VM.B10_Maddr>> _wiring = new();
        private readonly Dictionary<int, int> _dimmers = new();  // first register of Qn, of Rn

        public B10Controller(IEnumerable<string> xWiring)
        {
            foreach (string w in xWiring)
            {
                string[] io = w.Split('=');
                if (io[0].StartsWith("Q") && !io[0].Contains('.'))
                {
                    var q = new B10VM.B10_Maddr(io[0]);
                    var r = new B10VM.B10_Maddr(io[1]);
                    if (!q.Valid || !r.Valid || r.XAddrType != "R" || r.IsBitAddr) throw new ArgumentException($"{w}: a dimmer is Qn=Rn");
                    _dimmers[q.StartingRegister] = r.StartingRegister;
                    continue;
                }
                int coil = B10VM.Fun5Addr(io[0]) ?? throw new ArgumentException($"{w}: inputs are R0.0 to R0.31");
                var output = new B10VM.B10_Maddr(io[1]);
                if (!output.Valid || !output.IsBitAddr) throw new ArgumentException($"{w}: an output is a bit, like Q1.0");
                if (!_wiring.ContainsKey(coil - 0x3000)) _wiring[coil - 0x3000] = new List<B10VM.B10_Maddr>();
                _wiring[coil - 0x3000].Add(output);
            }
        }

        /// <summary>
        /// The answer to one request frame, or null where a B10 stays silent (other slave, bad CRC).
        /// </summary>
        public byte[] Answer(byte[] xRequest, int xLength)
        {
            if (xLength < 8 || xRequest[0] != 1 || !ClsCRC.Ck_crc(xRequest, xLength)) return null;
            int fun = xRequest[1];
            int addr = xRequest[2] * 256 + xRequest[3];
            int count = xRequest[4] * 256 + xRequest[5];
            var reply = new ClsDataFrame(256);
            lock (Registers)
            {
                switch (fun)
                {
                    case 3:
                        if (count < 1 || count > 125 || addr + count > C_Registers) return ExceptionReply(fun, 2);
                        reply.Append(new byte[] { 1, 3, (byte)(count * 2) }, 3);
                        for (int i = 0; i < count; i++)
                        {
                            reply.AddByte((byte)(Registers.HReg[addr + i] >> 8));
                            reply.AddByte((byte)Registers.HReg[addr + i]);
                        }
                        break;
                    case 5:
                        if (addr >= 0x3000 && addr < 0x3020 && count == 1) Press(addr - 0x3000);
                        reply.Append(xRequest, 6);
                        break;
                    case 0x10:
                        if (count < 1 || xRequest[6] != count * 2 || xLength != 9 + count * 2 || addr + count > C_Registers)
                            return ExceptionReply(fun, 2);
                        for (int i = 0; i < count; i++)
                            Registers.HReg[addr + i] = xRequest[7 + 2 * i] * 256 + xRequest[8 + 2 * i];
                        reply.Append(xRequest, 6);
                        break;
                    default:
                        return ExceptionReply(fun, 1);
                }
                foreach (var (q, r) in _dimmers)
                {
                    Registers.HReg[r] = Registers.HReg[q];
                    Registers.HReg[r + 1] = Registers.HReg[q + 1];
                }
            }
            reply.Add_crc();
            return reply.DataArray;
        }

        private void Press(int xInput)
        {
            Registers.ToggleBit(new B10VM.B10_Maddr($"R0.{xInput}"));
            if (_wiring.TryGetValue(xInput, out var outputs))
                foreach (var output in outputs) Registers.ToggleBit(output);
        }

        private static byte[] ExceptionReply(int xFun, int xCode)
        {
            var reply = new ClsDataFrame(new byte[] { 1, (byte)(xFun | 0x80), (byte)xCode, 0, 0 }, 3);
            reply.Add_crc();
            return reply.DataArray;
        }
    }
}
