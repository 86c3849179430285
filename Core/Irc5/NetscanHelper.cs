using System;
using System.Linq;
using ABB.Robotics.RobotStudio.Controllers;
using RobotStudio.FleetManagement.Core.DeviceProvider;

namespace RobotStudio.FleetManagement.Core.Irc5
{
	/// <summary>
	/// Looks up devices among the controllers found on the network.
	/// </summary>
	public static class NetscanHelper
	{
		/// <summary>
		/// Scans the network and returns the system id of the controller at the device's network
		/// address, or null when none is there. Addresses are compared trimmed and ignoring case.
		/// </summary>
		public static string TryGetSystemId(DeviceInfo device)
		{
			var address = device.NetworkAddress.Trim();
			var controller = NetworkScanner.Scan().FirstOrDefault(c =>
				string.Equals(c.NetworkAddress.Trim(), address, StringComparison.OrdinalIgnoreCase));
			return controller?.SystemId.ToString();
		}
	}
}
