using System;
using System.IO;

namespace RobotStudio.FleetManagement.Core
{
	/// <summary>
	/// Path helpers for texts that may hold tags.
	/// </summary>
	public static class TemplateHelper
	{
		/// <summary>
		/// The deepest existing folder of the text cut at its first tag: the cut text itself when
		/// it is an existing folder, else its nearest existing parent. Returns an empty string for
		/// empty text, text with no existing parent and text with invalid path characters, so the
		/// result can start a folder or file dialog.
		/// </summary>
		public static string GetFirstExistingParent(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			var tagIndex = text.IndexOf('{');
			var path = tagIndex < 0 ? text : text.Substring(0, tagIndex);
			try
			{
				while (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
				{
					path = Path.GetDirectoryName(path);
				}
			}
			catch (ArgumentException)
			{
				return "";
			}
			return path ?? "";
		}
	}
}
