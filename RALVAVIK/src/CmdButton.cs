/*
 * Builds the side-menu buttons and the modal pages that edit a room's control point. A
 * Cmd_showPage button pushes its page as a modal through the shared base method and then closes
 * the menu. CP_EditSwitch loads a control point's title and addresses into input views. Its OK
 * button checks them, writes them back, refreshes the view, saves the config, pops the modal and
 * resets the home page. CP_Select_image lists the image schemes, and each row's Select button
 * stores that scheme's key by the same steps. Both pages also offer a Cancel button that only pops
 * the modal.
 */
using System.Runtime.CompilerServices;
using System;
using System.Windows.Input;
using System.Net.Http;
using Xamarin.Forms;

namespace RALVAVIK
{
    /// <summary>
    /// Button that carries a fixed string from construction, so a shared click handler can tell
    /// which row was pressed.
    /// </summary>
    public class TagButton : Button
    {
        public string Tag { get; }

        public TagButton(string tag)
        { this.Tag = tag; }

    }

    /// <summary>
    /// Base of the side-menu command buttons: shows a page as a modal and closes the menu.
    /// </summary>
    public class CmdButton : Button
    {
        public CmdButton()
        { }

        /// <summary>
        /// The push is awaited before IsPresented is cleared, so the menu closes only after the
        /// modal push completes.
        /// </summary>
        public async System.Threading.Tasks.Task XDisplayPage(Page xPage, RootPage xRootPage)
        {
            await xRootPage.Navigation.PushModalAsync(xPage, true);
            xRootPage.IsPresented = false;
        }
    }

        public class Cmd_showPage : CmdButton
    {
        public Cmd_showPage(RootPage xRootPage, ContentPage xPage,
    string xButtonText)
        {
            this.Text = xButtonText;
            // The lambda captures xPage, so every click pushes the same page instance.
            this.Clicked += async (ss, ee) => { await XDisplayPage(xPage, xRootPage); };

        }
    }
    public class CP_EditSwitch : ContentPage
    {
        public CP_EditSwitch(Mainz xMainz, RALVAVIK.IRoomVW xView)
        {
            // Edits are written into this control point only after every input passes the checks
            // below.
            NSControlPoint.ClsControlPoint _cp = xView.XControlPoint;
            Entry _title = new Entry { Text = _cp.XTitle };
            SwitchControl _inputAddr = new SwitchControl("Enter control address") { SelectedItem = _cp.XSWAddr };
            SwitchStatus _outputAddr = new SwitchStatus("Enter status address") { SelectedItem = _cp.XStatusAddr };

            Button _okButton = new Button
            {
                Text = "OK",
            };
            _okButton.Clicked += async (ss, ee) =>
                {
                    bool _missingInput=false;
                    // A null title is emptied, so the next check marks it too. The message shows as
                    // the entry's placeholder, so a second OK press still finds the title blank.
                    if( _title.Text== null) { _title.Text = ""; _missingInput = true; }
                    if (_title.Text.Trim().Length == 0) { _title.Text = ""; _title.Placeholder = "Is Blank"; _missingInput = true; }

                    // Missing selections are reported in the picker's Title. Every check runs
                    // before the return, so one press flags all missing fields.
                    if (_inputAddr.SelectedItem == null) { _inputAddr.Title = "No switch selected"; _missingInput = true; }
                    if (_outputAddr.SelectedItem == null) { _outputAddr.Title = "No switch selectted"; _missingInput = true; }
                    if (_missingInput) return;
                    _cp.XTitle = _title.Text;
                    // The stored address is the selected item's ToString text.
                    _cp.XSWAddr = _inputAddr.SelectedItem.ToString();
                    _cp.XStatusAddr = _outputAddr.SelectedItem.ToString();

                    // The view is refreshed and the config is saved before the modal is popped, so
                    // the home page that Set_homepage shows reflects the new values.
                    xView.XControlPoint_updated();
                    await xMainz.XSave_RoomsPM_into_Config();
                    await Navigation.PopModalAsync();
                    xMainz.XrootPage.Set_homepage();
                    return;
                };

            this.Content = new StackLayout
            {
                Padding = 10,
                Children =
            {
                new Label
                {
                    Text = "Edit detail",
                    FontSize = 30,
                },
                new Label{ Text=""},
                new Label {Text="Control Address: "},
                _inputAddr,
                new Label {Text="Status Address: "},
                _outputAddr,
                new Label {Text="if no feedback status, select Q0.0", FontSize=11},
                new Label {Text=""},
                new Label {Text="Title" },
                _title,
                new Label{ Text=""},
                new Label{ Text=""},
                _okButton,
                new CmdCancelButton(xMainz.XrootPage)
            } //end of children
            }; //end of this.content
            
        }
    }
    
    public class CP_Select_image : ContentPage
    {
        public CP_Select_image(Mainz xMainz, IRoomVW xView)
        {
            TableSection _TS001 = new TableSection();
            _TS001.Add(new TextCell
            {
                Text = "Select a image",
            });

            TableView _TV = new TableView { Intent = TableIntent.Form };
            TableRoot _TR = new TableRoot("select image") { _TS001 };
            _TV.Root = _TR;
            this.Content = _TV;

            // Each entry's key names a scheme, and its value must hold at least two image sources,
            // read at index 0 and 1.
            foreach (var k1 in xMainz.XroomsPM.Image_dicts) {
                StackLayout _s1 = new StackLayout { Orientation=StackOrientation.Horizontal};
                _s1.Children.Add(
                    new Image {
                        Source = k1.Value[0],
                        HorizontalOptions = LayoutOptions.Start 
                    }
                );
                _s1.Children.Add(
                    new Image
                    {
                        Source = k1.Value[1],
                        HorizontalOptions = LayoutOptions.Start
                    }
                );
                _s1.Children.Add(new Label {
                    Text = k1.Key,
                    HorizontalOptions = LayoutOptions.Center});
                // The Tag keeps this row's key, so the shared-looking handler stores the scheme of
                // the row that was pressed.
                var tagButton1 = new TagButton(k1.Key)
                {
                    Text = "Select",
                    HorizontalOptions = LayoutOptions.EndAndExpand };
                _s1.Children.Add(tagButton1);

                tagButton1.Clicked += async (ss, ee) =>{
                    // The cast requires the edited view to be a SwipePushButton. Any other IRoomVW
                    // throws InvalidCastException when Select is pressed.
                    SwipePushButton _SwipePushButton = (SwipePushButton)xView;
                    _SwipePushButton.XControlPoint.XImage_scheme = tagButton1.Tag;
                    _SwipePushButton.XControlPoint_updated();

                    await xMainz.XSave_RoomsPM_into_Config();

                    await Navigation.PopModalAsync();
                    xMainz.XrootPage.Set_homepage();
                    return;
                };



                _TS001.Add(new ViewCell
                {
                    View = _s1
                });
            }
            // Cancel is added after the loop, so it sits below all image rows.
            _TS001.Add(new ViewCell
            {
                View = new CmdCancelButton(xMainz.XrootPage)
            }
            );
        }
    }
}
