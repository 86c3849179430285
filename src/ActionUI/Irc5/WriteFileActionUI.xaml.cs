/*
 * Sets up a write-file action with a source file path, a target directory and an "Overwrite" flag
 * that starts as "True". The source path has both folder and file browse buttons. A separate
 * button opens a module-file dialog that starts from the current path and writes the chosen file
 * back into the parameters.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System.IO;
    using System.Windows;
    using ABBInternal.GUISupport;
    using RobotStudio.FleetManagement.Addin.ActionUI;

    /// <summary>
    /// Interaction logic for WriteFileActionUI.xaml
    /// </summary>
    public partial class WriteFileActionUI : ActionUIBase
    {
        public WriteFileActionUI()
        {
            this.DefineParameter("SourceFilePath", "");
            this.DefineParameter("TargetDirectory", "");
            this.DefineParameter("Overwrite", "True");
            this.InitializeComponent();
            this._textBoxSourceFilePath.AddFolderBrowseButton("SourceFilePath", null);
            this._textBoxSourceFilePath.AddFileBrowseButton("SourceFilePath", null);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ShellOpenFileDialog();
            dialog.SetFilter(Resource.ModuleFileFilter);
            dialog.MultiSelect = false;
            dialog.AddPlaces(new string[] { AppConfiguration.UserProjectDirectory });
            var path = this.Parameters["SourceFilePath"];
            // The current path is used to pre-fill the dialog only when it is non-empty and free
            // of invalid path characters, which GetFileName and GetDirectoryName can reject.
            if (!string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0)
            {
                dialog.DefaultFileName = Path.GetFileName(path);
                dialog.InitialDirectory = Path.GetDirectoryName(path);
            }
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Parameters["SourceFilePath"] = dialog.FileName;
                // DataContext is reset to null and back, so the bindings re-read Parameters and
                // the text box shows the newly chosen path.
                this.DataContext = null;
                this.DataContext = this.Parameters;
            }
        }
    }
}
