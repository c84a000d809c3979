#pragma warning disable IDE1006 // Naming Styles
using System.Collections.Generic;
using System.Text;

namespace RALVAVIK.NSControlPoint
{
    /// <summary>
    /// The pages of the app in page order; kept as ClsConfig.XBook in the config file.
    /// </summary>
    public class ClsControlBook
    {
        public string XBookTitle { get; set; }
        public ControlBookTypeEnum XBookType { get; set; }
        public List<ClsControlPage> XPages { get; set; } = new List<ClsControlPage>();

        /// <summary>
        /// Lists the book, one line per page and per control point. Read by ClsConfig.Diag, which
        /// is written on every save.
        /// </summary>
        public string Diag
        {
            get
            {
                var _ret = new StringBuilder();
                _ret.AppendLine(XBookTitle + " (" + XBookType.ToString() + ")");
                for (int i = 0; i < XPages.Count; i++)
                {
                    var _page = XPages[i];
                    _ret.AppendLine("page " + i.ToString() + ": " + _page.XPageTitle + " (" + _page.XPageType.ToString() + ") " + _page.XDP_predefine);
                    foreach (var _cp in _page.XControlPoints)
                        _ret.AppendLine("\t" + _cp.XTitle + " (" + _cp.XType.ToString() + ") " + _cp.XSWAddr + " / " + _cp.XStatusAddr);
                }
                return _ret.ToString();
            }
        }
    }
}
