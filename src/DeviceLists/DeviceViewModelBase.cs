using ABB.Robotics.RobotStudio;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Addin.Jobs;
using RobotStudio.FleetManagement.Core.DeviceProvider;
using System;
using System.Collections.ObjectModel;

namespace RobotStudio.FleetManagement.Addin.DeviceLists
{
	/// <summary>
	/// A view model showing the devices of a device list file. Setting DeviceListPath loads the
	/// file; Devices stays the same collection and is refilled, so bound views stay attached.
	/// </summary>
	public abstract class DeviceViewModelBase : ViewModelBase
	{
		private string _deviceListPath;

		protected DeviceViewModelBase()
		{
			Devices = new ObservableCollection<DeviceJobModel>();
		}

		public ObservableCollection<DeviceJobModel> Devices { get; private set; }

		public string DeviceListPath
		{
			get
			{
				return _deviceListPath;
			}
			set
			{
				_deviceListPath = value;
				Notify("DeviceListPath");
				UpdateDeviceList();
			}
		}

		/// <summary>
		/// Reloads the devices from the file. A file that can't be read leaves Devices empty and
		/// is logged.
		/// </summary>
		public void UpdateDeviceList()
		{
			Devices.Clear();
			if (string.IsNullOrEmpty(_deviceListPath))
			{
				return;
			}
			try
			{
				foreach (var device in DeviceListFile.Read(_deviceListPath))
				{
					Devices.Add(new DeviceJobModel(device));
				}
			}
			catch (Exception)
			{
				Logger.AddMessage(new LogMessage(string.Format(Resource.CouldNotOpenFile, _deviceListPath), LogMessageSeverity.Error));
			}
		}
	}
}
