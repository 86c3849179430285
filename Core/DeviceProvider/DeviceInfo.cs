using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace RobotStudio.FleetManagement.Core.DeviceProvider
{
	/// <summary>
	/// One controller of a device list. The tags {NetworkAddress}, {ControllerName},
	/// {SystemName}, {SerialNumber}, {ControllerId}, {Comments} and {Group} stand for these values.
	/// </summary>
	[DataContract]
	public class DeviceInfo
	{
		[DataMember]
		public string NetworkAddress { get; set; }

		[DataMember]
		public string ControllerName { get; set; }

		[DataMember]
		public string SystemName { get; set; }

		[DataMember]
		public string SerialNumber { get; set; }

		[DataMember]
		public string ControllerId { get; set; }

		[DataMember]
		public string Comments { get; set; }

		[DataMember]
		public string Group { get; set; }
	}

	/// <summary>
	/// A device list file (*.dev): the DataContract XML of its devices. A file that can't be read
	/// throws.
	/// </summary>
	public static class DeviceListFile
	{
		private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(DeviceInfo[]));

		public static DeviceInfo[] Read(string path)
		{
			using (var stream = File.OpenRead(path))
			{
				return (DeviceInfo[])_serializer.ReadObject(stream);
			}
		}

		public static void Write(string path, IEnumerable<DeviceInfo> devices)
		{
			using (var stream = File.Create(path))
			{
				_serializer.WriteObject(stream, devices.ToArray());
			}
		}
	}
}
