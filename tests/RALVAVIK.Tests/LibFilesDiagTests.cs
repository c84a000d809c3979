/*
 * Checks the file-system helpers, diagnostic text formatting, IP digit checks and ebook text
 * extraction. Each file test works in a fresh temporary or uniquely named folder and deletes it at
 * the end. The first test also points XDG_DATA_HOME at its folder and restores the old value in
 * finally, since ClsFileSys takes its root from there.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Diag;
using RALVAVIK.Lib.FileSys;
using RALVAVIK.Lib.Html;
using Xunit;

namespace RALVAVIK.Tests
{
    public class LibFilesDiagTests
    {
        [Fact]
        public void AppDataFolderAndFileAreMade()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            var old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            try
            {
                var fs = new ClsFileSys();
                Assert.Equal(data, fs.RootFolder);
                // Constructing ClsFileSys creates DefaultFolder with a Config file inside.
                Assert.True(File.Exists(Path.Combine(data, "DefaultFolder", "Config")));
                Assert.Contains(">>> 0 >>> ", new ClsFileSys("DefaultFolder", "Config").Diag);
                // ClearCurrentFolder returns 0 and removes every file from the current folder,
                // Config included.
                Assert.Equal(0, fs.ClearCurrentFolder());
                Assert.Empty(Directory.GetFiles(fs.CurrentFolder));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void DocumentSubfolderIsMade()
        {
            // A unique name keeps the test from touching an existing Documents folder.
            string sub = "ralvavik-test-" + Guid.NewGuid().ToString("N");
            var doc = new ClsFileSys_documentFolder("/" + sub, "f.txt");
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), sub, "f.txt"),
                ClsFileSys_documentFolder.GetFileName_fullPath(sub, "f.txt"));
            Assert.True(Directory.Exists(doc.DataFolder));
            File.WriteAllText(doc.Filename_fullPath, "x");
            Assert.Equal(0, doc.ClearDataFolder());
            Assert.False(File.Exists(doc.Filename_fullPath));
            // The non-recursive delete works because ClearDataFolder emptied the folder.
            Directory.Delete(doc.DataFolder);
        }

        [Fact]
        public void FilesAreBackedUpAndRenamed()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var src = Path.Combine(dir, "a.txt");
            File.WriteAllText(src, "one");
            Assert.True(File_sFun.BackupFile(src).IsOK);
            File.WriteAllText(src, "two");
            // A second backup overwrites a_backup.txt, which now holds the newer text; a missing
            // source fails.
            Assert.Equal(0, File_sFun.BackupFile(src).Status);
            Assert.Equal("two", File.ReadAllText(Path.Combine(dir, "a_backup.txt")));
            Assert.True(File_sFun.BackupFile(Path.Combine(dir, "none.txt")).IsFail);
            // NextFileName adds (1) to a plain name and raises an existing counter, (3) becoming
            // (4).
            Assert.Equal(Path.Combine(dir, "a (1).txt"), File_sFun.NextFileName(src));
            Assert.Equal(Path.Combine(dir, "a (4).txt"), File_sFun.NextFileName(Path.Combine(dir, "a (3).txt")));
            // The suffix goes before the extension, which is replaced by csv.
            Assert.Equal(Path.Combine(dir, "a_1.csv"), File_sFun.Get_filename_with_suffix(src, "_1", "csv"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DiagnosticTextShowsTablesAndFrames()
        {
            var dt = new DataTable("people");
            dt.Columns.Add("name"); dt.Columns.Add("age", typeof(int));
            dt.Rows.Add("ann", 3); dt.Rows.Add("bob", 4); dt.Rows.Add("cy", 5);
            // At most 2 rows are listed, so cy is left out while the counts still report all 3.
            var text = Diag_sFun.Diag_datatable(dt, 2);
            Assert.Contains("DataTable name: people", text);
            Assert.Contains("RowCount: 3, ColCount: 2", text);
            Assert.Contains("[bob]\t\t[4]", text);
            Assert.DoesNotContain("[cy]", text);
            // Each formatter starts with the count, then lists that many items from the start
            // index; 171 shows as 0xAB.
            Assert.Equal("2/ FF 01", Diag_sFun.Diag_byteArray(new byte[] { 255, 1 }, 0, 2, "X2"));
            Assert.Equal("1/ 7", Diag_sFun.Diag_intArray(new[] { 6, 7 }, 1, 1));
            Assert.Equal("2 /0x01 0xAB", Diagframe.DiagFrame(new byte[] { 1, 171, 0 }, 2));
            var words = new ClsDataFrame_integer("00010A0B", 16).Frame;
            Assert.Equal("2 / 0x0x0001 0x0x0A0B", ClsDataFrame_integer.DiagFrame(ref words, 2));

            var sb = new StringBuilder();
            Assert.True(IP_entry.validDigit("0", sb));
            Assert.False(IP_entry.validDigit("256", sb));
            Assert.False(IP_entry.validDigit("x", sb));
            // 0 is accepted; 256 and x are rejected, and the two rejections leave two lines in sb.
            Assert.Equal(2, sb.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void EbookTextIsExtractedFromTheSavedPage()
        {
            // Tags are removed and lines are rejoined with CRLF and re-indented to four spaces,
            // except the CJK line, which loses its leading space.
            Assert.Equal("    Hello x\r\n第一\r\n    more", Ebook.RemoveTags("<p>  Hello <b>x</b>\n 第一\nmore"));
            var dir = Directory.CreateTempSubdirectory().FullName;
            string html = Path.Combine(dir, "p.html"), txt = Path.Combine(dir, "p.txt");
            File.WriteAllLines(html, new[] { "<html>", "<pre>", "a</p>b<br />c", "ignored" });
            // Only the line after the <pre> line is taken, and </p> and <br /> split it into
            // separate lines.
            Assert.True(Ebook.ExtractText(html, txt).IsOK);
            Assert.Equal("    a\r\n    b\r\n    c" + Environment.NewLine, File.ReadAllText(txt));
            Assert.True(Ebook.ExtractText(Path.Combine(dir, "none.html"), txt).IsFail);
            Directory.Delete(dir, true);
        }
    }
}
