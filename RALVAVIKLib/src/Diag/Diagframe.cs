/*
 * Formats the first len bytes of a frame as the count, " /", then each byte as 0xNN with one space
 * between bytes.
 */
using System;
using System.Linq;

using System.Text;
namespace RALVAVIK.Lib.Diag
{
    public class Diagframe

    {
        static public string DiagFrame(byte[] frame, int len)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(len.ToString() + " /");
            for (int i = 0; i < len; i++)
            {
                {
                    // A space goes before every byte but the first, so there is no space after the
                    // slash: {0x01, 0xAB} with len 2 gives "2 /0x01 0xAB".
                    if (i > 0)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(String.Format("0x{0:X2}", frame[i]));
                }
            }
            return sb.ToString();
        }
    }
}
