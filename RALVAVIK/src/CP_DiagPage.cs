/*
 * Builds simple diagnostic pages on the shared PageTemplate layout, with one constructor for each
 * kind of content: storage folder details plus the first room entry as JSON, a prebuilt text with
 * an exit button, a plain message, or a fixed test text. Each constructor appends labels below the
 * template's title. Each also wraps its work in a try/catch, so a failure shows as an error label
 * on the page instead of escaping the constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using RALVAVIK.Lib.FileSys;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace RALVAVIK
{
    public class CP_DiagPage : PageTemplate
    {
        public CP_DiagPage(String xPageTitle, RoomsPM spm) : base(xPageTitle)
        {
            try
            {
                String _myRootFolder = new ClsFileSys().RootFolder;
                ThisLayout.Children.Add(new Label { Text = $"Name: {Path.GetFileName(_myRootFolder)}" });
                ThisLayout.Children.Add(new Label { Text = $"Path: {Path.GetFullPath(_myRootFolder)}" });
                // ElementAt(0) throws when spm is empty; the catch below then shows that
                // exception's message in place of the JSON.
                ThisLayout.Children.Add(new Label { Text = $"{JsonConvert.SerializeObject(spm.ElementAt(0))}" });
            }
            catch (System.Exception err)
            {
                ThisLayout.Children.Add(new Label { Text = $"error: {err.Message}" });
            }

        }

        public CP_DiagPage(String xPageTitle, StringBuilder sb, RootPage xRootPage) : base(xPageTitle)
        {
            try
            {
                ThisLayout.Children.Add(new Label { Text = sb.ToString() });

                // Only iOS and Android get an exit button; on any other platform the page holds
                // just the text from sb.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        ThisLayout.Children.Add(new CmdExitButton(xRootPage));
                        break;
                    case Device.Android:
                        ThisLayout.Children.Add(new CmdExitButton(xRootPage));
                        break;
                }

            }
            catch (System.Exception err)
            {
                ThisLayout.Children.Add(new Label { Text = $"error: {err.Message}" });
            }
        }


        public CP_DiagPage(String xPageTitle, String msg) : base(xPageTitle)
        {
            try
            {


                ThisLayout.Children.Add(new Label { Text = msg });
            }
            catch (System.Exception err)
            {
                ThisLayout.Children.Add(new Label { Text = $"error: {err.Message}" });
            }
        }

        public CP_DiagPage(String xPageTitle) : base(xPageTitle)
        {
            try
            {


                ThisLayout.Children.Add(new Label { Text = "testing" });
            }
            catch (System.Exception err)
            {
                ThisLayout.Children.Add(new Label { Text = $"error: {err.Message}" });
            }
        }
    }
}
