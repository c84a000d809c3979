/*
 * Builds the About page top to bottom on the inherited ThisLayout, so the order of the Add calls
 * is the on-screen order. It shows an image, a header with the running version taken from
 * xRootPage.XMainz.XInfo, a feature list, a contact block and a version-check button. The button's
 * handler awaits FetchLastestVersion and only then reads XInfo.IsLatestNewer, so it always sees
 * the result of that fetch. An exit button is added on iOS alone.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace RALVAVIK
{
    public class CP_AboutPage : PageTemplate
    {
		/// <summary>
		/// The root page supplies both the version data and the alert dialogs used by the button
		/// handler below.
		/// </summary>
		public CP_AboutPage(RootPage xRootPage) : base("About")
		{
			// version
			Title = "About";

            // image
            ThisLayout.Children.Add(new Image { Aspect = Aspect.AspectFit, Source = ImageSource.FromFile("TJ.png"), HorizontalOptions = LayoutOptions.Start });

            // header
            ThisLayout.Children.Add(new Label { Text = $"RALVAVIK ({xRootPage.XMainz.XInfo.CurrentVersion})\n", Style = (Style)Application.Current.Resources["Style_hightlight"] });

			// body
			ThisLayout.Children.Add(new Label
			{
				Text = "RALVAVIK is a control panel for Example Controls DL-B1 controller\n\n" +
				"Features hightlight:\n" +
				"\t\t- Andriod device: version 4.4.87 - 8.1\n" +
                "\t\t- Search/Connect DL-B1x on the local area network\n" +
                "\t\t- user can create/delete/arrange different control points\n" +
                "\t\t- Toggle switch\n" +
                "\t\t- Scene switch\n",
			});

			// contact
			ThisLayout.Children.Add(new Label { Text = "contact us: " });
            ThisLayout.Children.Add(new Label { Text = "\t\tExample Controls Ltd", FontAttributes = FontAttributes.Bold });
            ThisLayout.Children.Add(new Label
            {
                Text = $"\t\t1 Sample Street #01-01\n" +
                       $"\t\tSample Park\n" +
                       $"\t\tSample City 000000\n\n" +
                       $"\t\temail: support@controlpanel.example",
            });
            // A near-blank label that only adds vertical space between the contact block and the
            // button.
            ThisLayout.Children.Add(new Label { Text = "  " });

            Button cmdCheckLatestVersion = new Button() { Text = "Check latest version", };
            // Each click runs a fresh fetch; the latestVersion string it returns is used only in
            // the update alert, while the yes/no decision comes from IsLatestNewer.
            cmdCheckLatestVersion.Clicked += async (ss, ee) =>
             {
                 // After the fetch, IsLatestNewer is null when the server could not be reached,
                 // otherwise true or false.
                 String latestVersion = await xRootPage.XMainz.XInfo.FetchLastestVersion();

                 // A null flag is tested first, so the boolean conversion below never sees a
                 // missing result.
                 if (xRootPage.XMainz.XInfo.IsLatestNewer == null)
                 {
                     await xRootPage.DisplayAlert("Info", "cannot access web server\ncan try again later", "OK");
                 }
                 else
                 {
                     // Convert.ToBoolean is safe here because the null case was handled above.
                     if (Convert.ToBoolean(xRootPage.XMainz.XInfo.IsLatestNewer) == false)
                         await xRootPage.DisplayAlert("Info", "It is latest version", null, "OK");
                     else
                     {
                         // With "OK" as accept, DisplayAlert returns true only when the user
                         // chooses to open the page.
                         bool ans = await xRootPage.DisplayAlert("Info", $"There is a update" +
                                                               $"\ncurrent version: {xRootPage.XMainz.XInfo.CurrentVersion}" +
                                                               $"\nlatest version: {latestVersion}" +
                                                               $"\n\nopen web page?", "OK", "Cancel");

                         if (ans)
                         {

                            // SystemPreferred lets Xamarin.Essentials choose the platform's
                            // preferred browser view; the await returns once the browser has been
                            // launched.
                            await Browser.OpenAsync("http://controlpanel.example/node/46", BrowserLaunchMode.SystemPreferred);
                         }
                     }
                 }


             };


            // Added after its handler is attached, so it sits below the contact block and reacts
            // from the first tap.
            ThisLayout.Children.Add(cmdCheckLatestVersion);




            // Only iOS gets an exit button on this page.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    ThisLayout.Children.Add(new CmdExitButton(xRootPage));
                    break;
            }
        }


    }
}
