/*
 * Editor for a backup action: it seeds three parameters with templated defaults, adds a
 * folder-browse button to the root-path box, and validates the values. Validation expands date and
 * time tokens in the root path, then checks controller-path syntax or, for local paths, directory
 * validity and a device identifier in the name. Extended mode also shows an error dialog for each
 * local-path failure.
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
	public partial class BackupActionUI : ActionUIBase
	{
		public BackupActionUI()
		{
			var documentsBackup = System.IO.Path.Combine(AppConfiguration.GetDocumentFolder(FolderType.MyDocuments, false), "Backup_{Date}_{Time}");
			DefineParameter("BackupRootPath", documentsBackup, false);
			DefineParameter("BackupName", "{SystemName}_{Date}", false);
			DefineParameter("Overwrite", "True", false);

			InitializeComponent();
			_textBoxRootPath.AddFolderBrowseButton("BackupRootPath", Resource.SelectBackupPath, AppConfiguration.UserProjectDirectory, AppConfiguration.GetDocumentFolder(FolderType.MyDocuments, false));
		}

	    public override bool ValidateCore(bool extended)
		{
			var parameters = Parameters;
			// Any blank parameter fails at once, with no dialog even in extended mode.
			if (parameters.Any(kvp => string.IsNullOrWhiteSpace(kvp.Value)))
				return false;

			var timeString = TemplateFilter.ReplaceDateTimeStrings(parameters["BackupRootPath"], System.DateTime.Now);
			var nameString = parameters["BackupName"];

			// Controller paths skip the check for a device identifier in the name.
			if (TemplateFilter.IsControllerPath(timeString))
			{
				if (!TemplateFilter.IsValidControllerPath(timeString))
					return false;
			}
			else
			{
				if (!FileServices.IsValidDirectory(timeString,false,true,extended))
				{
				    if (extended)
				    {
				        ShellTaskDialog.ShowErrorMessage(Resource.TargetFolderInvalid);
				    }
				    return false;
				}
				if (!TemplateFilter.ContainsDeviceId(nameString))
				{
				    if (extended)
				    {
				        ShellTaskDialog.ShowErrorMessage(Header2.Header + " " + Resource.MustContainDeviceId);
				    }
				    return false;
				}
			}
			return true;
		}
	}
}
