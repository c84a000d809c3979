#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0063 // Use simple 'using' statement
#region using
using System.Xml.Serialization;
#endregion
namespace RALVAVIK.NSControlPoint
{
    #region enumAsString: ControlBookTypeEnum
    /// <summary>
    /// Explicit values keep any persisted numbers stable, so a new member should take a new number
    /// rather than renumbering these.
    /// </summary>
    public enum ControlBookTypeEnum
    {
        StdBook = 0,
        CannotChangeType = 1,
        CanTitleOnlyType = 2,
    }
    #endregion
    #region enumAsString: PageTypeEnum
    /// <summary>
    /// The numbers may be stored, so the existing values should not be reordered. StdPage is 0, the
    /// default.
    /// </summary>
    public enum PageTypeEnum
    {
        /// <summary>
        /// standard page with title dispplayed, used for initialization of a new taget page
        /// <see cref="BookCPM"/>:XTargetPageM")
        /// </summary>
        StdPage = 0,
        /// <summary>
        /// Predefined page; only its value is defined here.
        /// </summary>
        PredefinePage = 1,
        /// <summary>
        /// standard page without title (diaplayed in grid view)
        /// </summary>
        GridViewPage = 2,
        /// <summary>
        /// grid view page of swipe push buttons, laid out as GridViewPage
        /// </summary>
        GridViewPage_sp = 3
    }
    #endregion
}
