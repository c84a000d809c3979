#pragma warning disable IDE1006 // Naming Styles
using System.Collections.Generic;

namespace RALVAVIK.NSControlPoint
{
    /// <summary>
    /// One room page of a book: title, page type and its control points in screen order. A
    /// predefined page holds no control points; XDP_predefine names its content.
    /// </summary>
    public class ClsControlPage
    {
        public string XPageTitle { get; set; }
        public PageTypeEnum XPageType { get; set; }
        public string XDP_predefine { get; set; }
        public List<ClsControlPoint> XControlPoints { get; set; } = new List<ClsControlPoint>();
    }
}
