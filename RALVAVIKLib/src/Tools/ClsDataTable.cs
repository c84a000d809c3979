/*
 * Extends DataTable with a plain text form in which each row is its cell values joined by commas,
 * using ClsArgument both to join and to split them. Row_csString builds the text for one row and
 * Row_append parses such text into a new row. CS_string wraps every row in parentheses and joins
 * the rows.
 */
using System.Data;
using System.Text;

namespace RALVAVIK.Lib.Tools
{
    public class ClsDataTable : DataTable
    {
        public string Diag_ColumnsType
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < Columns.Count; i++)
                {
                    sb.AppendLine(string.Format("{0} | {1}", i, Columns[i].DataType.ToString()));
                }

                return sb.ToString();
            }
        }

        public string CS_string
        {
            get
            {
                // Example: rows (1, a) and (2, b) give "(1,a),(2,b)"; an empty table gives an
                // empty string.
                ClsArgument argu = new ClsArgument();
                for (int i = 0; i < Rows.Count; i++)
                    argu.Add(string.Format("({0})", Row_csString(i)));

                return argu.CS_string;
            }
            set
            {
                // Setting this clears every row and ignores the given text.
                Rows.Clear();
            }
        }

        public string Row_csString(DataRow row)
        {
            // this function only deal with two_dim cs_string
            ClsArgument argu = new ClsArgument(false, "");
            for (int x = 0; x < Columns.Count; x++)
            {
                // Blank cells are kept, so the text lines up with the columns.
                argu.Add(row[x].ToString());
            }
            return argu.CS_string;
        }
        public string Row_csString(int rowNo)
        {
            return Row_csString(Rows[rowNo]);
        }
        /// <summary>
        /// The text needs one item, blank or not, for each column, or the indexer throws.
        /// </summary>
        public void Row_append(string csString)
        {
            // Blank pieces are kept as empty strings and every piece is trimmed; items past the
            // last column are ignored.
            ClsArgument argu = new ClsArgument(false, "") { CS_string = csString };
            DataRow row = NewRow();
            for (int x = 0; x < Columns.Count; x++)
            {
                row[x] = argu[x].ToString();
            }
            Rows.Add(row);
        }

        public void AppendTo(ClsDataTable target)
        {
            for (int row = 0; row < Rows.Count; row++)
            {
                // create row
                DataRow row_output = target.NewRow();

                // transfer row
                for (int col = 0; col < Columns.Count; col++)
                {
                    string sN = Columns[col].ColumnName;
                    // Copies by column name, so the target needs every source column name; target
                    // columns the source lacks keep their defaults.
                    row_output[sN] = Rows[row][col];
                }

                // add into target
                target.Rows.Add(row_output);
            }
        }
    }
}
