/*
 * Checks one part of a dotted IP address: it is valid if it converts to an integer from 0 to 255,
 * and otherwise an error line is added to sb.
 */
using System;

using System.Text;
namespace RALVAVIK.Lib.Diag
{
    public class IP_entry
    {
        public static bool validDigit(string xDigit, StringBuilder sb)
        {
            bool st = true;
            try
            {
                // Convert.ToInt32 returns 0 for a null string, so null passes as valid.
                int a = Convert.ToInt32(xDigit);
                if (a < 0 | a > 255)
                {
                    st = false;
                    sb.AppendLine("error on [" + xDigit + "] IP address: 1 .. 254");
                }
            }
            catch
            {
                // Text that is not a number, or is too big for an int, makes Convert throw; it is
                // reported the same way as an out-of-range value.
                st = false;
                sb.AppendLine("error on [" + xDigit + "] IP address: 1 .. 254");
            }
            return st;
        }
    }
}
