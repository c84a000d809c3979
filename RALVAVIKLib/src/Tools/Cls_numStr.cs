/*
 * Converts decimal text, or hexadecimal text that starts with 0x, to integers, with one variant
 * that limits the result to 0 through 65535. Hex text is read one digit at a time through
 * HexDigit_toValue and Hex_toValue.
 */
using System;

namespace RALVAVIK.Lib.Tools
{

    public class Cls_numStr
    {
        public static bool HexDigit_toValue(Char chr, out int val) // pass
        {
            bool legal = true;
            val = 0;

            // Letters are accepted in either case, so 'b' and 'B' both give 11.
            if (chr >= 'A' & chr <= 'F')
                val = chr - 'A' + 10;
            else if (chr >= 'a' & chr <= 'f')
                val = chr - 'a' + 10;
            else if (chr >= '0' & chr <= '9')
                val = chr - '0';
            else
                legal = false;

            return legal;
        }

        public static bool Hex_toValue(string s, out int val)
        {
            int result = 0;
            int temp = 0;
            val = 0;

            // An empty string passes with a value of 0, and more than eight hex digits overflow
            // int with no error.
            for (int i = 0; i < s.Length; i++)
            {
                if (HexDigit_toValue(s[i], out temp))
                    result = result * 16 + temp;
                else
                    return false;
            }

            val = result;

            return true;
        }

        // 0xF38B, 63883
        public static int ToInt16(string str, int xDefault = 0)
        {
            int val;
            bool b2 = ToInt16(str, out val);
            if (!b2)
                val = xDefault;

            return val;
        }
        public static bool ToInt16(string str, out int val) // pass
        {
            bool r;
            // Text of exactly "0x" is too short for the hex branch, so it goes to int.TryParse and
            // fails.
            if (str.Length > 2 && str.Substring(0, 2).ToLower() == "0x")
                r = Hex_toValue(str.Substring(2), out val); //0x is formatted (transposed) in HEX form
            else
                r = int.TryParse(str, out val); // 0 is formatter (transposed) in DEC form

            // Values outside 0 to 65535 fail, so "-5" and "0x10000" both return false with val set
            // to 0.
            if (r && val <= 65535 && val >= 0)
                ;
            else
            {
                val = 0;
                r = false;
            }

            return r;
        }
        public static bool ToInt(string str, out int val) // pass
        {
            bool r;
            // Same parsing as ToInt16, but with no range check.
            if (str.Length > 2 && str.Substring(0, 2).ToLower() == "0x")
                r = Hex_toValue(str.Substring(2), out val); //0x is formatted (transposed) in HEX form
            else
                r = int.TryParse(str, out val); // 0 is formatter (transposed) in DEC form

            return r;
        }
    }
}
