/*
 * Declares four Picker types whose item lists are fixed string tables: 32 R0 addresses, 16 Q1/Q2
 * addresses plus two R3 entries, two Q3 entries, and two predefined page names. Each constructor
 * only sets the caption and binds its own list, so a picked index maps straight to a position in
 * that list.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace RALVAVIK
{
    public class SwitchControl : Picker 
    {
        /// <summary>
        /// Each instance creates its own list, and R0.0 to R0.31 take indexes 0 to 31.
        /// </summary>
        private List<string> _addr = new List<string>()
        {
            "R0.0", "R0.1", "R0.2", "R0.3", "R0.4", "R0.5", "R0.6", "R0.7", 
            "R0.8", "R0.9", "R0.10", "R0.11", "R0.12", "R0.13", "R0.14", "R0.15", 
            "R0.16", "R0.17", "R0.18", "R0.19", "R0.20", "R0.21", "R0.22", "R0.23",
            "R0.24", "R0.25", "R0.26", "R0.27", "R0.28", "R0.29", "R0.30", "R0.31"
        };
        public SwitchControl(string xTitle)
        {
            Title = xTitle;
            ItemsSource = _addr;
        }

    }
    public class SwitchStatus : Picker
    {
        private List<string> _addr = new List<string>()
        {
            "Q1.0", "Q1.1", "Q1.2", "Q1.3", "Q1.4", "Q1.5", "Q1.6", "Q1.7",
            "Q2.0", "Q2.1", "Q2.2", "Q2.3", "Q2.4", "Q2.5", "Q2.6", "Q2.7",
            "R3.LDN", "R3.HDN" 
        };
        public SwitchStatus(string xTitle)
        {
            Title = xTitle;
            ItemsSource = _addr;
        }

    }
    public class DimmerControl : Picker
    {
        private List<string> _addr = new List<string>()
        {
            "Q3.HB", "Q3.LB" 
        };
        public DimmerControl(string xTitle)
        {
            Title = xTitle;
            ItemsSource = _addr;
        }
    }
    public class PredefinedPagePicker : Picker
    {
        private List<string> _pages = new List<string>()
        {
            "Demo Case", "Diagnostic"
        };
        public PredefinedPagePicker(string xTitle)
        {
            Title = xTitle;
            ItemsSource = _pages;
        }

    }
}
