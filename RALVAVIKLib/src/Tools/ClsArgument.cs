using System.Collections.Generic;
using System.Text;

namespace RALVAVIK.Lib.Tools
{
    /// <summary>
    /// A list of strings that round-trips through a comma-separated string; the Add here drops
    /// blank items while blank skipping is on.
    /// </summary>
    public class ClsArgument : List<string>
    {
        public ClsArgument() { }

        private bool OptionSkipBlank = true;
        private string BlankReplacement = "NULL";

        public ClsArgument(bool optionSkipBlank, string blankReplacement)
        {
            OptionSkipBlank = optionSkipBlank;
            BlankReplacement = blankReplacement;
        }

        public ClsArgument(string cs_string)
        {
            // The field initializers run first, so this parse uses the default options.
            CS_string = cs_string; // parse the cs_string
        }

        // blank string will not go into the list, unless blank skipping is off
        public new void Add(string str)
        {
            if (!OptionSkipBlank || !string.IsNullOrWhiteSpace(str))
                base.Add(str);
        }

        public string CS_string
        {
            get { return Get_string(","); }

            set
            {
                Clear();
                // Any earlier content has been cleared before this early return, so a blank value
                // leaves the list empty.
                if (string.IsNullOrWhiteSpace(value) == true)
                    return; // not doing anything

                // more than zero
                int startIndex = 0;
                string index_string = value.Trim();
                while (true)
                {
                    // when no comma in a string, the length is still remain
                    int i = index_string.IndexOf(",", startIndex);  // " jxj , ooo",startIndex=0
                    string s;
                    if (i == -1)
                    {
                        s = index_string.Substring(startIndex);
                        Add(OptionSkipBlank || !string.IsNullOrWhiteSpace(s) ? s.Trim() : BlankReplacement);
                        break;
                    }

                    string s2 = index_string.Substring(startIndex, i - startIndex);
                    if (OptionSkipBlank)
                        Add(s2.Trim());
                    else
                    {
                        // A blank piece, or one of only spaces, keeps its place as BlankReplacement.
                        if (string.IsNullOrWhiteSpace(s2))
                            Add(BlankReplacement);
                        else
                            Add(s2.Trim());
                    }
                    startIndex = i + 1;
                }
            }
        }

        public string Get_string(string delimiter) // but no conversion yet
        {
            if (Count == 0)
                return "";

            bool first_in = false; ;
            StringBuilder sb = new StringBuilder();

            foreach (string s in this)
            {
                if (first_in)
                    sb.Append(delimiter);
                sb.Append(s);
                first_in = true;
            }

            return sb.ToString();
        }
        public void Pr()
        {
            if (Count == 0)
                System.Console.WriteLine("no element");
            else
            {
                for (int i = 0; i < Count; i++)
                    System.Console.WriteLine("{0} | {1}", i, this[i]);
            }
        }

        public void Append_argument(ClsArgument a)
        {
            foreach (var v in a)
                Add(v);
        }
    }
}
