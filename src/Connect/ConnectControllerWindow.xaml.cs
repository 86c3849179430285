/*
 * Lets the user pick a device list, select devices from it and connect to their controllers.
 * VmConnectController holds the chosen list path, defaulting to the most recent list, and a
 * CanConnect flag that is updated from the selection. The Connect button and a double-click both
 * go through one Connect routine. It resolves each selected device's system id, connects to the
 * devices one after another, then closes the window. Column headers sort the list through
 * DeviceInfoSorter, which flips direction when the same column is clicked again.
 */
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Addin.DeviceLists;
using RobotStudio.FleetManagement.Addin.Jobs;
using RobotStudio.FleetManagement.Core.Communication;
using RobotStudio.FleetManagement.Core.Irc5;
using RobotStudio.Services.RobApi;
using RobotStudio.UI.Controller.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RobotStudio.FleetManagement.Addin.Connect
{
	public class VmConnectController : DeviceViewModelBase
	{
		public VmConnectController()
		{
			// Starts on the first entry of the recent lists, if any; otherwise the path stays
			// unset until the user picks a file.
			if (RecentDeviceLists.RecentLists.Any())
			{
				DeviceListPath = RecentDeviceLists.RecentLists.First().FullName;
			}
		}

		public void OnUpdateSelection(DeviceJobModel[] sel)
		{
			// Enabled only when at least one device is selected and every selected device has a
			// non-blank network address; if any one address is blank, the flag is false.
			CanConnect = sel.Length != 0 && sel.All(d => !string.IsNullOrWhiteSpace(d.DeviceInfo.NetworkAddress));
			Notify("CanConnect");
		}

		public bool CanConnect
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// Interaction logic for ConnectControllerWindow.xaml
	/// </summary>
	public partial class ConnectControllerWindow : System.Windows.Window
	{
		private bool _isConnecting;

		public ConnectControllerWindow()
		{
			// Set before InitializeComponent so the XAML bindings find the view model when they
			// are created. The initial sort then orders by the first column, ascending.
			DataContext = new VmConnectController();
			InitializeComponent();
			DeviceInfoSorter.SortColumn(_listView, 0);
		}

		private void DeviceListButton_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new ShellOpenFileDialog();
			dlg.InitialDirectory = AppConfiguration.GetLastUsedPath("xlsx", AppConfiguration.UserProjectDirectory);
			dlg.AddPlaces(new[] { AppConfiguration.UserProjectDirectory });
			dlg.SetFilter(Resource.DeviceListFilter);
			dlg.Title = Resource.SelectDeviceList;

			// Prefers the folder of the current device list over the last-used path. If the
			// context is null or the path is invalid, the default set above is kept.
			try
			{
				var ctx = DataContext as VmConnectController;
				if (!string.IsNullOrEmpty(ctx.DeviceListPath))
				{
					dlg.InitialDirectory = System.IO.Path.GetDirectoryName(ctx.DeviceListPath);
				}
			}
			catch
			{
				// no worries, use the default defined above
			}

			var res = dlg.ShowDialog();
			if (res != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// Records the file in the recent lists before updating the path, so it becomes the
			// default the next time the window opens.
			RecentDeviceLists.AddDeviceList(dlg.FileName);
			((VmConnectController)DataContext).DeviceListPath = dlg.FileName;
		}

		private void Connect_Click(object sender, RoutedEventArgs e)
		{
			Connect();
		}

		private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			Connect();
		}

		/// <summary>
		/// The flag stops a second run when the button and a double-click fire together. Devices
		/// are connected strictly in sequence, each awaited. Failures are logged inside Connect(d),
		/// so one bad device does not stop the rest.
		/// </summary>
		private async void Connect()
		{
			if (_isConnecting) return;
			_isConnecting = true;

			Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
			foreach (var d in GetSelection())
			{
				await Connect(d);
			}
			Mouse.OverrideCursor = null;
			Close();
		}

		private async Task Connect(DeviceJobModel d)
		{
			try
			{
				var devInfo = d.DeviceInfo;
				// An empty id means the device could not be resolved; an error naming its address
				// is logged and the device is skipped.
				var id = NetscanHelper.TryGetSystemId(devInfo);
				if (string.IsNullOrEmpty(id))
				{
					Logger.AddMessage(new LogMessage(
						string.Format(Resource.CouldNotFindController, devInfo.NetworkAddress),
						ABB.Robotics.RobotStudio.LogMessageSeverity.Error)
					);
					return;
				}
				await ConnectController.TryConnect(new Guid(id));
			}
			catch (Exception ex)
			{
				ApplicationLogger.LogException(ex);
			}
		}

		/// <summary>
		/// Closes this window and runs the launch command, then opens the device list window for
		/// the current path; nothing opens if that file no longer exists.
		/// </summary>
		private void ManageDeviceLists_Click(object sender, RoutedEventArgs e)
		{
			Close();
			CommandBarButton.FromID("FleetManagement.Launch").Execute();
			OpenDeviceListWindow();
		}

		private void OpenDeviceListWindow()
		{
			var ctx = (VmConnectController)DataContext;
			string path = ctx.DeviceListPath;
			if (!File.Exists(path)) return;
			try
			{
				DeviceListWindow.Open(path);
			}
			catch (Exception ex)
			{
				ApplicationLogger.LogException(ex);
				// If a list fails to open, the exception is logged and the recent lists are
				// culled.
				RecentDeviceLists.CullLists();
			}
		}

		private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			((VmConnectController)DataContext).OnUpdateSelection(GetSelection());
		}

		private DeviceJobModel[] GetSelection()
		{
			return _listView.SelectedItems.OfType<DeviceJobModel>().ToArray();
		}

		private void ColumnHeader_Click(object sender, RoutedEventArgs e)
		{
			// OriginalSource may be an element that is not a header, in which case the click is
			// ignored. Handled reports whether sorting succeeded.
			var column = (e.OriginalSource as GridViewColumnHeader)?.Column;
			if (column == null) return;
			e.Handled = DeviceInfoSorter.SortColumn(_listView, column);
		}

		/// <summary>
		/// Compares rows by the sorted column: 0 network address, 1 controller name, 2 system name,
		/// 3 group, 4 comments. It uses natural order, or its reverse for descending.
		/// </summary>
		private class DeviceInfoSorter : IComparer
		{
			public int ColumnIndex { get; private set; }
			public ListSortDirection Direction { get; private set; }

			public DeviceInfoSorter(int columnIndex, ListSortDirection direction)
			{
				ColumnIndex = columnIndex;
				Direction = direction;
			}

			public int Compare(object x, object y)
			{
				try
				{
					string a, b;
					switch (ColumnIndex)
					{
						case 0:
							a = ((DeviceJobModel)x).DeviceInfo.NetworkAddress;
							b = ((DeviceJobModel)y).DeviceInfo.NetworkAddress;
							break;
						case 1:
							a = ((DeviceJobModel)x).DeviceInfo.ControllerName;
							b = ((DeviceJobModel)y).DeviceInfo.ControllerName;
							break;
						case 2:
							a = ((DeviceJobModel)x).DeviceInfo.SystemName;
							b = ((DeviceJobModel)y).DeviceInfo.SystemName;
							break;
						case 3:
							a = ((DeviceJobModel)x).DeviceInfo.Group;
							b = ((DeviceJobModel)y).DeviceInfo.Group;
							break;
						case 4:
							a = ((DeviceJobModel)x).DeviceInfo.Comments;
							b = ((DeviceJobModel)y).DeviceInfo.Comments;
							break;
						// Any other index, including -1 for a column not found in the view, makes
						// all rows compare equal. Any exception during comparison does the same.
						default:
							return 0;
					}

					return Direction == ListSortDirection.Ascending ?
						NaturalOrderSorter.Compare(a, b) : ReverseNaturalOrderSorter.Compare(a, b);
				}
				catch
				{
					return 0;
				}
			}

			/// <summary>
			/// Clicking the column that is already sorted flips its direction, and any other column
			/// starts ascending. For example, clicking column 1 twice sorts ascending, then
			/// descending. If the default view is not a ListCollectionView, this returns false.
			/// </summary>
			public static bool SortColumn(ListView listView, object column)
			{
				try
				{
					var view = (ListCollectionView)CollectionViewSource.GetDefaultView(listView.ItemsSource);
					var index = ((GridView)listView.View).Columns.IndexOf(column as GridViewColumn);

					var direction = ListSortDirection.Ascending;
					var sorter = view.CustomSort as DeviceInfoSorter;
					if (sorter != null && index == sorter.ColumnIndex)
					{
						direction = sorter.Direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
					}

					view.CustomSort = new DeviceInfoSorter(index, direction);

					return true;
				}
				catch
				{
					return false;
				}
			}

			/// <summary>
			/// Looks up the column by position; an index outside the column list returns false.
			/// </summary>
			public static bool SortColumn(ListView listView, int columnIndex)
			{
				try
				{
					return SortColumn(listView, ((GridView)listView.View).Columns[columnIndex]);
				}
				catch
				{
					return false;
				}
			}
		}
	}
}
