/*
 * Keeps one configuration object, stores it as indented JSON in a file under the local
 * application-data folder, and converts between that configuration and the room and control-point
 * objects the app displays. The constructor fixes the folder and file path and creates the folder.
 * ReadConfig and SaveConfig then load or write the file, returning 0 on success and -1 on any
 * failure. XGet_RoomsPM builds rooms from the loaded configuration's book, and XFrom_RoomsPM
 * rebuilds the book from rooms. XFrom_RoomsPM changes only memory, so SaveConfig must follow it to
 * persist the result.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Threading.Tasks;
using RALVAVIK.NSControlPoint;
using Xamarin.Forms;


namespace RALVAVIK.NSConfig
{
    // class for configuration storage, Must be a file
    public class ClsConfigStorage
    {
        /// <summary>
        /// Starts as a new ClsConfig. ReadConfig replaces it wholesale, and XFrom_RoomsPM replaces
        /// its book.
        /// </summary>
        private ClsConfig _config;

        public string RootFolder { get; }

        public string CurrentFolder { get; set; }
        public string Foldername { get; }

        /// <summary>
        /// Holds the full path, not just the name, because the constructor combines the name with
        /// CurrentFolder.
        /// </summary>
        public string Filename { get; set; }

        public string[] Files
        {
            get
            {
                // Scans the folder on every read, and throws if the folder does not exist.
                return Directory.GetFiles(this.CurrentFolder);
            }
        }

        /// <summary>
        /// Multi-line text for diagnostics, listing the root and current folders, each file with
        /// its index, and the selected file path.
        /// </summary>
        public string Diag
        {
            get
            {
                StringBuilder xS = new StringBuilder();
                xS.AppendLine("root folder: ");
                xS.AppendLine(">>> " + this.RootFolder);
                xS.AppendLine("current folder: ");
                xS.AppendLine(">>> " + this.CurrentFolder);
                xS.AppendLine("files");
                if (this.Files.Length == 0)
                    xS.AppendLine(">>> no file");
                else
                {
                    for (int i = 0; i < this.Files.Length; i++)
                    {
                        xS.AppendLine(">>> " + i.ToString() + " >>> " + this.Files.ElementAt(i));
                    }
                }
                xS.AppendLine("selected file: [" + this.Filename + "]");
                return xS.ToString();
            }
        }

        public ClsConfig XConfig
        {
            get { return this._config; }
        }

        // constructor
        public ClsConfigStorage(  string foldername,  string config_Filename)
        {
            _config = new ClsConfig();
            this.Foldername = foldername;
            this.RootFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // The configuration folder sits directly under the app's local data folder.
            this.CurrentFolder = System.IO.Path.Combine(this.RootFolder, Foldername );
            this.Filename = System.IO.Path.Combine(this.CurrentFolder, config_Filename);

            // A failure to create the folder is ignored here. Later reads and writes then fail and
            // report -1.
            try
            {
                if (Directory.Exists(this.CurrentFolder) == false)
                    Directory.CreateDirectory(this.CurrentFolder);
            }
            catch
            {
                // impossible create folder
            }


        }


        // remove an existing config file
        public int RemoveConfig()
        {
            // Returns 0 also when no file exists, and -1 only when the delete throws.
            int ret = 0;
            try
            {
                // delete previously selected config file
                if (File.Exists(this.Filename))
                    File.Delete(this.Filename);
            }
            catch
            {
                ret = -1;
            }
            return ret;

        }

        // save the content of Config
        public int SaveConfig()
        {
            int ret;
            string j;
            try
            {
                // delete previously selected config file
                if (File.Exists(this.Filename))
                {
                    // Deleting first and then appending leaves the file holding only this JSON. A
                    // failure after the delete leaves no file.
                    File.Delete(this.Filename);
                }

                // convert Config to json
                j = JsonConvert.SerializeObject(_config, Newtonsoft.Json.Formatting.Indented);
                File.AppendAllText(this.Filename, j);
                ret = 0;
            }
            catch
            {
                ret = -1;
            }
            return ret;

            
        }

        // read the content of config
        public int ReadConfig()
        {
            // Stays -1 when the file is missing, unreadable or not valid JSON for ClsConfig, and
            // _config then keeps its previous value.
            int ret = -1;

            try
            {
                using (FileStream fs = File.OpenRead(this.Filename))
                {
                    string j = File.ReadAllText(this.Filename);
                    // Replaces the whole configuration, so any XFrom_RoomsPM changes not yet saved
                    // are lost.
                    _config = JsonConvert.DeserializeObject<ClsConfig>(j);
                }
                ret = 0;
            }
            catch
            { }
            return ret;
        }

        // read the content of config
        public int XReadConfig()
        {
            // Returns the same result codes as ReadConfig.
            return ReadConfig();
        }


        /// <summary>
        /// Blocks the caller until the rooms are built.
        /// </summary>
        public RoomsPM XGet_RoomsPM( Mainz xMainz )
        {
            // it is necessary to use Task.Run because in ctor, there will be an exception
            return Task.Run(async () => await XGet_RoomsPM_Async(xMainz).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// Builds one room per page, in page order. The RoomsPM keeps a reference to the book it
        /// came from, and XFrom_RoomsPM reads the book title and type from it.
        /// </summary>
        public async Task<RoomsPM> XGet_RoomsPM_Async( Mainz xMainz )
        {
            var ctrlBook = _config.XBook;
            RoomsPM myRooms = new RoomsPM(xMainz, ctrlBook);

            // Any exception ends the build early, but the rooms and points added so far are still
            // returned.
            try
            {

                // each room
                for (int i = 0; i < ctrlBook.XPages.Count; i++)
                {
                    var ctrlPage = ctrlBook.XPages[i];
                    RoomPM myRoom = new RoomPM(myRooms, ctrlPage.XPageType, ctrlPage.XPageTitle);
                    myRooms.Add(myRoom);

                    // Standard pages accept toggle, scene and slider points, and grid pages accept
                    // only swipe push buttons. Other page types get no points, only their
                    // predefined page name.
                    if (ctrlPage.XPageType == PageTypeEnum.StdPage)
                    {
                        for (int j = 0; j < ctrlPage.XControlPoints.Count; j++)
                        {
                            var ctrlPoint = ctrlPage.XControlPoints[j];
                            switch (ctrlPoint.XType)
                            {
                                case ControlPoint_Types.ToggleSwitchType:
                                    myRoom.Add(new ToggleSwitchCell(ctrlPoint, myRoom));
                                    break;

                                case ControlPoint_Types.SceneSwitchType:
                                    myRoom.Add(new SceneSwitchCell(ctrlPoint, myRoom));
                                    break;

                                case ControlPoint_Types.SlideDimmerType:
                                    myRoom.Add(new SliderCell(ctrlPoint, myRoom));
                                    break;

                                default:
                                    // The alert goes to the main thread, which XGet_RoomsPM holds
                                    // until the build ends, so it is shown then and not awaited.
                                    // The point is skipped, with one alert per unsupported point.
                                    Device.BeginInvokeOnMainThread(() => xMainz.XrootPage.DisplayAlert("Alert!", "NSConfig.XGet_RoomsPM_Async error\n" + ctrlPoint.XType.ToString() + "has not yet implemented", "ok"));

                                    break;
                            }
                        }
                    }
                    else if (ctrlPage.XPageType == PageTypeEnum.GridViewPage)
                    {
                        for (int j = 0; j < ctrlPage.XControlPoints.Count; j++)
                        {
                            var ctrlPoint = ctrlPage.XControlPoints[j];

                            switch (ctrlPoint.XType)
                            {
                                case ControlPoint_Types.SwipePushButtonType:
                                    myRoom.Add(new SwipePushButton(ctrlPoint, myRoom));
                                    break;

                                default:
                                    // Handled as on the standard page: the point is skipped and an
                                    // alert is queued.
                                    Device.BeginInvokeOnMainThread(() => xMainz.XrootPage.DisplayAlert("Alert!", "NSConfig.XGet_RoomsPM_Async error\n" + ctrlPoint.XType.ToString() + "has not yet implemented", "ok"));

                                    break;
                            }
                        }
                    }
                    else
                    {
                        myRoom.PredefinePageName = ctrlPage.XDP_predefine;
                    }

                }
            }
            catch
            {

            }
            return myRooms;
        }


        public int XFrom_RoomsPM( RoomsPM spm )
        {
            // A fresh book replaces the old one, so anything not in the rooms is dropped,
            // including points skipped as unsupported when the rooms were built.
            ClsControlBook xBook1 = new ClsControlBook();
            xBook1.XBookTitle = spm.XCtrlBook.XBookTitle;
            xBook1.XBookType = spm.XCtrlBook.XBookType;

            for (int i = 0; i < spm.Count; i++)
            {
                // assign value
                RoomPM aRoom = spm[i];
                ClsControlPage xPage = new ClsControlPage();
                xPage.XPageTitle = aRoom.Title;
                xPage.XPageType = aRoom.PageType;
                // add it to the book list
                xBook1.XPages.Add(xPage);

                switch (aRoom.PageType)
                {
                    // Standard and grid pages share a case: both copy each cell's control point,
                    // in order.
                    case PageTypeEnum.StdPage:

                    case PageTypeEnum.GridViewPage:
                        // assign control points to each page
                        for (int j = 0; j < aRoom.Count; j++)
                        {
                            // add a control point to control page
                            xPage.XControlPoints.Add(aRoom[j].XControlPoint);
                        }
                        break;

                    // Predefined pages and any other page type keep only the page name.
                    case PageTypeEnum.PredefinePage:

                    default:
                        xPage.XDP_predefine = aRoom.PredefinePageName;
                        break;
                }

            }

            // save it
            _config.XBook = xBook1;

            // Returns 0 in every case.
            return 0;
        }
    }
}
