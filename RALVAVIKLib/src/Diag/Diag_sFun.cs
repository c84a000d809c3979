// old file name: dgn2.cs
using System;
using System.Data;
using System.Linq;

using System.Text;
using RALVAVIK.Lib.Tools;
namespace RALVAVIK.Lib.Diag
{
    public class Diag_sFun
    {
        /// <summary>
        /// Writes the message to the console after a timestamp from ClsDateTimeStamp and three
        /// spaces.
        /// </summary>
        static public void Pr_msg(string msg)
        {
            System.Console.WriteLine(ClsDateTimeStamp.Get_standardForm() + "   " + msg);
        }

        /// <summary>
        /// DataView內容to string
        /// </summary>
        static public string Diag_dataview(DataView dv, int maxRow = 10, int maxCol = 10)
        {
            StringBuilder sb = new StringBuilder();
            int numrows = 0;
            // The column count is capped at maxCol, e.g. a 25-column table with the default prints
            // only columns 0–9; the header, type and data rows all use this same cap.
            int numCols = dv.Table.Columns.Count;
            if (numCols > maxCol)
                numCols = maxCol;

            // col name
            for (int j = 0; j < numCols; j++)
                sb.Append($"{dv.Table.Columns[j].ColumnName}\t\t");
            sb.AppendLine();

            //  data type
            for (int j = 0; j < numCols; j++)
                sb.Append($"{dv.Table.Columns[j].DataType.ToString()}\t");
            sb.AppendLine();


            // 數據
            for (int i = 0; i < dv.Count; i++)
            {
                // Stops after maxRow rows, so maxRow 0 prints only the header lines. Rows come
                // from the DataView, so its sort and row filter decide which rows come first.
                if (numrows == maxRow)
                {
                    break;
                }
                numrows++;
                for (int j = 0; j < numCols; j++)
                    sb.Append($"[{dv[i][j]}]\t\t");
                sb.AppendLine();
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// DataTable内容to string
        /// </summary>
        static public string Diag_datatable(DataTable dt, int maxRow = 10, int maxCol = 10)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"DataTable name: {dt.TableName}");
            sb.AppendLine($"RowCount: {dt.Rows.Count}, ColCount: {dt.Columns.Count}");
            // A new DataView over dt has no filter, so row order is the table's own.
            sb.AppendLine(Diag_dataview(new DataView(dt), maxRow, maxCol));
            return sb.ToString();
        }

        static public void Pr_datatable(DataTable dt, int maxRow = 10, int maxCol = 10)
        {
            Console.WriteLine(Diag_datatable(dt, maxRow, maxCol));
        }

        static public void Pr_line(string line, int num)
        {
            // A num larger than the line is cut down to its length; a zero or negative num prints
            // just "pr_line:N[]". E.g. ("abcdef", 3) prints "pr_line:3[abc]".
            if (num > line.Length)
                num = line.Length;
            System.Console.Write($"pr_line:{num}[");
            for (int i = 0; i < num; i++)
                Console.Write(line[i]);
            Console.WriteLine("]");
        }

        static public void Pr_byteArray(byte[] src, int offset, int length)
        {
            StringBuilder sb = new StringBuilder();
            // The prefix is the length of the whole array, not the `length` that is dumped.
            sb.Append(src.Length.ToString() + "/ ");
            sb.Append(ClsHexSpaceString.From_byteArray(src, offset, length));

            Console.WriteLine(sb.ToString());

        }
        /// <summary>
        /// The prefix is `length`; values are read from src[offset] to src[offset+length-1]. E.g.
        /// {10, 255}, 0, 2, "X" gives "2/ A FF".
        /// </summary>
        static public string Diag_intArray(int[] src, int offset, int length, string formatStr = "G")
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(length.ToString() + "/");
            for (int i = 0; i < length; i++)
                sb.Append(" " + src[i + offset].ToString(formatStr));
            return sb.ToString();
        }
        /// <summary>
        /// Same layout as Diag_intArray, for bytes; "X2" gives two-digit hex.
        /// </summary>
        static public string Diag_byteArray(byte[] src, int offset, int length, string formatStr = "G")
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(length.ToString() + "/");
            for (int i = 0; i < length; i++)
                sb.Append(" " + src[i + offset].ToString(formatStr));
            return sb.ToString();
        }
    }
}
