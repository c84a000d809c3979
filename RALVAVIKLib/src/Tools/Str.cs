/*
 * Capitalizes the first letter of trimmed text and lowercases the rest.
 */
using System;

namespace RALVAVIK.Lib.Tools
{
    public class Str
    {
        public static string FirstCapital(string a)
        {
            // Null or blank text is returned unchanged; " hELLO " becomes "Hello".
            if (string.IsNullOrWhiteSpace(a))
                return a;
            else
            {
                string trimmed = a.Trim().ToLower();
                string c = trimmed.Substring(0, 1).ToUpper();
                string rest = trimmed.Substring(1);
                return c + rest;
            }
        }
    }
}
