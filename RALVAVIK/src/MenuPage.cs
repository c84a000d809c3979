/*
 * Builds the side menu as a scrolling stack of headed sections (config, communication, about).
 * Each section is filled with command buttons that receive the root page, and several also receive
 * this page. Padding, some buttons and the background color depend on the runtime platform.
 */
using Xamarin.Forms;

namespace RALVAVIK
{
    public class MenuPage : ContentPage
    {
        public MenuPage(RootPage rootPage)
        {
            StackLayout layout = new StackLayout();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Only iOS gets a 20-unit top inset; other platforms start at the top edge.
                    layout.Padding = new Thickness(0, 20, 0, 0);
                    break;
                default:
                    layout.Padding = new Thickness(0, 0, 0, 0);
                    break;
            }
            // Three empty labels act as vertical spacing above the first heading.
            layout.Children.Add(new Label() { Text = "" });
            layout.Children.Add(new Label() { Text = "" });
            layout.Children.Add(new Label() { Text = "" });


            layout.Children.Add(new Label() { Text = "Config", TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center, FontSize = 24 });
            layout.Children.Add(new CmdConfigRead(rootPage));
            layout.Children.Add(new CmdConfigClear(rootPage));
            layout.Children.Add(new CmdConfigSelect(rootPage));
            // The pages and control point commands are added only on iOS.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    layout.Children.Add(new CmdPages(this, rootPage));
                    layout.Children.Add(new CmdControlPoint(this, rootPage));
                    break;
            }

            layout.Children.Add(new Label() { Text = "Communication", TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center, FontSize = 24 });
            layout.Children.Add(new CmdUsrPing(this, rootPage));
            layout.Children.Add(new CmdManualSelectUsrAddress(this, rootPage));
            layout.Children.Add(new CmdSetHostName(this, rootPage));
            layout.Children.Add(new CmdDisplayDiag(rootPage));

            layout.Children.Add(new Label() { Text = "About", TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center, FontSize = 24 });
            // The about page is created once here and reused for every click of its button.
            layout.Children.Add(new MenuButton(new CP_AboutPage(rootPage), rootPage));


            Content = new ScrollView { Content = layout };
            Title = "Menu";
            switch(Device.RuntimePlatform)
            {
                case Device.iOS:
                    BackgroundColor = Color.White; break;
                case Device.Android:
                    BackgroundColor = Color.White; break;
                // iOS and Android get a white background; any other platform gets gray at
                // luminosity 0.2, a dark gray.
                default:
                    BackgroundColor = Color.Gray.WithLuminosity(0.2); break;
            }


        }
    }
}
