// Does the host's part, and no more: calls the add-in's start, opens a job window on the
// example device list and runs the host's main window (the host stand-in's).
using System;
using System.IO;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Environment;
using RobotStudio.FleetManagement.Addin;
using RobotStudio.FleetManagement.Addin.DeviceLists;
using RobotStudio.FleetManagement.Core.DeviceProvider;

namespace ExampleHost
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			// The example's controllers are "on the network", so Connect finds them.
			var deviceList = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cell.dev");
			foreach (var device in DeviceListFile.Read(deviceList))
			{
				NetworkScanner.Controllers.Add(new ControllerInfo(device.NetworkAddress, Guid.NewGuid()));
			}
			RecentDeviceLists.AddDeviceList(deviceList);

			FleetManagementAddin.AddinMain();
			CommandBarButton.FromID("FleetManagement.Launch").Execute();
			Application.Run(UIEnvironment.MainWindow);
		}
	}
}
