using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RobotStudio.FleetManagement.Core
{
	/// <summary>
	/// Rules for the tags in action parameters: device tags such as {SystemName}, the global tags
	/// {Date} and {Time}, and the controller roots that start a path on the controller.
	/// </summary>
	public static class TemplateFilter
	{
		/// <summary>
		/// The device tags whose value tells one device from another. {Comments} and {Group} are
		/// not among them, since several devices can share them.
		/// </summary>
		private static readonly string[] _deviceIdTags =
		{
			"{NetworkAddress}",
			"{ControllerName}",
			"{SystemName}",
			"{SerialNumber}",
			"{ControllerId}",
		};

		/// <summary>
		/// The starts of a controller path, as offered by the text box menu.
		/// </summary>
		private static readonly string[] _controllerRoots =
		{
			"ctrl:",
			"{ControllerRoot}",
			"{SystemHome}",
			"{ControllerTemp}",
		};

		private static readonly char[] _invalidFileNameChars = Path.GetInvalidFileNameChars();

		/// <summary>
		/// True when the text holds at least one tag naming a single device.
		/// </summary>
		public static bool ContainsDeviceId(string text)
		{
			return _deviceIdTags.Any(text.Contains);
		}

		/// <summary>
		/// Replaces {Date} with the date as yyyyMMdd and {Time} with the time as HHmmss, in the
		/// invariant culture, so the result is safe in a file name. Other text is unchanged.
		/// </summary>
		public static string ReplaceDateTimeStrings(string text, DateTime time)
		{
			return text
				.Replace("{Date}", time.ToString("yyyyMMdd", CultureInfo.InvariantCulture))
				.Replace("{Time}", time.ToString("HHmmss", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// True when the path starts with "ctrl:" or one of the controller root tags.
		/// </summary>
		public static bool IsControllerPath(string path)
		{
			return GetControllerRoot(path) != null;
		}

		/// <summary>
		/// True for a controller path whose remainder after the root is empty, a lone '/', or a '/'
		/// followed by one or more segments separated by '/', where no segment is empty or holds a
		/// character invalid in a file name. So "{SystemHome}", "ctrl:/" and "ctrl:/BACKUP/a" pass,
		/// while "{SystemHome}BACKUP", "ctrl://a" and "ctrl:/a/" fail.
		/// </summary>
		public static bool IsValidControllerPath(string path)
		{
			var root = GetControllerRoot(path);
			if (root == null)
			{
				return false;
			}
			var rest = path.Substring(root.Length);
			if (rest.Length == 0 || rest == "/")
			{
				return true;
			}
			return rest[0] == '/' && rest.Substring(1).Split('/')
				.All(segment => segment.Length > 0 && segment.IndexOfAny(_invalidFileNameChars) < 0);
		}

		/// <summary>
		/// The controller root the path starts with, or null when it starts with none.
		/// </summary>
		private static string GetControllerRoot(string path)
		{
			return _controllerRoots.FirstOrDefault(root => path.StartsWith(root, StringComparison.Ordinal));
		}
	}
}
