/*
 * Maps function block numbers 0–511 to the bits N16.0–N31.31; for example, block 100 gives N19.4,
 * and any other number gives an empty string.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public class FunBlock_storage
    {
        public static string Get_addr(int xFunBlockNo)

        {
            if (xFunBlockNo >= 512 || xFunBlockNo < 0) return string.Empty;
            int n_no = xFunBlockNo / 32 + 16;
            int bitPos = xFunBlockNo % 32;
            return "N" + n_no.ToString() + "." + bitPos.ToString();
        }
    }
}
