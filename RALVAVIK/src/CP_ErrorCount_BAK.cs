/*
 * Builds a page with two labels bound to the root page's error-count view model, showing total and
 * OK message counts.
 */
using System;
using Xamarin.Forms;
using RALVAVIK.Lib3.ViewModel;

namespace RALVAVIK
{
    public class CP_ErrorCount_BAK : PageTemplate
    {
        public CP_ErrorCount_BAK(RootPage xRootPage) : base("Error count")
        {

            var vmPage = xRootPage.XMainz.ErrorCount;
            try
            {
                var p1 = new Label { FontSize = 18 };
                p1.BindingContext = vmPage;
                // The string format wraps the bound value, so a TotalMsg of 5 displays as "Total
                // Msg: 5 ".
                p1.SetBinding(Label.TextProperty, "TotalMsg", BindingMode.Default, null, "Total Msg: {0} ");
                ThisLayout.Children.Add(p1);

                var p2 = new Label();
                p2.BindingContext = vmPage;
                p2.SetBinding(Label.TextProperty, "Total_OKMsg", BindingMode.Default, null, "Total OK Msg: {0} ");
                ThisLayout.Children.Add(p2);
            }
            catch (Exception ex)
            {

                // Any exception while building the labels is shown as a label instead, so the page
                // still opens.
                ThisLayout.Children.Add(new Label() { Text = "error: " + ex.Message });
            }
        }
    }
}
