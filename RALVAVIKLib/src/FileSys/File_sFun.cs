/*
 * Static helpers for file names: a backup copy next to a file, the next free-looking numbered
 * name, and a name with a suffix and optional new extension. Only BackupFile touches the disk; the
 * other two just build strings.
 */
using RALVAVIK.Lib.Tools;
using System;
using System.IO;

namespace RALVAVIK.Lib.FileSys
{
    public class File_sFun
    {
        public static ClsReply BackupFile(string src_fullPath)
        {
            // Only a successful copy sets Status to 0; on failure only Msg is set, with the
            // exception text.
            ClsReply st = new ClsReply();
            try
            {
                string dirname = Path.GetDirectoryName(src_fullPath);
                string changedName = Path.GetFileNameWithoutExtension(src_fullPath) + "_backup";
                string extension = Path.GetExtension(src_fullPath);
                string newFileName = Path.Combine(dirname, changedName + extension);
                // The old backup is deleted first because File.Copy without overwrite throws if
                // the target exists. E.g. C:\d\cfg.xml is copied to C:\d\cfg_backup.xml.
                if (System.IO.File.Exists(newFileName)) System.IO.File.Delete(newFileName);
                System.IO.File.Copy(src_fullPath, newFileName);
                st.Status = 0;
            }
            catch (Exception ex)
            {
                st.Msg = ex.Message;
            }
            return st;

        }

        public static string NextFileName(string fileName)
        {
            string directoryPath = Path.GetDirectoryName(fileName);
            string ext = Path.GetExtension(fileName);
            string fileOnlyName = Path.GetFileNameWithoutExtension(fileName).Trim();

            // set a = parse(last number)
            int? number = null;
            // The counter is taken from the first "(" onward, and everything after it is dropped
            // from the name. E.g. "report.txt" has no bracket and becomes "report (1).txt".
            int bracket = fileOnlyName.IndexOf("(");
            if (bracket != -1)
            {
                number = Conv.Parse_int(fileOnlyName.Substring(bracket));
                fileOnlyName = fileOnlyName.Substring(0, bracket).Trim();
            }
            // xName = xName (a+1)
            string newFilenameWithNumber;
            // If Parse_int gives no value, the name gets " (1)" as if it had no counter.
            if (!number.HasValue) newFilenameWithNumber = fileOnlyName + " (1)";
            else newFilenameWithNumber = fileOnlyName + " (" + (number + 1).ToString() + ")";

            string newFilenameWithExt = newFilenameWithNumber + ext;
            string newFileName = Path.Combine(directoryPath, newFilenameWithExt);

            return newFileName;
        }

        public static string Get_filename_with_suffix(string src_fullPath, string xSuffix, string xExtension = "")
        {
            string dirname = Path.GetDirectoryName(src_fullPath);
            string rootName = Path.GetFileNameWithoutExtension(src_fullPath);   // without extension
            // A blank xExtension keeps the source extension, and a bare one gets a dot, e.g.
            // ("C:\d\log.txt", "_old", "csv") gives "C:\d\log_old.csv".
            if (string.IsNullOrWhiteSpace(xExtension)) xExtension = Path.GetExtension(src_fullPath);
            else if (!xExtension.Contains(".")) xExtension = "." + xExtension;
            return Path.Combine(dirname, rootName + xSuffix + xExtension);
        }

    }
}
