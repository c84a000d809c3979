/*
 * A Xamarin.Forms CheckBox that also carries an ImageName string.
 */
using Xamarin.Forms;

namespace RALVAVIK
{
	public class Ctrl_checkbox : CheckBox
	{
		public string ImageName { get; set; }

		public Ctrl_checkbox()
		{
		}
	}
}
