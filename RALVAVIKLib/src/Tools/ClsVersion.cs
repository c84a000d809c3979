/*
 * Parses "Ver.Major.Minor" version text and compares it with another version. Every parse error
 * ends up in IsValid instead of being thrown.
 */
using System;

namespace RALVAVIK.Lib.Tools {
    public class ClsVersion {
        public int Ver { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }

        String _input { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// Returns true when the argument is a later version than this one, comparing field by
        /// field. "1.2.3" against "1.10.0" gives true because 2 &lt; 10. Equal versions give false,
        /// and null means either text is invalid.
        /// </summary>
        public Boolean? IsNewer(String latestVerion) {
            if (!IsValid) return null;
            ClsVersion clatestVerion = new ClsVersion(latestVerion);
            if (!clatestVerion.IsValid) return null;

            if (Ver != clatestVerion.Ver) return Ver < clatestVerion.Ver;
            if (Major != clatestVerion.Major) return Major < clatestVerion.Major;
            return Minor < clatestVerion.Minor;
        }

        public String ToStr {
            get { if (IsValid) return Ver.ToString() + "." + Major.ToString() + "." + Minor.ToString();
                return "0.0.0";
            }
        }

        public String Diag {
            get { if (IsValid) return this.ToStr; return "[" + _input + "] is not valid"; }
        }

        public ClsVersion(String versionNo) {
            IsValid = false;
            _input = versionNo;
            // Each part is read by Conv.Parse_int, which takes its first run of digits, so
            // "v1.2.3-beta" parses as 1.2.3. Text with fewer than three parts throws
            // IndexOutOfRangeException, which the catch turns into IsValid = false.
            String[] terms = versionNo.Split(new char[] { '.' });
            try {
                var ii = Conv.Parse_int(terms[0]);
                if (ii != null) {
                    Ver = Convert.ToInt32(ii);
                    ii = Conv.Parse_int(terms[1]);
                    if (ii != null) {
                        Major = Convert.ToInt32(ii);
                        ii = Conv.Parse_int(terms[2]);
                        if (ii != null) {
                            Minor = Convert.ToInt32(ii);
                            IsValid = true;
                        }
                    }
                }
            }
            catch {
                IsValid = false;
            }
        }
    }
}
