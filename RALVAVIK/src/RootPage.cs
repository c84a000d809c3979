/*
 * Builds the app's root master-detail page, with a MenuPage as the popover master and a
 * NavigationPage whose first page is the rooms page from a Mainz created with this page. On
 * Android, it fills the secondary toolbar with page-editing and control-adding commands, chosen by
 * the book type. Each command hands this page to PageActions or ControlPointAction. Set_homepage
 * rebuilds the rooms page from Mainz, makes it the navigation root and selects one room, either by
 * index or by the room currently shown.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using RALVAVIK;
using RALVAVIK.NSControlPoint;

namespace RALVAVIK
{
	public class RootPage : MasterDetailPage
	{
		Mainz _mainz;
		NavigationPage navigationPage;

		public RootPage()
		{
			_mainz = new Mainz(this);
			MenuPage menuPage = new MenuPage(this);
			navigationPage = new NavigationPage(_mainz.XroomsDP);

			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					// Only CanTitleOnlyType and StdBook get menu items; any other book type, and
					// iOS or other platforms, leave the toolbar empty.
					switch (_mainz.XroomsPM.XCtrlBook.XBookType)
					{
						case RALVAVIK.NSControlPoint.ControlBookTypeEnum.CanTitleOnlyType:
							// 可以修改此頁的文字標題者 (CanTitleOnlyType)
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Edit page title",
								Priority = 0,
								Command = new Command(async () =>
								{
									await PageActions.EditPageAsync(this, this);
								})
							});
							break;
						case RALVAVIK.NSControlPoint.ControlBookTypeEnum.StdBook:
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Edit page 2 title",
								Priority = 0,
								Command = new Command(async () =>
								{
									await PageActions.EditPageAsync(this, this);
								})
							});
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Add new page",
								Priority = 0,
								Command = new Command(async () =>
								{
									await PageActions.AddPageAsync(this, this);
								})
							});
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Delete page",
								Priority = 0,
								Command = new Command(async () =>
								{
									await PageActions.DeletePageAsync(this, this);
								})
							});
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Add toggle switch",
								Priority = 0,
								Command = new Command(async () =>
								{
									await ControlPointAction.AddToggleSwitchAsync(this);
								})
							});
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Add scene switch",
								Priority = 0,
								Command = new Command(async () =>
								{
									await ControlPointAction.AddSceneSwitchAsync(this);
								})
							});
							ToolbarItems.Add(new ToolbarItem
							{
								Order = ToolbarItemOrder.Secondary,
								Text = "Add dimmer slide",
								Priority = 0,
								Command = new Command(async () =>
								{
									await ControlPointAction.AddDimmerSlideAsync(this);
								})
							});
							break;
					}
					break;
				case Device.iOS:
					break;
				default:
					break;
			}

			Master = menuPage;
			Detail = navigationPage;
			// Popover makes the menu overlay the detail page when it is opened.
			MasterBehavior = MasterBehavior.Popover;
		}

		public Mainz XMainz
		{
			get { return _mainz; }
		}

		public NavigationPage XNavigationPage
		{
			get { return navigationPage; }
		}

		public void Set_homepage()
		{
			try
			{
				// Expects the navigation's current page to be a RoomsDP that is showing a RoomDP.
				// If either cast fails, or anything else in the call throws, room 0 is selected
				// instead.
				RoomDP roomDP = (RoomDP)((RoomsDP)navigationPage.CurrentPage).CurrentPage;
				Set_homepage(roomDP.Indx);
			}
			catch
			{
				Set_homepage(0);
			}
		}

		public void Set_homepage(int room_idx)
		{
			RoomsDP roomsPage = _mainz.GenerateRoomsDP();
			Page exPage = navigationPage.Navigation.NavigationStack.First();
			// The new rooms page goes in below the old root, and everything above it is then
			// popped without animation, so it becomes the only page in the stack.
			navigationPage.Navigation.InsertPageBefore(roomsPage, exPage);
			navigationPage.PopToRootAsync(false);

			// room_idx must be below the count of Children, or ElementAt throws.
			roomsPage.CurrentPage = roomsPage.Children.ElementAt(room_idx);

		}
	}
}
