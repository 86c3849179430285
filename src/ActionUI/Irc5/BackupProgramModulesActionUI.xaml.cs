/*
 * Builds the settings panel for a backup action and checks its values before use. The constructor
 * registers three parameters with defaults, loads the XAML, and attaches a folder picker to the
 * root path box that writes into the BackupRootPath parameter. ValidateCore rejects any blank
 * parameter, expands the date and time placeholders in the root path, and checks that the result
 * is a usable directory. In extended mode it also shows error dialogs and requires the backup name
 * to carry a device placeholder.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using ABB.Robotics.RobotStudio.Environment;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;
using RobotStudio.FleetManagement.Core;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    /// <summary>
    /// Interaction logic for BackupProgramModulesActionUI.xaml
    /// </summary>
    public partial class BackupProgramModulesActionUI : ActionUIBase
    {
        public BackupProgramModulesActionUI()
        {
            // The {Date} and {Time} placeholders stay literal here and are only expanded against
            // the current clock during validation.
            var defaultRootPath = System.IO.Path.Combine(AppConfiguration.GetDocumentFolder(FolderType.Documents, false), "Backup_{Date}_{Time}");
            DefineParameter("BackupRootPath", defaultRootPath, false);
            DefineParameter("BackupName", "{SystemName}_{Date}", true);
            DefineParameter("OnlyNormalTasks", "true", false);
            InitializeComponent();
            _textBoxRootPath.AddFolderBrowseButton("BackupRootPath", Resource.SelectBackupPath,
                AppConfiguration.UserProjectDirectory,
                AppConfiguration.GetDocumentFolder(FolderType.Documents, false));
        }

        public override bool ValidateCore(bool extended)
        {
            var dict = Parameters;
            if (dict.Any(kvp => string.IsNullOrWhiteSpace(kvp.Value)))
            {
                return false;
            }
            // Placeholders are filled from DateTime.Now just for this check, so the stored
            // parameter keeps its template form.
            var rootPath = TemplateFilter.ReplaceDateTimeStrings(dict["BackupRootPath"], DateTime.Now);
            var backupName = dict["BackupName"];
            if (extended)
            {
                if (!FileServices.IsValidDirectory(rootPath, false, true, true))
                {
                    ShellTaskDialog.ShowErrorMessage(Resource.TargetFolderInvalid);
                    return false;
                }
                if (!TemplateFilter.ContainsDeviceId(backupName))
                {
                    ShellTaskDialog.ShowErrorMessage($"{Header2.Header} {Resource.MustContainDeviceId}");
                    return false;
                }
            }
            else
            {
                if (!RobotStudio.API.Internal.FileServices.IsValidDirectory(rootPath, false, true))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
