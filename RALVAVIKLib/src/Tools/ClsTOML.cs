/*
 * Finds one key's value in a simple key/value text file by scanning it line by line.
 */
using System;
using System.IO;
namespace RALVAVIK.Lib.Tools {
    public class ClsTOML {
        /// <summary>
        /// Get the value of a parameter in a *.toml file
        /// </summary>
        public static String Get_one_parameter(String xFileName, String xParameterName,
            String[] xDelimiter) {
            String line;
            bool rtn = false;
            String rtnString = String.Empty;

            System.Console.WriteLine("reading file: " + xFileName);
            // Opening the file is outside the try, so a missing file throws to the caller. Read
            // errors inside the loop are only logged, and whatever has been found so far is
            // returned.
            using (System.IO.StreamReader file = new System.IO.StreamReader(xFileName)) {
                try {
                    do {
                        line = file.ReadLine();
                        if (line != null) {
                            // Empty parts are dropped, so a line that starts with the delimiter or
                            // repeats it can still split into two parts.
                            String[] items = line.Split(xDelimiter, StringSplitOptions.RemoveEmptyEntries);
                            if (items.Length != 2) continue;
                            if (items[0].Trim().ToUpper() == xParameterName.ToUpper()) {
                                System.Console.WriteLine(items[0] + ":" + items[1]);
                                // The value is trimmed but not unquoted: with delimiter "=", "port
                                // = 5020" gives "5020".
                                rtnString = items[1].Trim();
                                rtn = true;
                            }
                        }
                    } while ((line != null) && !rtn);
                }
                catch (Exception ex) {
                    System.Console.WriteLine("error to read <" + xFileName + ">\n" + ex.Message);
                }
                file.Close();
            }

            return rtnString;
        }
    }
}
