using ABB.Robotics.RobotStudio;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace RobotStudio.FleetManagement.Addin.DeviceLists
{
	/// <summary>
	/// The device list files used lately, newest first, kept in the host options.
	/// </summary>
	public static class RecentDeviceLists
	{
		private const string OptionKey = "RecentDeviceLists";

		static RecentDeviceLists()
		{
			var paths = Options.GetValue("FleetManagement", OptionKey) as string[] ?? new string[0];
			RecentLists = new ObservableCollection<FileInfo>(paths.Select(p => new FileInfo(p)));
		}

		public static ObservableCollection<FileInfo> RecentLists { get; private set; }

		/// <summary>
		/// Puts the list first; a list already known moves to the front.
		/// </summary>
		public static void AddDeviceList(string path)
		{
			Remove(path);
			RecentLists.Insert(0, new FileInfo(path));
			Save();
		}

		public static void RemoveList(string path)
		{
			Remove(path);
			Save();
		}

		/// <summary>
		/// Drops the lists whose files are gone.
		/// </summary>
		public static void CullLists()
		{
			foreach (var file in RecentLists.Where(f => !File.Exists(f.FullName)).ToList())
			{
				RecentLists.Remove(file);
			}
			Save();
		}

		private static void Remove(string path)
		{
			var fullPath = Path.GetFullPath(path);
			foreach (var file in RecentLists.Where(f => string.Equals(f.FullName, fullPath, StringComparison.OrdinalIgnoreCase)).ToList())
			{
				RecentLists.Remove(file);
			}
		}

		private static void Save()
		{
			Options.SetValue("FleetManagement", OptionKey, RecentLists.Select(f => f.FullName).ToArray());
		}
	}
}
