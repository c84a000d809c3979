/*
 * Splits a file path into folder, base name, suffix, version number and extension, and builds the
 * path for the next version. Setting SourceFile_fullPath does all the parsing. The other getters,
 * ResultFile_fullPath among them, read the fields it fills, so it must be set first.
 */
using System.IO;
using System.Text;

namespace RALVAVIK.Lib.Tools
{
    // bin file convention
    // base_name -- pass # .bin
    // base_name -- 55pass23.bin

    public class Cls_fileName
    {
        private string _sourceFile_fullPath;
        private string _folder;
        private string _filename;
        private string _base_filename;
        private string _extension;

        public string SourceFile_fullPath
        {
            get { return _sourceFile_fullPath; }
            set
            {
                _sourceFile_fullPath = value;
                _folder = Path.GetDirectoryName(_sourceFile_fullPath);
                _filename = Path.GetFileNameWithoutExtension(_sourceFile_fullPath);
                // A name such as "fw..bin" leaves "fw." once the extension is removed, and the
                // trailing dot is dropped here. An empty file name makes this index throw.
                if (_filename[_filename.Length - 1] == '.')
                {
                    _filename = _filename.Substring(0, _filename.Length - 1);
                }
                _extension = Path.GetExtension(_sourceFile_fullPath);

                // "55pass23.bin" analysis
                string[] searchString = new string[1] { "--" };
                string[] words = _filename.Split(searchString, System.StringSplitOptions.None);
                _base_filename = words[0];
                // Without "--" the whole name is the base, and Suffix and Version keep their
                // current values.
                if (words.GetUpperBound(0) > 0)
                {
                    int resultVersion;
                    if (Conv.Parse_int2(words[1], out resultVersion))
                    {
                        Version = resultVersion;
                        int OutPwLength = Version.ToString().Length;
                        // The suffix is what is left after removing as many trailing characters as
                        // the version has digits: words[1] "pass23" with Version 23 gives "pass".
                        Suffix = words[1].Substring(0, words[1].Length - OutPwLength);
                    }
                }
            }
        }
        public string Folder { get { return _folder; } }
        public string Filename { get { return _filename; } }
        public string Base_filename { get { return _base_filename; } }
        public string Extension { get { return _extension; } }


        public string ResultFile_fullPath
        {
            // Path.GetExtension includes its dot.
            get { return Path.Combine(_folder, string.Format("{0}--{1}{2}{3}", _base_filename, Suffix, Version + 1, _extension)); }
        }

        public string Diag
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SourceFile_fullPath: [" + SourceFile_fullPath + "]");
                sb.AppendLine("ResultFile_fullPath: [" + ResultFile_fullPath + "]");

                sb.AppendLine("Folder: [" + Folder + "]");
                sb.AppendLine("Filename: [" + Filename + "]");
                sb.AppendLine("base_filename: [" + Base_filename + "]");
                sb.AppendLine("extension: [" + Extension + "]");

                sb.AppendLine("suffix: [" + Suffix + "]");
                sb.AppendLine(string.Format("Version: [{0}]", Version));

                return sb.ToString();
            }
        }

        public string Suffix { get; set; } = "pass";
        public int Version { get; set; } = 0; // default 0

        public Cls_fileName() { }  // do nothing
    }
}
