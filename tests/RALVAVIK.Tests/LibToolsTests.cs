/*
 * Unit tests for the static helpers of the tools, comm and database libraries: bit masks,
 * byte-array slicing and sums, hex text, number and object parsing, SQL value text,
 * comma-separated argument and table text, time stamps, versions, file-name counting, backup
 * pruning, a TOML lookup, reply and feedback state, Intel hex records and loop timers. Each fact
 * builds its own input and checks exact outputs, so the facts share no state and may run in any
 * order. Only the backup and TOML facts touch the disk, in temporary places that they delete
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Database;
using RALVAVIK.Lib.Tools;
using Xunit;

namespace RALVAVIK.Tests
{
    public class LibToolsTests
    {
        [Fact]
        public void BitsAreMaskedSetClearedAndToggled()
        {
            // OneMask(15) sets bit 15 alone, giving 0x8000. ZeroMask(2) is all sixteen bits but
            // bit 2: 0xFFFF - 4 = 0xFFFB.
            Assert.Equal(0x8000, BitOper16.OneMask(15));
            Assert.Equal(0xFFFB, BitOper16.ZeroMask(2));
            // SetBitValue sets or clears one bit by its position, so bit 1 of 0b1000 set gives
            // 0b1010, and cleared again gives 0b1000.
            Assert.Equal(0b1010, BitOperation.SetBitValue(0b1000, 1, 1));
            Assert.Equal(0b1000, BitOperation.SetBitValue(0b1010, 1, 0));
            // Toggling bit 3 of 0b1010 clears the set bit and leaves 0b0010.
            Assert.Equal(0b0010, BitOperation.ToggleBitValue(0b1010, 3));
            // BitValue reads beyond 16 bits, since 0x10000 is bit 16. BitStr prints binary with no
            // leading zeros, so 5 is "101".
            Assert.Equal(1, BitOperation.BitValue(0x10000, 16));
            Assert.Equal("101", BitOperation.BitStr(5));
        }

        [Fact]
        public void ByteArraysSliceConvertAndCompare()
        {
            byte[] a = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            // Mid takes count bytes from a start index: from 2, two bytes give 3,4. MidReverse
            // takes the span from 1 of 3 bytes (2,3,4) backwards.
            Assert.Equal(new byte[] { 3, 4 }, ByteArray.Mid(a, 2, 2));
            Assert.Equal(new byte[] { 4, 3, 2 }, ByteArray.MidReverse(a, 1, 3));
            // FromInt writes the value in the given number of bits, high byte first unless false
            // is passed, which puts the low byte first.
            Assert.Equal(new byte[] { 0x12, 0x34 }, ByteArray.FromInt(0x1234, 16));
            Assert.Equal(new byte[] { 0x34, 0x12 }, ByteArray.FromInt(0x1234, 16, false));
            // Sum adds the bytes as unsigned values into an int: 0xFF + 2 = 257, with no byte
            // wrap.
            Assert.Equal(257, ByteArray.Sum(new byte[] { 0xFF, 2 }));
            // A negative value is written in two's complement: -2 in 16 bits is 0xFFFE.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, ByteArray.FromInt(-2, 16));
            // Sum from index 8 to the end adds 9 + 10 = 19.
            Assert.Equal(19, ByteArray.Sum(a, 8));
            var dest = new byte[4];
            // CopyData writes 2 bytes taken from a at index 8 into dest at index 1 and returns the
            // count copied, so only dest[1] and dest[2] change.
            Assert.Equal(2, ByteArray.CopyData(dest, 1, 2, a, 8));
            Assert.True(ByteArray.Equal(new byte[] { 0, 9, 10, 0 }, dest));
            Assert.False(ByteArray.Equal(a, dest));
            // Diag prints a prefix, a slash, then the chosen span as spaced two-digit hex: two
            // bytes from index 2 are "03 04".
            Assert.Equal("10/ 03 04", ByteArray.Diag(a, 2, 2));
        }

        [Fact]
        public void HexTextRoundTripsBytesAndWords()
        {
            var buf = new byte[8];
            // Bytes become two upper-case hex digits each, with no separator. To_byteArray accepts
            // lower case and returns the number of bytes written into buf.
            Assert.Equal("0AFF", ClsHexString.From_byteArray(new byte[] { 0x0A, 0xFF }, 0, 2));
            Assert.Equal(2, ClsHexString.To_byteArray(buf, "0aff"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, buf.Take(2));
            var words = new int[4];
            // Int arrays take four hex digits per 16-bit word, so "12340056" fills two words,
            // 0x1234 and 0x0056, and From_intArray writes the same text back.
            Assert.Equal(2, ClsHexString.To_intArray(words, "12340056"));
            Assert.Equal("12340056", ClsHexString.From_intArray(words, 0, 2));
            Assert.Equal("1234", ClsHexString.From_int(0x1234));
            // A non-hex digit makes To_intArray return -1 instead of a count.
            Assert.Equal(-1, ClsHexString.To_intArray(words, "1234G0"));

            // The spaced form puts one space between bytes. Asking for 5 bytes of a 3-byte array
            // still yields only the 3 present.
            Assert.Equal("0A FF 10", ClsHexSpaceString.From_byteArray(new byte[] { 0x0A, 0xFF, 0x10 }, 0, 5));
            Assert.Equal(3, ClsHexSpaceString.To_byteArray(buf, "01 02 ff"));
            Assert.Equal(255, buf[2]);
            // From_string returns the hex that follows the "HexSpaceString: " label.
            Assert.Equal("0A FF", ClsHexSpaceString.From_string("HexSpaceString: 0A FF"));
            // Integer arrays in the spaced form carry a 0x prefix per value with at least two
            // digits, and parsing accepts an upper-case X as well.
            Assert.Equal("0x05 0x1A", ClsHexSpaceString.From_integerArray(new[] { 5, 0x1A }, 0, 2));
            Assert.Equal(2, ClsHexSpaceString.To_integerArray(words, "0x05 0X1A"));
            Assert.Equal(0x1A, words[1]);
        }

        [Fact]
        public void DigitsAndNumberStringsParse()
        {
            // Hexx digits continue past F through the alphabet, so 35 is Z, the last one, and 36
            // throws. ToNum ignores case: b is 11.
            Assert.Equal("Z", Hexx.FromNum(35));
            Assert.Throws<Exception>(() => Hexx.FromNum(36));
            Assert.Equal(11, Hexx.ToNum("b"));
            // ToInt16 accepts a 0x prefix. Text beyond 16 bits (70000 > 65535) yields the default
            // passed in, here 9.
            Assert.Equal(0xF38B, Cls_numStr.ToInt16("0xF38B"));
            Assert.Equal(9, Cls_numStr.ToInt16("70000", 9));
            // ToInt reports success through its return value and puts 0x1f, which is 31, in the
            // out value. Hex_toValue fails on the letter G.
            Assert.True(Cls_numStr.ToInt("0x1f", out int v) && v == 31);
            Assert.False(Cls_numStr.Hex_toValue("1G", out _));
        }

        [Fact]
        public void ConvParsesNumbersAndDatabaseValues()
        {
            // Parse_int takes the first run of digits in the text, so "v12a34" gives 12, not 1234.
            Assert.Equal(12, Conv.Parse_int("v12a34"));
            // Used as a string extension, it falls back to the given default, 7, when the text
            // holds no digits.
            Assert.Equal(7, "none".Parse_int(7));
            // Parse_int2 still returns true for a digit run too large for int (99999999999 >
            // 2147483647), but it sets the value to 0.
            Assert.True(Conv.Parse_int2("x99999999999", out int big) && big == 0);
            // Float parsing accepts a leading dot and a minus sign.
            Assert.Equal(0.5f, Conv.Parse_float2(".5"));
            Assert.Equal(-3.25f, Conv.Parse_float2("-3.25"));
            Assert.Equal(2.5f, Conv.Parse_float("2.5"));
            // Ceiling_1(7, 3) gives 3, which is 7 / 3 = 2.33 rounded up.
            Assert.Equal(3, Conv.Ceiling_1(7, 3));
            var o = new byte[4];
            // Convert splits each int into two bytes, high byte first: 0x1234 gives 12 34 and 0xAB
            // gives 00 AB, and the call returns the 4 bytes written.
            Assert.Equal(4, Conv.Convert(new[] { 0x1234, 0xAB }, 0, 2, o, 0));
            Assert.Equal(new byte[] { 0x12, 0x34, 0, 0xAB }, o);
            // A DBNull value gives the default passed in. Text is parsed, "1" counts as true, null
            // becomes empty text, and an unreadable date falls back to a value in year 1800.
            Assert.Equal(4, Conv.Object_int(DBNull.Value, 4));
            Assert.Equal(2.5m, Conv.Object_decimal("2.5"));
            Assert.True(Conv.Object_bool("1", false));
            Assert.Equal("", Conv.Object_str(null));
            Assert.Equal(1800, Conv.Object_dateTime("bad").Year);
        }

        [Fact]
        public void DatabaseValuesGivenNullTakeTheirDefault()
        {
            // For a null value the SQL text depends on the type letter: i and b give 0, t gives a
            // quoted 'NULL', and ValueList_null writes a bare NULL.
            Assert.Equal(("0", "NULL", "0", "'NULL'"),
                (MySQL.ValueList(null, "i"), MySQL.ValueList_null(null, "d"), MySQL.ValueList(null, "b"), MySQL.ValueList(null, "t")));
            // A plain null takes the same defaults as DBNull does.
            Assert.Equal((4, 1800), (Conv.Object_int(null, 4), Conv.Object_dateTime(null).Year));
        }

        [Fact]
        public void ArgumentsTablesAndListsCarryCommaSeparatedText()
        {
            // Items are trimmed and empty ones are dropped, so " a , ,b," holds only a and b.
            var arg = new ClsArgument(" a , ,b,");
            Assert.Equal(new[] { "a", "b" }, arg);
            // Append_argument adds the other argument's items at the end, and Get_string joins all
            // items with the separator given.
            arg.Append_argument(new ClsArgument("c"));
            Assert.Equal("a|b|c", arg.Get_string("|"));
            // With false as the first argument, empty items are kept and filled with X. Splitting
            // ", ,b, " on commas gives four items, and the trailing one counts too.
            Assert.Equal(new[] { "X", "X", "b", "X" }, new ClsArgument(false, "X") { CS_string = ", ,b, " });

            var t = new ClsDataTable();
            t.Columns.Add("a"); t.Columns.Add("b");
            // Row_append splits comma text into the columns in order, trimming each cell, so "3,
            // 4" stores 3 and 4. CS_string writes each row in parentheses.
            t.Row_append("1,2"); t.Row_append("3, 4");
            Assert.Equal("(1,2),(3,4)", t.CS_string);
            var target = new ClsDataTable();
            target.Columns.Add("b"); target.Columns.Add("a"); target.Columns.Add("c");
            // AppendTo matches columns by name, not by position: target's b column receives t's b
            // values even though b comes first there.
            t.AppendTo(target);
            Assert.Equal("4", target.Rows[1]["b"]);
            // An empty cell prints as nothing before the comma, as in "(,6)".
            t.Rows.Add("", "6");
            Assert.Equal("(1,2),(3,4),(,6)", t.CS_string);
            // Reading row 2 back as text and appending it gives a fourth row that keeps the empty
            // a and b = 6.
            t.Row_append(t.Row_csString(2));
            Assert.Equal(("", "6"), (t.Rows[3]["a"], t.Rows[3]["b"]));
            // Columns added with no type are strings, and Diag_ColumnsType lists each column's
            // index with its type.
            Assert.Contains("0 | System.String", t.Diag_ColumnsType);

            // FirstCapital trims the text and lower-cases everything but the first letter.
            Assert.Equal("Hello world", Str.FirstCapital("  hELLO wORLD "));
            // ToTitleCase capitalises the first letter of plain words, while words holding digits
            // come out all upper case ("220vac" becomes "220VAC").
            Assert.Equal("Dimmer 220VAC IP66", Tools_sFun.ToTitleCase("DIMMER 220vac ip66"));
            Assert.Equal("[1,2]", Tools_sFun.Get_json(new[] { 1, 2 }));
            // From_json gives an empty list instead of throwing when the text is not JSON.
            Assert.Equal(new[] { 3 }, Tools_sFun.From_json<List<int>>("[3]"));
            Assert.Empty(Tools_sFun.From_json<List<int>>("not json"));

            var objs = new List<object> { 1 };
            // ListOper and ListOperation both append in place and keep the order of the items.
            ListOper.Append(objs, new List<object> { "x" });
            ListOperation.Append(objs, new List<object> { 2.0 });
            Assert.Equal(new object[] { 1, "x", 2.0 }, objs);
            var frames = new List<ClsDataFrame>();
            var f = new ClsDataFrame(4);
            // ListClsDataFrame.Append adds the same frame instance, which Assert.Same checks.
            ListClsDataFrame.Append(frames, new List<ClsDataFrame> { f });
            Assert.Same(f, frames.Single());
        }

        [Fact]
        public void TimeStampsFormatAndResolve()
        {
            var d = new DateTime(2024, 12, 5, 13, 45, 1);
            // Standard form separates the fields with dashes and a colon-separated time. The mySQL
            // form runs the same digits together.
            Assert.Equal("2024-12-05-13:45:01", ClsDateTimeStamp.Get_standardForm(d));
            Assert.Equal("20241205134501", ClsDateTimeStamp.Get_mySQLForm(d));
            // The short form packs the year and month into two letters before the day. The month
            // letter here is C, and the failing case below shows D meaning 13.
            Assert.Equal("OC05_134501", ClsDateTimeStamp.Get_shortForm(d));
            // GetLogTime uses a two-digit year, the date digits, a dash, the time digits and
            // milliseconds.
            Assert.Equal("241205-134501.000", ClsDateTimeStamp.GetLogTime(d));
            // Resolve_shortForm finds the stamp inside a longer name (after "backup_" here) and
            // gives back the same time.
            Assert.True(ClsDateTimeStamp.Resolve_shortForm("backup_OC05_134501", out var back).IsOK);
            Assert.Equal(d, back);
            Assert.True(ClsDateTimeStamp.Resolve_shortForm("OD05_134501", out _).IsFail);   // month 13
            // The standard form's full stamp puts a space between date and time, where
            // Get_standardForm uses a dash. Each date stamp is the part before the time.
            Assert.Equal("2024-12-05 13:45:01", ClsDateTimeStamp_standardForm.GetDateTimeStamp(d));
            Assert.Equal("2024-12-05", ClsDateTimeStamp_standardForm.GetDateStamp(d));
            Assert.Equal("20241205134501", ClsDateTimeStamp_mySQLForm.GetDateTimeStamp(d));
            Assert.Equal("20241205", ClsDateTimeStamp_mySQLForm.GetDateStamp(d));
            Assert.Equal("OC05_134501", ClsDateTimeStamp_shortForm.GetDateTimeStamp(d));
            Assert.Equal("OC05", ClsDateTimeStamp_shortForm.GetDateStamp(d));
            // The file-name form joins the mySQL date and time digits with an underscore.
            Assert.Equal("20241205_134501", ClsDataTimeStamp_fileName.GetDateTimeStamp(d));
        }

        [Fact]
        public void VersionsAndFileNamesCountUp()
        {
            // Version parts compare as numbers, so 10 > 2 in the second part makes 1.10.0 newer
            // than 1.2.3.
            Assert.True(new ClsVersion("1.2.3").IsNewer("1.10.0"));
            // A leading v and a -beta suffix are ignored, so the two versions are equal and
            // IsNewer is false.
            Assert.False(new ClsVersion("v2.0.1-beta").IsNewer("2.0.1"));
            // A two-part version makes IsNewer give null, and text with no version reads as 0.0.0.
            Assert.Null(new ClsVersion("1.2").IsNewer("1.2.3"));
            Assert.Equal("0.0.0", new ClsVersion("x").ToStr);

            // Setting the source path splits the file name at "--" into base and suffix and takes
            // the trailing 23 as the version. The result path is the same name with the version
            // counted up to 24.
            var f = new Cls_fileName { SourceFile_fullPath = Path.Combine("d", "fw--pass23.bin") };
            Assert.Equal(("fw", "pass", 23), (f.Base_filename, f.Suffix, f.Version));
            Assert.Equal(Path.Combine("d", "fw--pass24.bin"), f.ResultFile_fullPath);
        }

        [Fact]
        public void BackupRemoverKeepsTheNewestCopies()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // Four files match the bk prefix and .bin extension, one of them empty. One file has
            // another prefix and one another extension.
            foreach (var (n, size) in new[] { ("bk-2401.bin", 5), ("bk-2402.bin", 5), ("bk-2403.bin", 0), ("bk-2404.bin", 5), ("old-2405.bin", 5), ("bk-2406.txt", 5) })
                File.WriteAllBytes(Path.Combine(dir, n), new byte[size]);
            var dry = new ClsBackupCopyRemover("bk", ".bin", 1, true, dir);
            // Init counts 3 candidates: bk-2401, 2402 and 2404. The empty bk-2403 is not counted,
            // and neither are the two files that don't match.
            Assert.Equal(3, dry.Init());
            // With the dry-run flag set, FileDelete removes nothing and its report starts with
            // "dry run".
            Assert.StartsWith("dry run", dry.FileDelete());
            // A real run that keeps 1 copy leaves only bk-2404, the last by name and by write
            // order. The empty bk-2403 goes as well, and the non-matching files stay.
            var rm = new ClsBackupCopyRemover("bk", ".bin", 1, false, dir);
            rm.Init();
            rm.FileDelete();
            Assert.Equal(new[] { "bk-2404.bin", "bk-2406.txt", "old-2405.bin" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(x => x));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TomlParameterIsReadByName()
        {
            var file = Path.GetTempFileName();
            // Keys are found regardless of case, so "port" finds Port.
            File.WriteAllText(file, "title = a b\nPort = 5020\n");
            Assert.Equal("5020", ClsTOML.Get_one_parameter(file, "port", new[] { " ", "=" }));
            // With both space and = as separators, the lookup of title yields empty text. With =
            // alone it yields the trimmed "a b".
            Assert.Equal("", ClsTOML.Get_one_parameter(file, "title", new[] { " ", "=" }));
            Assert.Equal("a b", ClsTOML.Get_one_parameter(file, "title", new[] { "=" }));
            File.Delete(file);
        }

        [Fact]
        public void RepliesFeedbackAndCommandsReportResults()
        {
            // A new reply counts as failed, and setting Status to 3 makes it OK.
            var rp = new ClsReply();
            Assert.True(rp.IsFail);
            rp.Status = 3;
            Assert.True(rp.IsOK);
            var fb = new ClsFeedBack();
            // SubmitDiag appends text without a newline, while AppendLineDiag adds one. ErrorCode
            // 2 marks the feedback as failed, and Clear resets both the message and the failure.
            fb.SubmitDiag("a");
            fb.AppendLineDiag("b");
            fb.ErrorCode = 2;
            Assert.Equal("ab" + Environment.NewLine, fb.DiagMsg);
            Assert.True(fb.Failed);
            fb.Clear();
            Assert.False(fb.Failed);
            Assert.Equal("", fb.DiagMsg);
            int called = 0;
            // CallFunction invokes the handler given to the constructor once, with the sender and
            // arguments passed in, here a null sender.
            new ClsCmd("n", "t", (s, e) => called++).CallFunction(null, EventArgs.Empty);
            Assert.Equal(1, called);
        }

        [Fact]
        public void IntelHexRecordsCarryAddressAndChecksum()
        {
            // The eight hex digits become the words 0x1234 and 0xABCD.
            var code = new ClsDataFrame_integer("1234ABCD", 16);
            // Each record holds ':', the byte count, a 16-bit address, type 00, the data and a
            // checksum that makes all its bytes sum to 0 mod 256. 02+01+00+00+12+34 = 0x49, and
            // 0x100-0x49 = 0xB7. The second record starts 2 bytes on, at 0x0102, and the end
            // record 00000001FF closes the file.
            Assert.Equal(":020100001234B7\r\n:02010200ABCD83\r\n:00000001FF".Replace("\r\n", Environment.NewLine),
                IntelHexFile.Generate(code, 2, 16, 0x100));
        }

        [Fact]
        public void LoopTimersFireOncePerInterval()
        {
            int ms = 0, sec = 0;
            // At 100 ms per tick, the 1000 ms timer fires every 10 ticks and the 2 s timer every
            // 20 ticks. That gives 10 and 5 firings over 100 ticks.
            var tMs = new LoopTimer_msec(1000, 100, () => ms++);
            var tSec = new LoopTimer_sec(2, 100, () => sec++);
            for (int i = 0; i < 100; i++) { tMs.Tick(); tSec.Tick(); }   // 10 s of 100 ms loops
            Assert.Equal((10, 5), (ms, sec));
            // With Enabled false, Tick no longer runs the action.
            tMs.Enabled = false;
            tMs.Tick();
            Assert.Equal(10, ms);
        }
    }
}
