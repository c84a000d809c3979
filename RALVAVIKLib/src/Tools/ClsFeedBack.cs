/*
 * Carries an error code and message from an operation, along with a diagnostic text buffer that
 * can also be echoed to the console.
 */
namespace RALVAVIK.Lib.Tools
{
    public class ClsFeedBack
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Any non-zero ErrorCode counts as failure.
        /// </summary>
        public bool Failed { get { return ErrorCode != 0; } }

        private const int MaxDiagLine = 30;
        private System.Text.StringBuilder _diag = new System.Text.StringBuilder();
        public bool Debug_on { get; }
        public bool Console_on { get; }

        public string DiagMsg { get { return _diag.ToString(); } }

        public ClsFeedBack(bool console_on = false, bool debug_on = false)
        {
            Clear();
            Console_on = console_on;
            // Console output implies debug mode, so Console_on set to true always sets Debug_on to
            // true.
            if (Console_on)
                Debug_on = true;
            else
                Debug_on = debug_on;
        }

        public void Clear()
        {
            ErrorCode = 0;
            ErrorMessage = string.Empty;
            // Setting Length to 0 empties the buffer.
            _diag.Length = 0;
        }
        public void ClearDiag()
        {
            _diag.Length = 0;
        }
        public void AppendDiag(string s)
        {
            _diag.Append(s);
        }
        public void AppendLineDiag(string s)
        {
            _diag.Append(s);
            _diag.AppendLine();
        }
        public void SubmitDiag(string sDebug)
        {
            AppendDiag(sDebug);
            // The text stays in the buffer whether or not it is also written to the console.
            if (Console_on)
                System.Console.Write(sDebug);
        }
    }
}
