/*
 * Formats a frame of integer words as Intel HEX text. Each word is written as hex, and that text
 * is turned back into bytes. The bytes are cut into data records of byte_per_line bytes at
 * consecutive addresses starting from start_addr, and the end-of-file record closes the output.
 */
using RALVAVIK.Lib.Comm;
using System.Text;

namespace RALVAVIK.Lib.Tools
{
    public class IntelHexFile
    {
        // dataWidth = 16 | 32
        public static string Generate(ClsDataFrame_integer opCode, int byte_per_line, int dataWidth, int start_addr)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // A dataWidth of 16 gives four hex digits per word and 32 gives eight.
            for (int i = 0; i < opCode.Length; i++)
                stringBuilder.Append(opCode.Frame[i].ToString(string.Format("X{0}", dataWidth / 4)));

            ClsDataFrame dataFrame = new ClsDataFrame(256);
            dataFrame.Length = ClsHexString.To_byteArray(dataFrame.Frame, stringBuilder.ToString());

            // The line count rounds up: 20 bytes at 16 per line give two records, and the last one
            // holds 4.
            int lineNo = dataFrame.Length / byte_per_line;
            int remain = dataFrame.Length % byte_per_line;
            if (remain != 0) lineNo += 1;

            StringBuilder C_file = new StringBuilder();
            for (int n = 0; n < lineNo; n++)
            {
                int checkSum = 0;

                C_file.Append(":");  // ':10270000210CB43A'

                int length;
                if (n + 1 == lineNo && remain != 0) // last line and remain
                    length = remain;
                else
                    length = byte_per_line;

                C_file.Append(string.Format("{0:X2}", length));
                checkSum += length;

                int startAddr = start_addr + (byte_per_line * n);

                C_file.Append(startAddr.ToString("X4"));

                ClsDataFrame addr = new ClsDataFrame(256);
                addr.Length = ClsHexString.To_byteArray(addr.Frame, startAddr.ToString("X4"));  // "ABCD" to 0xAB, 0xCD
                // The checksum takes in the address bytes as parsed from the four-digit hex text.
                for (int i = 0; i < addr.Length; i++)
                    checkSum += addr.Frame[i];

                C_file.Append("00");  // must be 00

                for (int i = 0; i < length; i++)
                {
                    int val = dataFrame.Frame[(n * byte_per_line) + i];
                    C_file.Append(val.ToString("X2"));
                    checkSum += val;
                }

                // The checksum is the two's complement of the low byte of the sum: a sum of 0x1F3
                // gives 0x0D.
                C_file.Append(string.Format("{0:X2}", (0x100 - (checkSum % 0x100)) & 0xFF));
                C_file.AppendLine();
            }

            C_file.Append(":00000001FF");

            return C_file.ToString();
        }
    }
}
