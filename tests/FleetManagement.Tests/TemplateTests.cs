/*
 * Tests the template helpers, inside a per-test temp folder: expanding dates and times, telling
 * controller paths from local ones, validating controller paths, and finding the deepest existing
 * folder above a templated path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using RobotStudio.FleetManagement.Core;
using Xunit;

namespace RobotStudio.FleetManagement.Tests
{
	public class TemplateTests : IDisposable
	{
		private readonly string _root = Path.Combine(Path.GetTempPath(), "FleetManagementTests_" + Guid.NewGuid().ToString("N"));

		public TemplateTests()
		{
			// A real folder literally named "Backup_{Date}" shows that the lookup stops at the
			// first tag even when such a folder exists.
			Directory.CreateDirectory(Path.Combine(_root, "Documents", "Backup_{Date}"));
		}

		public void Dispose()
		{
			Directory.Delete(_root, true);
		}

		/// <summary>
		/// Only NetworkAddress, ControllerName, SystemName, SerialNumber and ControllerId count.
		/// Group, Comments, Date and Time alone do not, nor does a name without braces.
		/// </summary>
		[Theory]
		[InlineData("{NetworkAddress}", true)]
		[InlineData("Backup_{ControllerName}_{Date}", true)]
		[InlineData("{SystemName}", true)]
		[InlineData("{SerialNumber}.log", true)]
		[InlineData("{Group}_{ControllerId}", true)]
		[InlineData("{Comments}", false)]
		[InlineData("{Group}_{Date}_{Time}", false)]
		[InlineData("SystemName", false)]
		[InlineData("", false)]
		public void ContainsDeviceId_CountsOnlyTagsNamingOneDevice(string text, bool expected)
		{
			Assert.Equal(expected, TemplateFilter.ContainsDeviceId(text));
		}

		[Theory]
		[InlineData("")]
		[InlineData("th-TH")]
		public void ReplaceDateTimeStrings_ExpandsDateAndTimeInvariantly(string culture)
		{
			// th-TH defaults to the Buddhist calendar, so getting 20240307 proves the formatting
			// is invariant. The finally block restores the culture for later tests on this thread.
			var saved = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
			try
			{
				// Every {Date} becomes yyyyMMdd and every {Time} becomes HHmmss, so 9:05:02
				// becomes 090502. Other tags stay as written.
				var text = TemplateFilter.ReplaceDateTimeStrings("B_{Date}_{Time}/{Date}_{SystemName}", new DateTime(2024, 3, 7, 9, 5, 2));
				Assert.Equal("B_20240307_090502/20240307_{SystemName}", text);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		/// <summary>
		/// A root counts only at the start of the path: ctrl: or one of the three root tags.
		/// </summary>
		[Theory]
		[InlineData("ctrl:/BACKUP", true)]
		[InlineData("{ControllerRoot}/BACKUP", true)]
		[InlineData("{SystemHome}", true)]
		[InlineData("{ControllerTemp}/x", true)]
		[InlineData("/home/u/Backup_{Date}", false)]
		[InlineData("Backup/{ControllerRoot}", false)]
		[InlineData("{SystemName}/ctrl:", false)]
		public void IsControllerPath_RecognisesControllerRoots(string path, bool expected)
		{
			Assert.Equal(expected, TemplateFilter.IsControllerPath(path));
		}

		/// <summary>
		/// After the root there may be nothing, one slash, or slash-separated non-empty segments. A
		/// missing slash, double or trailing slashes and NUL characters fail.
		/// </summary>
		[Theory]
		[InlineData("ctrl:", true)]
		[InlineData("{SystemHome}", true)]
		[InlineData("ctrl:/BACKUP", true)]
		[InlineData("{ControllerRoot}/BACKUP/{SystemName}_20240307", true)]
		[InlineData("/home/u/BACKUP", false)]
		[InlineData("{ControllerRoot}BACKUP", false)]
		[InlineData("ctrl:/", true)]
		[InlineData("{ControllerTemp}//a", false)]
		[InlineData("{ControllerTemp}/a/", false)]
		[InlineData("{SystemHome}/a\0b", false)]
		public void IsValidControllerPath_ChecksRemainderAfterRoot(string path, bool expected)
		{
			Assert.Equal(expected, TemplateFilter.IsValidControllerPath(path));
		}

		[Theory]
		[InlineData("Documents/Backup_{Date}_{Time}", "Documents")]
		[InlineData("Documents/New/Deeper/{SystemName}", "Documents")]
		[InlineData("Documents", "Documents")]
		[InlineData("Documents/Backup_{Date}/x", "Documents")]
		public void GetFirstExistingParent_FindsDeepestFolderBeforeFirstTag(string text, string expected)
		{
			Assert.Equal(Path.Combine(_root, expected), TemplateHelper.GetFirstExistingParent(Path.Combine(_root, text)));
		}

		/// <summary>
		/// Null, empty, controller paths, a missing first folder and an invalid path character all
		/// give an empty string rather than throwing.
		/// </summary>
		[Theory]
		[InlineData(null)]
		[InlineData("")]
		[InlineData("{ControllerRoot}/BACKUP")]
		[InlineData("NoSuchFolder_7c1e/Backup_{Date}")]
		[InlineData("\0/Backup_{Date}")]
		public void GetFirstExistingParent_IsEmptyWithoutExistingParent(string text)
		{
			Assert.Equal("", TemplateHelper.GetFirstExistingParent(text));
		}
	}
}
