/*
 * Sets up a read-file action with a templated target file name and target directory, and a source
 * file path. It adds a folder browse button for the target directory with extra starting places.
 * Validation accepts only source paths on the controller's HOME or RAPID roots.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Interaction logic for ReadFileActionUI.xaml
    /// </summary>
    public partial class ReadFileActionUI : ActionUIBase
    {
        public ReadFileActionUI()
        {
            this.DefineParameter("TargetFile", "{FileName}.{SystemName}.{Extension}", true);
            // The default directory sits under the user's RobotStudio folder, with {Date} and
            // {Time} placeholders in the folder name.
            this.DefineParameter("TargetDirectory", Path.Combine(ABBInternal.GUISupport.AppConfiguration.UserRobotStudioDirectory, "Files_{Date}_{Time}"), false);
            this.DefineParameter("SourceFile", "", false);

            this.InitializeComponent();

            this._targetDirTextBox.AddFolderBrowseButton("TargetDirectory", null, ABBInternal.GUISupport.AppConfiguration.UserProjectDirectory, ABBInternal.GUISupport.AppConfiguration.GetDocumentFolder(ABBInternal.GUISupport.FolderType.Common, false));
        }

        public override bool ValidateCore(bool extended)
        {
            // Check that source file starts with "HOME/" or RAPID/, must be matched exactly irrespective of case.
            var file = this.Parameters["SourceFile"];
            // For example "rapid/Module1.mod" passes, but "/HOME/x.txt" and an empty string fail
            // because the prefix must be at the very start.
            if (!file.StartsWith("HOME/", StringComparison.OrdinalIgnoreCase) && !file.StartsWith("RAPID/", StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }
    }
}
