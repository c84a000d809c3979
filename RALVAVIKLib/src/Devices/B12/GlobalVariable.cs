/*
 * Holds a variable's device number, name, operand and message set, and Diag formats all four on
 * one line; the constructor creates a MsgSet so Diag can read its CS_string.
 */
using RALVAVIK.Lib.Devices;



namespace RALVAVIK.Lib.Devices.B12
{
    public  class GlobalVariable
    {
        public int DeviceNo { get; set; }
        public string Name { get; set; }
        public int Operand { get; set; }
        public MsgSet MsgSet { get; set; }
        public string Diag
        {
            get
            {
                return string.Format(@"DeviceNo{0} | Name:{1} | operand:{2} |MsgSet: {3}",
                  DeviceNo,Name, Operand,MsgSet.CS_string);
            }
        }
        public GlobalVariable()
        {
            Name = string.Empty;
            Operand = 0;
            MsgSet=new MsgSet();
        }
    }
}
