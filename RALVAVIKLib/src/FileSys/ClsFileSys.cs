/*
 * Makes sure a named folder under the user's local application data exists, and a file in it, then
 * exposes their paths. The constructor works in order: root path, folder path, create the folder,
 * list the folder's files, create the file if it is missing. Because the list is taken before the
 * file is made, a newly created file is not in Files. ClearCurrentFolder empties the folder by
 * deleting and recreating it, and returns 0 on success or -1 on any error.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace RALVAVIK.Lib.FileSys
{
    public class ClsFileSys
    {
        public ClsFileSys(string foldername, string filename)
        {
            this.Foldername = foldername;
            this.Filename = filename;

            // get the local application data folder
            // note: don't use My documents
            RootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            CurrentFolder = Path.Combine(RootFolder, Foldername);

            // check if folder exist
            try
            {
                // Errors while creating the folder are swallowed. If it is still missing, the
                // GetFiles call below throws and construction fails there.
                if (!Directory.Exists(CurrentFolder))
                {
                    DirectoryInfo di = Directory.CreateDirectory(CurrentFolder);
                }
            }
            catch { }

            // fill the files
            Files = Directory.GetFiles(CurrentFolder);

            // check if file exist
            if (!File.Exists(Filename_fullPath))
            {
                // Disposing the stream from File.Create closes it at once, so the new empty file
                // is not left open.
                File.Create(Filename_fullPath).Dispose();
            }

        }
        /// <summary>
        /// Uses the default names.
        /// </summary>
        public ClsFileSys() : this("DefaultFolder", "Config")
        {
        }

        /// <summary>
        /// The same root as RootFolder, but no instance is needed, so nothing is created.
        /// </summary>
        public static string RootDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
        public int ClearCurrentFolder()
        {
            int st = -1;
            try
            {
                // The recursive delete also removes the file made by the constructor, and Files
                // still lists what was there before. Any exception leaves the result at -1.
                Directory.Delete(this.CurrentFolder, true);
                Directory.CreateDirectory(this.CurrentFolder);
                st = 0;
            }
            catch { }
            return st;
        }

        public string Foldername { get; }
        /// <summary>
        /// Setting a new Filename changes Filename_fullPath, which is rebuilt on each read, but no
        /// file is created for the new name.
        /// </summary>
        public string Filename { get; set; }

        public string Filename_fullPath
        {
            get
            {
                return Path.Combine(CurrentFolder, Filename);
            }
        }
        public string[] Files { get; }
        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("root folder: ");
                sb.AppendLine(">>> " + RootFolder);
                sb.AppendLine("current folder: ");
                sb.AppendLine(">>> " + CurrentFolder);

                sb.AppendLine("files");
                if (Files.Length == 0)
                    sb.AppendLine(">>> no file");
                else
                {
                    for (int i = 0; i < Files.Length; i++)
                    {
                        sb.AppendLine(">>> " + i.ToString() + " >>> " + Files.ElementAt(i));
                    }
                }
                sb.AppendLine("selected file: [" + Filename + "]");
                return sb.ToString();
            }
        }
        public string RootFolder { get; }
        /// <summary>
        /// Settable: a new value changes where Filename_fullPath and ClearCurrentFolder point, but
        /// Files and RootFolder stay as they were.
        /// </summary>
        public string CurrentFolder { get; set; }

    }
}
