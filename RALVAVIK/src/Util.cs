/*
 * Each call builds fresh lookup tables that map a style key and a state, 0 or 1, to an image file
 * name or a Xamarin.Forms color.
 */
using RALVAVIK.NSControlPoint;

using Xamarin.Forms;

using System.Collections.Generic;

namespace RALVAVIK
{
	/// <summary>
	/// 將 Image/Color... 大小寫的設定鍵值建置在一起
	/// </summary>
	public class Util
	{
		/// <summary>
		/// State 0 is always the white image and state 1 the colored one; for example,
		/// "table_lamp_green" gives "table_lamp_white.png" at 0 and "table_lamp_green.png" at 1.
		/// </summary>
		public static Dictionary<string, Dictionary<int, string>> Image_dicts()
		{
			return new Dictionary<string, Dictionary<int, string>>(){
					{"bulb_yellow",new Dictionary<int,string>(){
						{0,"bulb_white.png"},
						{1,"bulb_yellow.png"}}},
					{"square_red",new Dictionary<int,string>(){
						{0,"square_white.png"},
						{1,"square_red.png"}}},
					{"table_lamp_green",new Dictionary<int,string>(){
						{0,"table_lamp_white.png"},
						{1,"table_lamp_green.png"}}},
					{"table_lamp_yellow",new Dictionary<int,string>(){
						{0,"table_lamp_white.png"},
						{1,"table_lamp_yellow.png"}}}};
		}

		/// <summary>
		/// Both states map to the same color, so the background does not change with state.
		/// </summary>
		public static Dictionary<string, Dictionary<int, Color>> BackgroundColor_dicts()
		{
			return new Dictionary<string, Dictionary<int, Color>>(){
					{"light_gray",new Dictionary<int,Color>(){
						{0,Color.LightGray},
						{1,Color.LightGray}}}};
		}

		public static Dictionary<string, Dictionary<int, Color>> TextColor_dicts()
		{
			return new Dictionary<string, Dictionary<int, Color>>(){
					{"black",new Dictionary<int,Color>(){
						{0,Color.Black},
						{1,Color.Black}}}};
		}
	}
}
