/*
 * One code word together with the text it came from. Diag prints it as four hex digits and that
 * text, and a new empty entry holds 0xFFF7.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public class Cls_vCode
    {
        public int Vcode { get; set; }
        public string Source { get; set; }
        public string Diag
        {
            get
            {
                return string.Format("0x{0:X4}\t{1}", Vcode, Source);
            }
        }
        public Cls_vCode()
        {
            Vcode = 0xFFF7;
            Source = string.Empty;
        }
        public Cls_vCode(int vCode, string src)
        {
            Vcode = vCode;
            Source = src;
        }
    }

}
