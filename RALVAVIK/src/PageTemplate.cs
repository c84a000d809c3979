/*
 * Base page: a padded StackLayout inside a ScrollView, so long content scrolls, starting with a
 * large title label and a blank spacer. Subclasses append their content to the public ThisLayout
 * after these two.
 */
using System;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class PageTemplate : ContentPage
    {
        public StackLayout ThisLayout;

        public PageTemplate(String Title)
        {
            ThisLayout = new StackLayout();
            Content = new ScrollView { Content = ThisLayout };
            ThisLayout.Padding = 10;

            // title
            ThisLayout.Children.Add(new Label { Text = Title, FontSize = 30 });

            // more space
            ThisLayout.Children.Add(new Label { Text = "" });
        }
    }
}
