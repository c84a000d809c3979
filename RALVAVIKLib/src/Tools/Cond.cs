/*
 * Builds text fragments for SQL-style WHERE clauses. Static helpers turn a field and a value into
 * a comparison or a LIKE test, doubling single quotes in quoted values, and join conditions with
 * AND or OR. An instance joins a list of items with a chosen delimiter and bracket style. Blank
 * input gives an empty string or leaves the target unchanged, so callers can combine optional
 * filters without checking each one.
 */
using System.Collections.Generic;
using System.Text;

namespace RALVAVIK.Lib.Tools
{
    public class Cond
    {
        public enum SearchOptionEnum { OptionExact, OptionWildEnding, OptionWildStarting, OptionWildBothEnd };

        // with bracket
        // usage: FieldCondition("sss", "vvv")
        public static string FieldCondition(string sFieldName, string sText, SearchOptionEnum xOption = SearchOptionEnum.OptionExact,
            string xWildCard = "%")
        {
            // Only spaces are trimmed, not tabs or line breaks.
            string sValue = sText.TrimStart(' ').TrimEnd(' ');
            string sTemp = string.Empty;

            if (string.IsNullOrWhiteSpace(sValue))
                return sTemp;

            // Example: field Name with text " O'Neil " and OptionWildEnding gives (Name like
            // 'O''Neil%').
            sValue = sValue.Replace("'", "''");

            switch (xOption)
            {
                case SearchOptionEnum.OptionExact:
                    // The exact option still uses like; it just adds no wildcards.
                    return "(" + sFieldName + " like '" + sValue + "')";

                case SearchOptionEnum.OptionWildBothEnd:
                    return "(" + sFieldName + " like '" + xWildCard + sValue + xWildCard + "')";

                case SearchOptionEnum.OptionWildEnding:
                    return "(" + sFieldName + " like '" + sValue + xWildCard + "')";

                case SearchOptionEnum.OptionWildStarting:
                    return "(" + sFieldName + " like '" + xWildCard + sValue + "')";
            }

            return sTemp;
        }

        public enum CondEnum { XAND, XOR };

        public enum BracketEnum
        {
            None = 0,           // A and B
            Only_multi_item = 1,    // (A) and (B) 
            Always_on = 2,       // (A or B) and (C or D) and (E)
        }

        public List<string> Items { get; private set; }
        public string Delimiter { get; set; }
        public BracketEnum BracketType { get; set; }

        public Cond()
        {
            Items = new List<string>();
        }

        /// <summary>
        /// Replaces Items with the given list, then joins the items with Delimiter. Example: items
        /// A and B, Delimiter " OR " and Only_multi_item give " ( A OR B ) ", while a single item
        /// gives just "A".
        /// </summary>
        public string ToStr(List<string> items)
        {
            Items = items;

            if (Items.Count < 1)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            switch (BracketType)
            {
                case BracketEnum.None:
                    break;

                case BracketEnum.Always_on:
                    sb.Append(" ( ");
                    break;

                case BracketEnum.Only_multi_item:
                    if (Items.Count > 1)
                        sb.Append(" ( ");
                    break;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0) sb.Append(Delimiter);
                sb.Append(Items[i]);
            }

            switch (BracketType)
            {
                case BracketEnum.None:
                    break;

                case BracketEnum.Always_on:
                    sb.Append(" ) ");
                    break;

                case BracketEnum.Only_multi_item:
                    if (Items.Count > 1)
                        sb.Append(" ) ");
                    break;
            }

            return sb.ToString();
        }

        public static string Prepare(string sFieldname, object oValue, string sOper = "=")
        {
            // Conv.Object_str turns the object into text with an empty default, and the result is
            // always quoted.
            string sValue = Conv.Object_str(oValue, "");
            return Prepare(sFieldname, sValue, sOper, true, false);
        }

        // this is very safe version
        public static string Prepare(string sFieldname, string sValue, string sOper = "=", bool withStringQuoteOnValue = true,
            bool withBracketOnConditon = false)
        {
            // A missing field or value drops the whole condition.
            if (string.IsNullOrEmpty(sFieldname)) return string.Empty;
            if (string.IsNullOrEmpty(sValue)) return string.Empty;

            string sCondition;

            if (withStringQuoteOnValue)
            {
                // Example: Prepare("Name", "O'Neil") gives Name = 'O''Neil'; without quoting, the
                // value is inserted as given.
                string sTemp = sValue.Replace("'", "''");
                sCondition = string.Format("{0} {1} '{2}'", sFieldname, sOper, sTemp);
            }
            else
                sCondition = string.Format("{0} {1} {2}", sFieldname, sOper, sValue);

            if (withBracketOnConditon)
                sCondition = string.Format("({0})", sCondition);

            return sCondition;
        }

        public static void AppendCondition(StringBuilder sb, string sNewCondition, CondEnum condType, bool bracketNewCondition = true)
        {
            // XAND and XOR map to the words AND and OR.
            switch (condType)
            {
                case CondEnum.XAND:
                    AppendCondition(sb, sNewCondition, "AND", bracketNewCondition);
                    break;

                case CondEnum.XOR:
                    AppendCondition(sb, sNewCondition, "OR", bracketNewCondition);
                    break;
            }
        }

        public static void AppendCondition(StringBuilder sb, string sNewCondition, string sOPer = "AND", bool bracketNewCondition = true)
        {
            if (string.IsNullOrWhiteSpace(sNewCondition))
                return;

            string sTemp;
            if (bracketNewCondition)
                sTemp = "(" + sNewCondition + ")";
            else
                sTemp = sNewCondition;

            // A builder holding fewer than two characters counts as empty, so the first condition
            // gets no operator. Example: appending A=1 and then B=2 with OR gives (A=1) OR (B=2).
            if (sb.Length < 2)
                sb.Append(sTemp);
            else
                sb.Append(" " + sOPer + " " + sTemp);
        }

        // ( (A) OPER (B) )
        public static string MakeCondition(string sOriginalCondition, string sNewCondition, string sOper = "AND", bool bracketNewCondition = true)
        {
            bool isNewEmpty = string.IsNullOrEmpty(sNewCondition);
            bool isOldEmpty = string.IsNullOrEmpty(sOriginalCondition);

            // When only one side has text, that side is returned unchanged, with no brackets.
            if (isNewEmpty && isOldEmpty)       // both empty
                return string.Empty;

            if (isNewEmpty)
            {
                //isOldEmpty is False
                //bracket old condition won't work on single item, but make error on AND IN multi items
                return sOriginalCondition;
            }

            if (isOldEmpty)
            {
                return sNewCondition;
            }

            // Example: A and B joined with AND give (A AND ( B )), or (A AND B ) without the inner
            // brackets.
            if (bracketNewCondition)
                return "(" + sOriginalCondition + " " + sOper + " ( " + sNewCondition + " ))";
            else
                return "(" + sOriginalCondition + " " + sOper + " " + sNewCondition + " )";
        }

        public static void ModifyConditionList(ref string sOriginalCondition, string sNewCondition, string sOper = " AND ")
        {
            // The default operator carries its own spaces, so A and B give (A  AND  ( B )) with
            // double spaces.
            sOriginalCondition = MakeCondition(sOriginalCondition, sNewCondition, sOper, true);
        }
    }
}
