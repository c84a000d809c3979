/*
 * Finds backup files in one folder whose names start with a given prefix, contain an extension and
 * carry a date code after a dash, then marks all but the newest copies for deletion. Init must run
 * first: it scans the folder, sorts the rows by date code, sets CanDelete and returns how many
 * rows it marked. FileDelete then removes the marked files unless DryRun is set. Diag prints
 * either table.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace RALVAVIK.Lib.Tools
{
    public class ClsBackupCopyRemover
    {
        public int CopiesCnt { get; set; }
        public string Ext { get; set; }
        public DataTable First_dbf { get; set; }
        public DataTable Final_dbf { get; set; }
        public string TargetDir { get; set; }
        public string FileType { get; set; }
        public bool DryRun { get; set; }

        /// <summary>
        /// dryRun defaults to true, so nothing is deleted unless it is turned off; a null targetDir
        /// means the current directory.
        /// </summary>
        public ClsBackupCopyRemover(string fileType, string ext, int copiesCnt = 10, bool dryRun = true, string targetDir = null)
        {
            FileType = fileType;
            Ext = ext;
            CopiesCnt = copiesCnt;
            if (targetDir == null)
                TargetDir = Directory.GetCurrentDirectory();
            else
                TargetDir = targetDir;

            DryRun = dryRun;
        }

        public string Diag(DataTable dbf)
        {
            StringBuilder sb = new StringBuilder();
            if (dbf.Rows.Count == 0)
                sb.AppendLine("database empty");
            else
            {
                for (int i = 0; i < dbf.Rows.Count; i++)
                {
                    sb.Append(dbf.Rows[i]["DateCode"]?.ToString() + " : ");
                    sb.Append(dbf.Rows[i]["Size"]?.ToString() + " : ");
                    sb.Append(dbf.Rows[i]["CanDelete"]?.ToString() + " : ");
                    sb.Append(dbf.Rows[i]["Sname"]?.ToString() + " : ");
                    sb.Append(dbf.Rows[i]["fullname"]);
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        public int Init()
        {
            // These columns have no type, so every value is stored as text; later code parses Size
            // and compares CanDelete as strings.
            First_dbf = new DataTable();
            First_dbf.Columns.Add("Fullname");
            First_dbf.Columns.Add("Sname");
            First_dbf.Columns.Add("DateCode");
            First_dbf.Columns.Add("Size");
            First_dbf.Columns.Add("CanDelete");

            // Get the files in the directory
            DirectoryInfo Dir = new DirectoryInfo(TargetDir);

            FileInfo[] infoArray = Dir.GetFiles();
            string sName;
            string dateCode;
            foreach (FileInfo myFile in infoArray)
            {
                sName = myFile.Name;
                int pos1 = sName.IndexOf(FileType);

                // Only names that start with FileType are kept.
                if (pos1 != 0 | pos1 == -1) // locate prefix indicator
                    continue;

                int pos2 = sName.IndexOf(Ext);
                if (pos2 == -1)
                    continue;   //.bin | "NO extName

                int pos3 = sName.IndexOf('-');
                if (pos3 == -1)
                    continue;   // not true date code

                // The date code is the four characters after the first dash, so "fw-2405a.bin"
                // gives "2405"; fewer than four characters there make Substring throw.
                dateCode = sName.Substring(pos3 + 1, 4);

                First_dbf.Rows.Add(new object[]
                    {
                        myFile.FullName,
                        sName,
                        dateCode,
                        myFile.Length,
                        false
                    });
            }

            DataView dv = new DataView(First_dbf);
            // DateCode is text, so rows sort in string order; the newest copies come first only
            // when all date codes have the same length and format.
            dv.Sort = "DateCode DESC";
            Final_dbf = dv.ToTable();

            if (Final_dbf.Rows.Count == 0)
                return 0;   // no target file

            int item_cnt = 0;
            int delete_cnt = 0;

            // Example with CopiesCnt 2 and sizes 5, 0, 7, 3 in sorted order: 5 is kept, 0 is
            // marked because the file is empty, 7 is kept, 3 is marked because two copies are
            // already kept, and 2 is returned. Empty files never use up a kept slot.
            for (int i = 0; i < Final_dbf.Rows.Count; i++)
            {
                if (long.Parse((Final_dbf.Rows[i]["Size"].ToString())) == 0)
                {
                    Final_dbf.Rows[i]["CanDelete"] = true;
                    delete_cnt++;
                }
                else
                {
                    if (item_cnt < CopiesCnt)
                        item_cnt++; // no delete
                    else
                    {
                        Final_dbf.Rows[i]["CanDelete"] = true;
                        delete_cnt++;
                    }
                }
            }
            return delete_cnt;
        }

        /// <summary>
        /// When DryRun is off, this needs Init to have filled Final_dbf.
        /// </summary>
        public string FileDelete()
        {
            StringBuilder sb = new StringBuilder();
            if (DryRun)
                sb.AppendLine("dry run only: no files to be delete");
            else
            {
                for (int i = 0; i < Final_dbf.Rows.Count; i++)
                {
                    // CanDelete is stored as text, so a set flag reads as "True".
                    if (Final_dbf.Rows[i]["CanDelete"].ToString() == "True")
                    {
                        string fullname = Final_dbf.Rows[i]["Fullname"].ToString();
                        System.IO.File.Delete(fullname);
                        sb.AppendLine("Delete: " + fullname);
                    }
                }
            }

            return sb.ToString();
        }
    }
}
