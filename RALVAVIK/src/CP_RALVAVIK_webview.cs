/*
 * Modal page that shows a title, then a web view loading a fixed page at a requested 1000 by 1000
 * size, with OK and Cancel buttons that both simply close the modal.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RALVAVIK
{
    public class CP_RALVAVIK_webview : ContentPage
    {
        public CP_RALVAVIK_webview(String xTitle, RootPage xRootPage)
        {

            StackLayout stackLayout = new StackLayout();
            Content = stackLayout;

            stackLayout.Padding = 10;

            stackLayout.Children.Add(new Label { Text = xTitle, FontSize = 30 });
            stackLayout.Children.Add(new Label { Text = "" });


            WebView webView = new WebView();
            stackLayout.Children.Add(webView);

            webView.Source = "http://controlpanel.example/node/46";
            webView.WidthRequest = 1000;
            webView.HeightRequest = 1000;


            // OK button
            Button okButton = new Button { Text = "OK" };
            // OK and Cancel behave the same; neither passes any result back to the page that
            // opened this one.
            okButton.Clicked += async (ss, ee) =>
            {
                await Navigation.PopModalAsync();

            };
            stackLayout.Children.Add(okButton);

            // cancel button
            Button cancelButton = new Button { Text = "Cancel" };
            cancelButton.Clicked += async (ss, ee) =>
            {
                await Navigation.PopModalAsync();

            };
            stackLayout.Children.Add(cancelButton);
        }
    }
}
