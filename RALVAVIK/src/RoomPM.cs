/*
 * Holds the room model. RoomsPM is the ordered list of rooms, and each RoomPM is the ordered list
 * of IRoomVW views on one room's page, with a back-reference to its RoomsPM. A room's position is
 * found by searching its owner, so it follows any reordering of the rooms list. RoomsPM also
 * builds text summaries of the rooms and keeps named tables that map a status value to an image
 * file or colour. It hands out copies of these tables, so callers can change them without touching
 * the shared ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
    public class RoomPM : List<IRoomVW>
    {
        public string Title { get; set; }
        public PageTypeEnum PageType { get; set; }
        public string PredefinePageName { get; set; }
        #region public 
        public RoomsPM XRoomsPM { get { return _spm; } }
        /// <summary>
        /// IndexOf searches the owning list on each call, so this is -1 when the room has not been
        /// added to it.
        /// </summary>
        public int Indx { get { return _spm.IndexOf(this); } }
        #endregion
        //--------------------------------
        #region private 
        private RoomsPM _spm;
        public RoomPM(RoomsPM roomsPM, PageTypeEnum pageType, string title = "")
        {
            Title = title;
            _spm = roomsPM;
            PageType = pageType;
            PredefinePageName = String.Empty;
        }
        #endregion
    }

    public class RoomsPM : List<RoomPM>
    {
        public Mainz XMainz { get; }
        public ClsControlBook XCtrlBook { get; }

        public string ListOfRooms
        {
            get
            {
                var res = new StringBuilder();
                // The result starts with an empty line, followed by one title per line.
                res.AppendLine();
                for (int i = 0; i < Count; i++)
                {
                    var _roomPM = this.ElementAt(i);
                    res.AppendLine(_roomPM.Title);
                }
                return res.ToString();
            }
        }

        public string Diag
        {
            get
            {
                var res = new StringBuilder();
                for (int i = 0; i < Count; i++)
                {
                    var _roomPM = this.ElementAt(i);
                    // Example: the second of three rooms, titled Kitchen, gives "Kitchen (1/3)";
                    // indexes are zero-based.
                    res.AppendLine(_roomPM.Title + " (" + i.ToString() + "/" + Count.ToString() + ")");
                    res.AppendLine(_roomPM.PageType.ToString());
                    // Only StdPage rooms list their views. Every other page type prints its
                    // predefined page name instead, even when it holds views.
                    if (_roomPM.PageType == PageTypeEnum.StdPage)
                        for (int j = 0; j < _roomPM.Count; j++)
                            res.AppendLine("\t[" + _roomPM.ElementAt(j).XDiag + "] (" + j.ToString() + "/" + _roomPM.Count.ToString() + ")");
                    else
                        res.AppendLine(_roomPM.PredefinePageName);
                }
                return res.ToString();
            }
        }

        public Dictionary<string, Dictionary<int, string>> Image_dicts { get { return _image_dicts; } }

        /// <summary>
        /// Each scheme maps status 0 to the white image and status 1 to the coloured one.
        /// </summary>
        private Dictionary<string, Dictionary<int, string>> _image_dicts = new Dictionary<string, Dictionary<int, string>>
        {
            { "bulb_yellow", new Dictionary<int, string> { { 0, "bulb_white.png" }, { 1, "bulb_yellow.png" } } },
            { "square_red", new Dictionary<int, string> { { 0, "square_white.png" }, { 1, "square_red.png" } } },
            { "table_lamp_green", new Dictionary<int, string> { { 0, "table_lamp_white.png" }, { 1, "table_lamp_green.png" } } },
            { "table_lamp_yellow", new Dictionary<int, string> { { 0, "table_lamp_white.png" }, { 1, "table_lamp_yellow.png" } } },
        };

        private Dictionary<string, Dictionary<int, Color>> _backgroundColor_dicts = new Dictionary<string, Dictionary<int, Color>>
        {
            { "light_gray", new Dictionary<int, Color> { { 0, Color.LightGray }, { 1, Color.LightGray } } },
        };

        private Dictionary<string, Dictionary<int, Color>> _textColor_dicts = new Dictionary<string, Dictionary<int, Color>>
        {
            { "black", new Dictionary<int, Color> { { 0, Color.Black }, { 1, Color.Black } } },
        };

        public RoomsPM(Mainz xMainz, ClsControlBook xCtrlBook)
        {
            XMainz = xMainz;
            XCtrlBook = xCtrlBook;
        }

        public Dictionary<int, string> Get_image_dict(string imageName)
        {
            // A copy is returned, so a caller may add or change entries without altering the
            // shared scheme. An unknown name gives a map holding only the question-mark image for
            // 0.
            if (_image_dicts.ContainsKey(imageName))
                return new Dictionary<int, string>(_image_dicts[imageName]);
            else
                return new Dictionary<int, string> { { 0, "question_mark.png" } };
        }

        public Dictionary<int, Color> Get_backgroundColor_dict(string scheme)
        {
            // An unknown scheme falls back to white, for status 0 only.
            if (_backgroundColor_dicts.ContainsKey(scheme))
                return new Dictionary<int, Color>(_backgroundColor_dicts[scheme]);
            else
                return new Dictionary<int, Color> { { 0, Color.White } };
        }

        public Dictionary<int, Color> Get_textColor_dict(string scheme)
        {
            // An unknown scheme falls back to red, for status 0 only.
            if (_textColor_dicts.ContainsKey(scheme))
                return new Dictionary<int, Color>(_textColor_dicts[scheme]);
            else
                return new Dictionary<int, Color> { { 0, Color.Red } };
        }

    }
}
