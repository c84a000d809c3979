/*
 * Builds and runs SQL over ODBC. ClsSearch joins a base statement, three condition strings and an
 * ordering clause into one query. MySQL turns .NET values into SQL literal text, and uses the ODBC
 * helpers to copy a table under a time-stamped name and to drop all but the newest such copies.
 * AccessODBCTables opens a fresh connection for each call and reports through a ClsReply: Status
 * is set to 0 on success, and on failure the SQL and error text go into Msg instead of an
 * exception. DB_SFun writes a filled DataTable out as comma-separated text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using RALVAVIK.Lib.Tools;
using static RALVAVIK.Lib.Tools.Cond;

namespace RALVAVIK.Lib.Database
{
    /// <summary>
    /// FinalSQL and FinalSQL_without_orderBy hold only what was last set, until Get_finalSQL
    /// rebuilds both from the other parts.
    /// </summary>
    public class ClsSearch
    {
        /// <summary>
        /// Pre-condition
        /// </summary>
        public string PreCondition { get; set; }

        /// <summary>
        /// Checked list i.e. CheckBox list with Area selection 
        /// </summary>
        public string CheckedListCondition { get; set; }

        /// <summary>
        /// Order by
        /// </summary>
        public string OrderBy { get; set; }

        /// <summary>
        /// Final SQL
        /// </summary>
        public string FinalSQL { get; set; }

        /// <summary>
        /// Final SQL without "order by"
        /// </summary>
        public string FinalSQL_without_orderBy { get; set; }

        /// <summary>
        /// SQLStatement
        /// </summary>
        public string SQLStatement { get; set; }

        public RALVAVIK.Lib.Tools.Cond.CondEnum Default_condType { get; set; }

        /// <summary>
        /// get_finalSQL
        /// </summary>
        /// <param name="additionalCondition"></param>
        /// <param name="xCondType"></param>
        /// <returns></returns>
        public string Get_finalSQL(string additionalCondition, CondEnum xCondType)
        {
            // Each of the three parts is handed to Cond.AppendCondition with the same xCondType,
            // building a single condition text in StrB.
            System.Text.StringBuilder StrB = new System.Text.StringBuilder();

            RALVAVIK.Lib.Tools.Cond.AppendCondition(StrB, PreCondition, xCondType, true);
            RALVAVIK.Lib.Tools.Cond.AppendCondition(StrB, CheckedListCondition, xCondType, true);
            RALVAVIK.Lib.Tools.Cond.AppendCondition(StrB, additionalCondition, xCondType, true);

            string sCondition = StrB.ToString();
            // WHERE is added only when the combined condition is non-empty. For example,
            // SQLStatement "SELECT * FROM t" with condition "a=1" gives "SELECT * FROM t WHERE
            // a=1".
            if (sCondition == null || sCondition == "")
                FinalSQL_without_orderBy = SQLStatement;
            else
                FinalSQL_without_orderBy = SQLStatement + " WHERE " + sCondition;

            // OrderBy is appended after a single space, so it must carry its own ORDER BY keyword:
            // "ORDER BY a" turns the example into "SELECT * FROM t WHERE a=1 ORDER BY a".
            if (OrderBy == null || OrderBy == "")
                FinalSQL = FinalSQL_without_orderBy;
            else
                FinalSQL = FinalSQL_without_orderBy + " " + OrderBy;

            return FinalSQL;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="sSQL"></param>
        /// <param name="sPreCond"></param>
        /// <param name="sOrderBy"></param>
        /// <param name="xCondType"></param>
        public ClsSearch(string sSQL, string sPreCond, string sOrderBy, CondEnum xCondType = CondEnum.XAND)
        {
            // The connective passed here is only stored in Default_condType; Get_finalSQL takes
            // its own xCondType argument.
            SQLStatement = sSQL;
            PreCondition = sPreCond;
            OrderBy = sOrderBy;
            this.Default_condType = xCondType;
        }

        public ClsSearch()
        {
        }
    }

    public class MySQL
    {
        /// <summary>
        ///  ValueType
        /// </summary>
        public enum ValueType
        {
            StringType,
            IntegerType,
            DoubleType,
            DateType,
            DateTimeType,
            BooleanType
        }

        public static string DateLiteral(DateTime AA)
        {
            return DateLiteral(AA.Year, AA.Month, AA.Day);
        }

        /// <summary>
        /// Produces digits only, with no separators or quotes: a four-digit zero-padded year
        /// followed by a two-digit month and day, eight characters in all.
        /// </summary>
        public static string DateLiteral(int mYear, int mMonth, int mDay)
        {
            //MySQL
            return string.Format("{0:D4}{1:D2}{2:D2}", mYear, mMonth, mDay);
        }

        public static string DateLiteral(string xShortDateString)
        {
            // DateTime.Parse reads the text by the current culture and throws FormatException when
            // it cannot, which is not caught here.
            DateTime AA = DateTime.Parse(xShortDateString);
            return DateLiteral(AA);
        }

        /// <summary>
        /// Six digits from the 24-hour hour, minute and second; fractions of a second are dropped.
        /// </summary>
        public static string TimeLiteral(DateTime AA)
        {
            //MySQL
            return string.Format("{0:D2}{1:D2}{2:D2}", AA.Hour, AA.Minute, AA.Second);
        }

        public static string DateTimeLiteral(DateTime AA)
        {
            // Eight date digits followed by six time digits, fourteen characters in all; this is
            // the form the q type of ValueList emits.
            return DateLiteral(AA) + TimeLiteral(AA);
        }

        public static bool FromDateLiteral(string xDateLiteral, ref DateTime ORet)
        {
            // The substrings are taken outside the try, so text shorter than eight characters
            // throws ArgumentOutOfRangeException to the caller instead of returning false.
            int yy = Conv.Parse_int3(xDateLiteral.Substring(0, 4));
            int mm = Conv.Parse_int3(xDateLiteral.Substring(4, 2));
            int dd = Conv.Parse_int3(xDateLiteral.Substring(6, 2));
            bool result;

            try
            {
                // Out-of-range parts such as month 13 make the DateTime constructor throw. That is
                // turned into false, and ORet keeps its previous value.
                ORet = new DateTime(yy, mm, dd);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public static string ValueListString(string s)
        {
            // Single quotes are doubled before wrapping, so it's becomes 'it''s'.
            return "'" + s.Replace(@"'", @"''") + "'";
        }

        public static string ValueListString_null(object oB)
        {
            return ValueListString(oB, true);
        }

        public static string ValueListString(object oB, bool useNull = false)
        {
            string sRet;
            // When Conv.Object_str_DBNull returns true, the value counts as missing and becomes
            // either the keyword NULL or an empty quoted string, depending on useNull.
            if (Conv.Object_str_DBNull(oB, out sRet, string.Empty))
            {
                if (useNull)
                {
                    return "NULL";
                }
                else
                {
                    return "''";
                }
            }
            else
            {
                // With useNull, text equal to "null" in any letter case is also sent as the bare
                // keyword NULL instead of a quoted word.
                if (useNull & sRet.ToLower() == "null")
                {
                    return "NULL";
                }
                else
                {
                    return "'" + sRet.Replace(@"'", @"''") + "'";
                }
            }
        }

        // ===== data types - http://www.w3schools.com/sql/sql_datatypes_general.asp


        /// <summary>
        /// ValueList
        /// </summary>
        /// <param name="oB"></param>
        /// <param name="expectedType"></param>
        /// <param name="useNull"></param>
        /// <returns></returns>
        public static string ValueList(object oB, string expectedType, bool useNull = false)
        {
            // The type code is one letter in either case: s string, d decimal, i integer, t date,
            // q date and time, b boolean. Any other code yields the bare NULL whatever useNull is.
            switch (expectedType)
            {
                case "s":
                case "S":
                    return ValueListString(oB, useNull);
                case "d":
                case "D":
                    decimal Dt;
                    // A missing number becomes NULL with useNull, and the literal 0 without it.
                    if (Conv.Object_decimal_DBNull(oB, out Dt, decimal.Zero))
                    {
                        if (useNull)
                            return "NULL";
                        else
                            return "0";
                    }
                    // Formatted with the invariant culture, so the literal has a point as the
                    // decimal separator whatever the machine's culture.
                    return Dt.ToString(System.Globalization.CultureInfo.InvariantCulture);

                case "i":
                case "I":
                    int iN;
                    if (Conv.Object_int_DBNull(oB, out iN, 0))
                    {
                        if (useNull)
                            return "NULL";
                        else
                            return "0";
                    }
                    return iN.ToString();

                case "t":
                case "T":
                    DateTime tmV;
                    // A missing date gives NULL with useNull and otherwise the quoted text 'NULL'.
                    // A present date is returned as the bare eight-digit DateLiteral, unquoted.
                    if (Conv.Object_dateTime_DBNull(oB, out tmV))
                    {
                        if (useNull)
                            return "NULL";
                        else
                            return "'NULL'";
                    }
                    return DateLiteral(tmV);

                case "q":
                case "Q":
                    DateTime qtmV;
                    // Same rules as t, except the value keeps its time and comes out as the
                    // fourteen-digit DateTimeLiteral.
                    if (Conv.Object_dateTime_DBNull(oB, out qtmV))
                    {
                        if (useNull)
                            return "NULL";
                        else
                            return "'NULL'";
                    }
                    return DateTimeLiteral(qtmV);

                case "b":
                case "B":
                    bool bB;
                    if (Conv.Object_bool_mySQL_DBNull(oB, out bB, false))
                    {
                        if (useNull)
                            return "NULL";
                        else
                            return "0";
                    }
                    // bool.ToString gives True or False, unquoted, whereas a missing value without
                    // useNull gives 0.
                    return bB.ToString();

                default:
                    return "NULL";
            }
        }

        /// <summary>
        /// ValueList_null
        /// </summary>
        /// <param name="oB"></param>
        /// <param name="expectedType"></param>
        /// <returns></returns>
        public static string ValueList_null(object oB, string expectedType)
        {
            return ValueList(oB, expectedType, true);
        }


        public static SQLServerType ServerType(string connStr)
        {
            // The lowercased connection string is searched for "mysql" first, so one containing
            // both markers is reported as MySQL. A driver named "SQL Server" gives MsSQL, and
            // neither marker gives Unknown.
            if (connStr.ToLower().Contains("mysql"))
                return SQLServerType.MySQL;
            else if (connStr.ToLower().Contains("sql server"))
                return SQLServerType.MsSQL;
            else
                return SQLServerType.Unknown;
        }

        public static ClsReply Backup_table(string connectionString, string tableName, out string backupTableName)
        {
            ClsReply rp = new ClsReply();

            // The out name is set before anything runs, so the caller receives it even when the
            // copy fails.
            backupTableName = tableName + "_" + ClsDateTimeStamp.Get_shortForm();

            string SQLcmd;
            //MySQL below
            SQLcmd = "CREATE TABLE IF NOT EXISTS " + backupTableName + " SELECT * FROM " + tableName + " " ;
            int recEffected;
            // rp is replaced by the reply from ExecuteSQL, so its Status and Msg are whatever that
            // call set.
            rp = AccessODBCTables.ExecuteSQL(connectionString, SQLcmd, out recEffected);

            if (rp.IsOK)
                Console.WriteLine(tableName + " has backup as " + backupTableName + " done");
            return rp;
        }
        //MySQL below
        public static ClsReply Purge_older_backup_table(string connectionStr, string tableName, out string status_out)
        {
            ClsReply Rp = new ClsReply();
            System.Text.StringBuilder sInfo = new System.Text.StringBuilder();
            List<string> Alist;
            //MySQL
            string S1 = "SHOW TABLES LIKE '" + tableName + "_%'; ";


            // In LIKE, the underscore itself matches any single character, so the list can hold
            // names that are not backups. Each name is therefore checked again with
            // Resolve_shortForm below.
            Rp = AccessODBCTables.ExecuteCommand(connectionStr, S1, out Alist);

            // If the listing fails, status_out is empty and the failed reply is returned
            // unchanged.
            if (Rp.IsFail)
            {
                status_out = sInfo.ToString();
                return Rp;
            }

            try
            {
                DateTime thisDate;
                // A fixed early floor: a table counts as a valid backup only if its stamp is later
                // than this, and validTable records whether any table was.
                DateTime maxdate = new DateTime(1960, 1, 1);       // safe min date
                bool validTable = false;                      // any valid backup table

                //enumerate all name list to get max date
                foreach (string s in Alist)
                {
                    // Rp is reused for each parse, which is why Status is set to 0 explicitly once
                    // the loops finish.
                    Rp = ClsDateTimeStamp.Resolve_shortForm(s, out thisDate);
                    if (Rp.IsOK)
                    {
                        if (thisDate > maxdate)
                        {
                            maxdate = thisDate;
                            validTable = true;
                        }
                    }
                }

                sInfo.AppendLine(string.Format("Latest backup time: {0}", maxdate));

                if (validTable == false)
                {
                    sInfo.AppendLine("No backup file");
                }
                else
                {
                    //checking all tables and process
                    foreach (string s in Alist)
                    {
                        if (ClsDateTimeStamp.Resolve_shortForm(s, out thisDate).IsFail)
                        {
                            sInfo.AppendLine("[" + s + "] skipped - not a valid backup file");
                        }
                        else
                        {
                            // Only stamps strictly older than the newest are dropped, so the
                            // newest backup survives, along with any other that has the same
                            // stamp. With three stamps at different times, only the last is kept.
                            if (thisDate < maxdate)
                            {
                                //MySQL
                                ClsReply rp2;
                                List<string> myList;

                                // Each drop has its own reply, so a failed drop is logged in
                                // status_out and the loop goes on with the rest.
                                rp2 = AccessODBCTables.ExecuteCommand(connectionStr, "DROP TABLE " + s + " ;", out myList);

                                if (rp2.IsOK)
                                    sInfo.AppendLine("[" + s + "] deleted");
                                else
                                    sInfo.AppendLine("[" + s + "] error: " + rp2.Msg);
                            }
                            else
                                sInfo.AppendLine("[" + s + "] skipped - latest backup file");
                        }
                    }
                }

                // Success is reported even when some drops failed; the outcome for each table is
                // given only in status_out.
                Rp.Status = 0;
            }
            catch (Exception ex)
            {
                // On an exception, Status stays as the last parse left it and the message goes
                // into Msg; status_out still returns the log written so far.
                Rp.Msg = ex.Message;
            }

            status_out = sInfo.ToString();
            return Rp;
        }
    }

    /// <summary>
    ///  static helper class, not specific to MySQL
    /// </summary>
    public class AccessODBCTables
    {
        //return a single value only
        /// <summary>
        /// ExecuteSQLScalar
        /// </summary>
        /// <param name="sConnection"></param>
        /// <param name="sSQL"></param>
        /// <param name="data_out"></param>
        /// <returns></returns>
        public static ClsReply ExecuteSQLScalar(string sConnection, string sSQL, out object data_out)
        {
            // data_out stays null unless the query runs. ExecuteScalar gives the first column of
            // the first row, or null when there are no rows.
            ClsReply ORet = new ClsReply();
            data_out = null;

            using (OdbcConnection conn = new OdbcConnection(sConnection))
            {
                OdbcCommand cmd = new OdbcCommand(sSQL, conn);

                try
                {
                    conn.Open();
                    data_out = cmd.ExecuteScalar();
                    ORet.Status = 0;
                }
                catch (OdbcException myOEx)
                {
                    ORet.Msg = string.Format("ExecuteSQLScalar | OdbcException\n{0}\n{1}", sSQL, myOEx.Message);
                }
                catch (Exception Ex)
                {
                    ORet.Msg = string.Format("ExecuteSQLScalar | Exception\n{0}\n{1}", sSQL, Ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return ORet;
        }

        //for INSERT DELETE UPDATE only
        /// <summary>
        /// ExecuteSQL
        /// </summary>
        /// <param name="sConnection"></param>
        /// <param name="sSQL"></param>
        /// <param name="data_out"></param>
        /// <returns></returns>
        public static ClsReply ExecuteSQL(string sConnection, string sSQL, out int data_out)
        {
            ClsReply ORet = new ClsReply();
            // -1 marks that the statement did not run; on success this holds the affected-row
            // count from ExecuteNonQuery.
            data_out = -1;

            using (OdbcConnection conn = new OdbcConnection(sConnection))
            {
                OdbcCommand cmd = new OdbcCommand(sSQL, conn);

                try
                {
                    conn.Open();
                    data_out = cmd.ExecuteNonQuery();
                    ORet.Status = 0;
                }
                catch (OdbcException myOEx)
                {
                    ORet.Msg = string.Format("Execute SQL | OdbcException\n{0}\n{1}", sSQL, myOEx.Message);
                }
                catch (Exception Ex)
                {
                    ORet.Msg = string.Format("Execute SQL | Exception\n{0}\n{1}", sSQL, Ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return ORet;
        }

        /// <summary>
        /// ExecuteSQL
        /// </summary>
        /// <param name="sConnection"></param>
        /// <param name="SQLlist"></param>
        /// <returns></returns>
        public static ClsReply ExecuteSQL(string sConnection, List<string> SQLlist)
        {
            ClsReply AVO = new ClsReply();
            OdbcCommand cmd = null;
            OdbcTransaction trans = null;
            string Tmp_str = string.Empty;

            using (OdbcConnection conn = new OdbcConnection(sConnection))
            {
                try
                {
                    conn.Open();
                    // All statements share one ReadCommitted transaction. The first exception
                    // stops the loop, so later statements are not run, and the catch rolls the
                    // transaction back.
                    trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    for (int i = 0; i < SQLlist.Count; i++)
                    {
                        Tmp_str = SQLlist[i];
                        // Null or empty entries are skipped without sending anything to the
                        // server, so an empty list just commits an empty transaction.
                        if(!string.IsNullOrEmpty(Tmp_str)) //check if string is empty when insert
                        {
                            cmd = new OdbcCommand
                            {
                                Connection = conn,
                                Transaction = trans,
                                CommandType = CommandType.Text,
                                CommandText = Tmp_str
                            };

                            cmd.ExecuteNonQuery();
                        }
                    }

                    trans.Commit();
                    AVO.Status = 0;
                }
                catch (Exception Ex)
                {
                    // trans is still null when Open or BeginTransaction failed, in which case
                    // there is nothing to roll back.
                    if (trans != null)
                        trans.Rollback();

                    // Tmp_str holds the last statement reached before the exception, or an empty
                    // string when the failure came before the loop started.
                    AVO.Msg = string.Format("ExecuteSQL List<SQL> | Exception\n{0}\n{1}", Tmp_str, Ex.Message);
                }
                finally
                {
                    cmd = null;
                }
            }
            return AVO;
        }

        /// <summary>
        /// Hands the opened connection back in conn; the caller closes it.
        /// </summary>
        public static ClsReply GetConnection(string sConnection, out OdbcConnection conn)
        {
            ClsReply ORet = new ClsReply();
            // conn is assigned before Open, so it is handed back even when Open fails, with the
            // error in the reply.
            conn = new OdbcConnection(sConnection);

            try
            {
                conn.Open();
                ORet.Status = 0;
            }
            catch (Exception Ex)
            {
                ORet.Msg = string.Format("GetConnection | Exception\n{0}", Ex.Message);
            }

            return ORet;
        }

        /// <summary>
        /// FillDataTable
        /// </summary>
        /// <param name="sConnection"></param>
        /// <param name="sSQL"></param>
        /// <param name="dt"></param>
        /// <param name="recCount"></param>
        /// <param name="EmptyFirst"></param>
        /// <returns></returns>
        public static ClsReply FillDataTable(string sConnection, string sSQL, DataTable dt, out int recCount, bool EmptyFirst = true)
        {
            recCount = 0;
            ClsReply ORet = new ClsReply();

            using (OdbcConnection conn = new OdbcConnection(sConnection))
            {
                OdbcCommand cmd = new OdbcCommand(sSQL, conn);
                OdbcDataAdapter da = new OdbcDataAdapter();

                try
                {
                    conn.Open();
                    da.SelectCommand = cmd;

                    // With EmptyFirst the rows are cleared before filling; without it, the new
                    // rows are added to those already in dt. recCount is the number of rows Fill
                    // added or refreshed.
                    if (EmptyFirst)
                        dt.Clear();

                    recCount = da.Fill(dt);
                    ORet.Status = 0;
                }
                catch (OdbcException myOEx)
                {
                    ORet.Msg = string.Format("FillDataTable | OdbcException\n{0}\n{1}", sSQL, myOEx.Message);
                }
                catch (Exception Ex)
                {
                    ORet.Msg = string.Format("FillDataTable | Exception\n{0}\n{1}", sSQL, Ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            return ORet;
        }

        //return a list of strings
        /// <summary>
        /// ExecuteCommand
        /// </summary>
        /// <param name="sConnection"></param>
        /// <param name="sSQL"></param>
        /// <param name="data_out"></param>
        /// <returns></returns>
        public static ClsReply ExecuteCommand(string sConnection, string sSQL, out List<string> data_out)
        {
            ClsReply ORet = new ClsReply();
            data_out = new List<string>();

            // The using block sits inside the try, so failures to open the connection are also
            // caught and reported through Msg.
            try
            {
                using (OdbcConnection conn = new OdbcConnection(sConnection))
                {
                    OdbcCommand cmd = new OdbcCommand(sSQL, conn);
                    conn.Open();
                    OdbcDataReader rd = cmd.ExecuteReader();

                    while (rd.Read())
                    {
                        // Only the first column of each row is kept, as text, and a database NULL
                        // becomes an empty string through DBNull.ToString. After an exception,
                        // data_out keeps the rows read before it.
                        data_out.Add(rd[0].ToString());
                    }

                    rd.Close();
                    ORet.Status = 0;
                }
            }
            catch (Exception ex)
            {
                ORet.Msg = ex.Message;
            }

            return ORet;
        }
    }

    public class DB_SFun
    {
        /// <summary>
        /// Export_csv
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="f_outfile"></param>
        /// <param name="xHeader"></param>
        /// <param name="headerTail"></param>
        /// <param name="dataTail"></param>
        /// <returns></returns>
        public static ClsReply Export_csv(DataTable dt, string f_outfile, ClsArgument xHeader, string headerTail = "", string dataTail = "")
        {
            ClsReply ORet = new ClsReply();

            try
            {
                // Constructing StreamWriter from a path creates the file, or overwrites it if it
                // exists.
                using (StreamWriter sw = new StreamWriter(f_outfile))
                {
                    if (xHeader != null)
                    {
                        // When xHeader is supplied, its CS_string is written as the header line in
                        // place of the column names, and headerTail is not used.
                        sw.WriteLine(xHeader.CS_string);
                    }
                    else
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            sw.Write(dt.Columns[i].ColumnName);
                            if (i != dt.Columns.Count - 1)
                                sw.Write(",");
                        }
                        // The header line always ends with a comma and then headerTail, so columns
                        // A and B with an empty tail give "A,B,".
                        sw.Write("," + headerTail);
                        sw.WriteLine();
                    }

                    for (int r = 0; r < dt.Rows.Count; r++)
                    {
                        for (int c = 0; c < dt.Columns.Count; c++)
                        {
                            // Each cell is written in its ToString form, unquoted, and every row
                            // likewise ends with a comma and then dataTail.
                            sw.Write(dt.Rows[r][c]);
                            if (c != dt.Columns.Count - 1)
                                sw.Write(",");
                        }
                        sw.WriteLine("," + dataTail);
                    }

                    sw.Close();
                }
                ORet.Status = 0;
            }
            catch (Exception Ex)
            {
                ORet.Msg = Ex.Message;
            }

            return ORet;
        }
    }
}
//MySQL above
