#pragma warning disable IDE1006 // Naming Styles
namespace RALVAVIK.NSControlPoint
{
    /// <summary>
    /// One control on a page: its kind, title and B10 addresses ("R0.0", "Q1.0" ...), plus the
    /// image and colour schemes a push button looks up in RoomsPM. Stored by name in the config
    /// JSON; XType is stored as its number.
    /// </summary>
    public class ClsControlPoint
    {
        public ControlPoint_Types XType { get; set; }
        public string XTitle { get; set; }
        public string XSWAddr { get; set; }
        public string XUpAddr { get; set; }
        public string XDownAddr { get; set; }
        public string XStopAddr { get; set; }
        public string XStatusAddr { get; set; }
        public string XEnBitAddr { get; set; }
        public string XDnBitAddr { get; set; }
        public string XImage_scheme { get; set; }
        public string XBackgroundColor_scheme { get; set; }
        public string XTextColor_scheme { get; set; }
    }
}
