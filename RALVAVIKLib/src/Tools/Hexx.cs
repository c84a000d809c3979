/*
 * Maps numbers 0 to 35 to a single character, '0' to '9' and then 'A' to 'Z', and back.
 * ClsDateTimeStamp uses it for the short-form year and month.
 */
using System;

namespace RALVAVIK.Lib.Tools {
    public class Hexx {
        public static string FromNum(int Num1) {
            if (Num1 < 10) return Num1.ToString();
            else if (Num1 < 36) return ((char)(Num1 - 10 + 65)).ToString();
            else throw new Exception("out of range in Hexx");
        }
        public static int ToNum(string Hex1) {
            // Only the first character is read. Letters map from 'A' = 10 upward, and other
            // characters are taken as digits by subtracting '0'.
            int c = Hex1.ToUpper()[0];
            if (c >= 65) return c - 65 + 10;
            else return c - 48;
        }
    }
}
