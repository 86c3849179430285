// A plain stand-in for the host SDK's discovery of robot controllers on the network. Robot
// controllers are devices and can't be had here, so a test or the example fills Controllers
// with the controllers "on the network" and Scan reports them.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio.Controllers
{
	/// <summary>
	/// Finds the controllers on the network.
	/// </summary>
	public static class NetworkScanner
	{
		/// <summary>
		/// The controllers on the network.
		/// </summary>
		public static List<ControllerInfo> Controllers { get; } = new List<ControllerInfo>();

		/// <summary>
		/// A copy of the controllers found on the network.
		/// </summary>
		public static ControllerInfo[] Scan()
		{
			return Controllers.ToArray();
		}
	}

	/// <summary>
	/// A controller found on the network.
	/// </summary>
	public class ControllerInfo
	{
		public ControllerInfo(string networkAddress, Guid systemId)
		{
			NetworkAddress = networkAddress;
			SystemId = systemId;
		}

		public string NetworkAddress { get; }

		public Guid SystemId { get; }
	}
}
