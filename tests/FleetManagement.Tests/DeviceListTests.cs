/*
 * Round-trips devices through a device list file, and checks that a file in another format fails
 * to read with a serialization error.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using RobotStudio.FleetManagement.Core.DeviceProvider;
using Xunit;

namespace RobotStudio.FleetManagement.Tests
{
	public class DeviceListTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own empty temp file,
		/// which Dispose removes.
		/// </summary>
		private readonly string _path = Path.GetTempFileName();

		public void Dispose()
		{
			File.Delete(_path);
		}

		private static string Fields(DeviceInfo d)
		{
			return string.Join("|", d.NetworkAddress, d.ControllerName, d.SystemName, d.SerialNumber, d.ControllerId, d.Comments, d.Group);
		}

		[Fact]
		public void Write_ThenRead_GivesSameDevices()
		{
			// Unset fields in the second device and angle brackets in Comments must both survive
			// the round trip.
			var devices = new[]
			{
				new DeviceInfo { NetworkAddress = "192.168.125.1", ControllerName = "IRC5-A", SystemName = "Cell1", SerialNumber = "14-12345", ControllerId = "A1", Comments = "<line 1>", Group = "Welding" },
				new DeviceInfo { NetworkAddress = "10.0.0.7", SystemName = "Cell2" },
			};
			DeviceListFile.Write(_path, devices);
			Assert.Equal(devices.Select(Fields), DeviceListFile.Read(_path).Select(Fields));
		}

		[Fact]
		public void Read_UnreadableFile_Throws()
		{
			File.WriteAllText(_path, "not a device list");
			Assert.ThrowsAny<SerializationException>(() => DeviceListFile.Read(_path));
		}
	}
}
