/*
 * Two Label subclasses that preset layout and font: Z_title is a size-16 label and Z_heading a
 * bold size-18 label, both start-aligned and centred vertically.
 */
using Xamarin.Forms;

namespace RALVAVIK
{
 public class Z_title: Label
 {
  public Z_title()
    {
        VerticalOptions = LayoutOptions.Center;
        HorizontalOptions = LayoutOptions.Start;
        FontSize = 16;
    }
 }
 public class Z_heading : Label
  {
    public Z_heading()
    {
        VerticalOptions = LayoutOptions.Center;
        HorizontalOptions = LayoutOptions.Start;
        FontAttributes = FontAttributes.Bold;
        FontSize = 18;
    }
  }
}
