/*
 * Reports the app's own version, scrapes the newest published version string from a web page, and
 * derives grid sizes and an orientation-change flag from the main display. FetchLastestVersion
 * awaits GetLastestVersion, stores its result, then asks ClsVersion.IsNewer to compare. Until that
 * call completes, LatestVersion and IsLatestNewer keep their constructor values.
 */
using System.Net.Http;
using Xamarin.Essentials;
using RALVAVIK.Lib.Tools;
using System;
using Newtonsoft.Json;

namespace RALVAVIK.NSInfo
{
    public class RALVAVIK_Info
    {
        private ClsVersion _current = new ClsVersion("1.0.8");
        /// <summary>
        /// Starts as Unknown, so the first read of OrientationChanged reports a change whenever the
        /// display gives a real orientation.
        /// </summary>
        private DisplayOrientation _displayOrientation = DisplayOrientation.Unknown;
        public RALVAVIK_Info()
        {
            CurrentVersion = _current.ToStr;
            LatestVersion = string.Empty;
            IsLatestNewer = default(bool?);
        }

        public async System.Threading.Tasks.Task<string> FetchLastestVersion()
        {
            LatestVersion = await GetLastestVersion();
            IsLatestNewer = _current.IsNewer(LatestVersion);
            return LatestVersion;
        }

        public string CurrentVersion { get; set; }
        public string LatestVersion { get; set; }
        public bool? IsLatestNewer { get; set; }

        public int Grid_rowCount
        {
            get
            {
                // Height is split into 220-unit rows, truncated, and one row is held back: a
                // height of 1000 gives 4 minus 1, so 3.
                return (int)(DeviceDisplay.MainDisplayInfo.Height / 220) - 1;
            }
        }
        public int Grid_colCount
        {
            get
            {
                // A width of 1200 gives 2.4, truncated to 2 columns.
                return (int)(DeviceDisplay.MainDisplayInfo.Width / 500);
            }
        }

        public bool OrientationChanged
        {
            // Reading this stores the current orientation, so each change is reported true once
            // and later reads return false until it changes again.
            get
            {
                if (_displayOrientation ==
                    DeviceDisplay.MainDisplayInfo.Orientation) return false;
                _displayOrientation =
                    DeviceDisplay.MainDisplayInfo.Orientation;
                return true;
            }
        }

        private static async System.Threading.Tasks.Task<string> GetLastestVersion()
        {
            string _ret = string.Empty;
            using (var client = new HttpClient())
            {
                string content = string.Empty;
                // Any download failure ends the method with an empty string, which
                // FetchLastestVersion then stores as LatestVersion.
                try {
                    content = await client.GetStringAsync("http://updates.example/node/46");
                }
                catch {
                    // no internet support;
                    // just return empty;
                    return _ret;
                }
                // Splitting on both CR and LF with empty entries removed accepts either line
                // ending and drops blank lines.
                string[] _lines =
                    content.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string _line in _lines)
                {
                    string c_checkStr = "RALVAVIK version";
                    int _start = _line.IndexOf(c_checkStr);
                    if (_start != -1)
                    {
                        // The +1 skips one separator after the marker, then the first
                        // space-delimited word is kept. For example, "RALVAVIK version 1.0.9 build 3"
                        // yields "1.0.9"; a line ending with the marker yields "".
                        string _t1 = _line.Substring(Math.Min(_start + c_checkStr.Length + 1, _line.Length)).Trim();
                        int _end = _t1.IndexOf(" ");
                        _ret = _end == -1 ? _t1 : _t1.Substring(0,_end);
                        // Only the first line containing the marker is used; with no such line the
                        // result stays empty.
                        break;
                    }
                }
            }
            return _ret;
        }
    }
}
