/*
 * Editor for saving system information: it defines a templated root path and a device folder name,
 * adds a browse button for the path, and validates both. Quiet validation only checks for
 * non-blank values and a valid expanded directory. Extended validation also reports errors, asks
 * before reusing an existing folder, and requires a device identifier in the folder name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;
using RobotStudio.FleetManagement.Core;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
	[ExcludeFromCodeCoverage]
	public partial class SaveSISActionUI : ActionUIBase
	{
		private const string OptionKeySisDeviceFolderName = "SaveSIS.DeviceFolderName";

		public SaveSISActionUI()
		{
			DefineParameter("AssessmentRootPath", System.IO.Path.Combine(AppConfiguration.UserProjectDirectory, "Assessment_Data_{Date}_{Time}"), false);
			DefineParameter("DeviceFolderName", "{SerialNumber}", true);

			InitializeComponent();

			_textBoxRootPath.AddFolderBrowseButton("AssessmentRootPath", null, AppConfiguration.UserProjectDirectory);
		}

	    public override bool ValidateCore(bool extended)
	    {
			if (Parameters.Any(kvp => string.IsNullOrWhiteSpace(kvp.Value)))
				return false;

			// Tokens expand against the current clock, so the existence check looks at the path a
			// run started now would use.
			var path = TemplateFilter.ReplaceDateTimeStrings(Parameters["AssessmentRootPath"], System.DateTime.Now);
			var deviceFolder = Parameters["DeviceFolderName"];

			if (extended)
			{
				if (!FileServices.IsValidDirectory(path, false, true, true))
				{
					ShellTaskDialog.ShowErrorMessage(Resource.TargetFolderInvalid);
					return false;
				}
				// Answering No stops validation; Yes continues to the device-identifier check.
				if (System.IO.Directory.Exists(path) &&
					 ShellTaskDialog.ShowQuestionYesNo(string.Format(Resource.TargetDirectoryExists, path)) == DialogResult.No)
					return false;
				if (!TemplateFilter.ContainsDeviceId(Parameters["DeviceFolderName"]))
				{
					ShellTaskDialog.ShowErrorMessage(Header2.Header + " " + Resource.MustContainDeviceId);
					return false;
				}
			}
			else
			{
				if (!FileServices.IsValidDirectory(path, false, true, false))
					return false;
			}
			
			return true;
	    }
	}
}
