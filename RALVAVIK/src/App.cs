using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// The application: shared styles first, since pages read them while RootPage is built, then
    /// the root page.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            // Style of highlighted labels, e.g. the About page header.
            Resources = new ResourceDictionary
            {
                { "Style_hightlight", new Style(typeof(Label))
                    {
                        Setters =
                        {
                            new Setter { Property = Label.FontSizeProperty, Value = 20 },
                            new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                        }
                    }
                },
            };
            MainPage = new RootPage();
        }
    }
}
