/*
 * Works out the full path of a file in a subfolder of the user's My Documents folder and creates
 * the subfolder, but not the file. The static helper builds a throwaway instance just for the
 * path, so it too creates the folder. DataFolder is derived from Filename_fullPath, so setting
 * that property also moves the folder that ClearDataFolder deletes.
 */
using System;
using System.Text;
using System.IO;

namespace RALVAVIK.Lib.FileSys
{
   public class ClsFileSys_documentFolder
    {
        public static string GetFileName_fullPath(string myDoc_subFolder, string fileName)
        {
            ClsFileSys_documentFolder config1 = new ClsFileSys_documentFolder(myDoc_subFolder, fileName);
            return config1.Filename_fullPath;
        }

        public ClsFileSys_documentFolder(string myDoc_subFoler, string filename)
        {
            this.MyDocument_subFolder = myDoc_subFoler;
            this.MyDocument_folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string firstChar;
            // An empty subfolder name makes Substring throw. A single leading slash or backslash
            // is removed, because Path.Combine returns a rooted second part as it stands and would
            // drop My Documents, e.g. "\data" becomes "data". MyDocument_subFolder keeps the value
            // as passed in.
            firstChar = myDoc_subFoler.Substring(0, 1);
            if (!("\\/".IndexOf(firstChar) == -1))
                myDoc_subFoler = myDoc_subFoler.Substring(1);
            string dataFolder = Path.Combine(MyDocument_folder, myDoc_subFoler);
            try
            {
                // Creation errors are swallowed, so the path is returned even if the folder could
                // not be made.
                if (!Directory.Exists(dataFolder))
                {
                    DirectoryInfo di = Directory.CreateDirectory(dataFolder);
                }
            }
            catch { }
            Filename_fullPath = Path.Combine(dataFolder, filename);
        }
        public int ClearDataFolder()
        {
            int st = -1;
            try
            {
                // Deletes the data folder with every file in it and creates it again empty;
                // returns 0 on success or -1 if either step throws.
                Directory.Delete(this.DataFolder, true);
                Directory.CreateDirectory(this.DataFolder);
                st = 0;
            }
            catch { }
            return st;
        }

        public string MyDocument_folder { get; }            // my documents folder
        public string MyDocument_subFolder { get; }           // No 1 sub folder
        public string DataFolder
        {
            get
            {
                return Path.GetDirectoryName(Filename_fullPath);
            }
        }
        public string Filename_fullPath { get; set; }           // No 2
        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"MyDocument folder: {MyDocument_folder}");
                sb.AppendLine($"DatFolder: {DataFolder}");
                sb.AppendLine($"Filename: {Path.GetFileName(Filename_fullPath)}");
                return sb.ToString();
            }
        }
    }
}
