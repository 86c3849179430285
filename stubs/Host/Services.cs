// Stand-in for the host program's SDK (its file services, robot controller services and
// controller commands), so the add-in can run outside the host.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Controllers;

namespace RobotStudio.API.Internal
{
	public static class FileServices
	{
		/// <summary>
		/// A usable directory name: rooted, with no invalid characters; with mustExist it must
		/// exist, and with checkParent its first existing parent must be a directory one can
		/// create folders in.
		/// </summary>
		public static bool IsValidDirectory(string path, bool mustExist, bool allowNetwork, bool checkParent)
		{
			if (!IsValidDirectory(path, mustExist, allowNetwork))
			{
				return false;
			}
			if (!checkParent)
			{
				return true;
			}
			var parent = path;
			while (parent != null && !Directory.Exists(parent))
			{
				parent = Path.GetDirectoryName(parent);
			}
			return parent != null && !new DirectoryInfo(parent).Attributes.HasFlag(FileAttributes.ReadOnly);
		}

		public static bool IsValidDirectory(string path, bool mustExist, bool allowNetwork)
		{
			if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(path))
			{
				return false;
			}
			if (!allowNetwork && path.StartsWith(@"\\"))
			{
				return false;
			}
			return !mustExist || Directory.Exists(path);
		}
	}
}

namespace RobotStudio.Services.RobApi
{
	public enum RobEventLogDomain
	{
		All = -1,
		Common = 0,
		Operational = 1,
		System = 2,
		Hardware = 3,
		Program = 4,
		Motion = 5,
		Operator = 6,
		IO = 7,
		User = 8,
		Internal = 10,
		Process = 11,
		CFG = 12,
		RAPID = 13,
	}

	public enum RobEventLogMessageType
	{
		All = -1,
		Information = 0,
		Warning = 1,
		Error = 2,
	}
}

namespace RobotStudio.UI.Controller
{
	public static class ControllerTime
	{
		/// <summary>
		/// The time zones a controller can be set to; here, this machine's.
		/// </summary>
		public static string[] GetTimeZoneNames()
		{
			return TimeZoneInfo.GetSystemTimeZones().Select(t => t.Id).ToArray();
		}
	}
}

namespace RobotStudio.UI.Controller.Commands
{
	public static class ConnectController
	{
		/// <summary>
		/// Connects the host to the controller with this system id, found on the network; the
		/// host's controller view is not part of this stand-in, so the outcome goes to the log.
		/// </summary>
		public static Task<bool> TryConnect(Guid systemId)
		{
			return Task.Run(() =>
			{
				var controller = NetworkScanner.Scan().FirstOrDefault(c => c.SystemId == systemId);
				Logger.AddMessage(controller != null ?
					new LogMessage("Connected to controller " + controller.NetworkAddress, LogMessageSeverity.Information) :
					new LogMessage("Could not connect to controller " + systemId, LogMessageSeverity.Error));
				return controller != null;
			});
		}
	}
}
