using ABB.Robotics.RobotStudio.Environment;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Addin.Jobs;
using RobotStudio.FleetManagement.Core.DeviceProvider;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RobotStudio.FleetManagement.Addin.DeviceLists
{
	/// <summary>
	/// Document window that shows the devices of a device list in an editable grid, with a Save
	/// button that writes the file back.
	/// </summary>
	class DeviceListWindow : DocumentWindow
	{
		private readonly string _path;
		private readonly BindingList<DeviceInfo> _devices;

		private DeviceListWindow(string path)
		{
			_path = path;
			// A file that can't be read throws here, before the window opens.
			_devices = new BindingList<DeviceInfo>(DeviceListFile.Read(path).ToList());

			var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = _devices, AllowUserToAddRows = true };
			var save = new Button { Dock = DockStyle.Top, Text = "Save" };
			save.Click += (s, e) => Save();
			var panel = new Panel();
			panel.Controls.Add(grid);
			panel.Controls.Add(save);
			Control = panel;
			Caption = Path.GetFileName(path);
		}

		public static void Open(string path)
		{
			UIEnvironment.Windows.Add(new DeviceListWindow(path));
		}

		/// <summary>
		/// Writes the file, then lets the open job windows reload it.
		/// </summary>
		private void Save()
		{
			try
			{
				DeviceListFile.Write(_path, _devices);
			}
			catch (Exception)
			{
				ShellTaskDialog.ShowErrorMessage(string.Format(Resource.FailedToSaveFile, _path));
				return;
			}
			foreach (var window in UIEnvironment.Windows.OfType<JobWindow>())
			{
				window.OnDeviceListUpdated(_path);
			}
		}
	}
}
