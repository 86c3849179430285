/*
 * Puts two controllers in the shared NetworkScanner list and checks that a device address finds
 * the matching controller's system id.
 */
using System;
using ABB.Robotics.RobotStudio.Controllers;
using RobotStudio.FleetManagement.Core.DeviceProvider;
using RobotStudio.FleetManagement.Core.Irc5;
using Xunit;

namespace RobotStudio.FleetManagement.Tests
{
	public class NetscanHelperTests : IDisposable
	{
		private const string IdA = "6f9619ff-8b86-d011-b42d-00c04fc964ff";
		private const string IdB = "0a3e2b41-5c7d-4e8f-9a10-b2c3d4e5f607";

		/// <summary>
		/// Controllers is static, so Dispose clears it to keep these entries out of other tests.
		/// </summary>
		public NetscanHelperTests()
		{
			NetworkScanner.Controllers.Add(new ControllerInfo("192.168.125.1", new Guid(IdA)));
			NetworkScanner.Controllers.Add(new ControllerInfo("RobotHost ", new Guid(IdB)));
		}

		public void Dispose()
		{
			NetworkScanner.Controllers.Clear();
		}

		/// <summary>
		/// The address is matched with spaces trimmed on either side and case ignored, and an
		/// unknown address gives null.
		/// </summary>
		[Theory]
		[InlineData(" 192.168.125.1 ", IdA)]
		[InlineData("robothost", IdB)]
		[InlineData("192.168.125.2", null)]
		public void TryGetSystemId_FindsControllerAtDeviceAddress(string address, string expected)
		{
			Assert.Equal(expected, NetscanHelper.TryGetSystemId(new DeviceInfo { NetworkAddress = address }));
		}
	}
}
