/*
 * Builds the settings panel for running an external program, holding its path, an argument
 * template and a timeout. A browse button fills the path from a file dialog. ValidateCore accepts
 * the settings only when the file exists and the timeout parses within range.
 */
using ABBInternal.GUISupport;
using DW = System.Windows.Forms;
using System.IO;
using System.Windows;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    /// <summary>
    /// Interaction logic for ExternalToolActionUI.xaml
    /// </summary>
    public partial class ExternalToolActionUI : ActionUIBase
    {
        public ExternalToolActionUI()
        {
            DefineParameter("ToolPath", "", false);
            DefineParameter("Arguments", "{SystemName}", true);
            DefineParameter("Timeout", "600", false);
            InitializeComponent();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ShellOpenFileDialog();
            dialog.SetFilter(Resource.ExternalToolFileFilter);
            dialog.MultiSelect = false;
            dialog.AddPlaces(AppConfiguration.UserProjectDirectory);
            var path = Parameters["ToolPath"];
            // The invalid-character check guards Path.GetFileName and Path.GetDirectoryName, which
            // can throw on such characters.
            if (!string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0)
            {
                dialog.DefaultFileName = Path.GetFileName(path);
                dialog.InitialDirectory = Path.GetDirectoryName(path);
            }
            if (dialog.ShowDialog() == DW.DialogResult.OK)
            {
                Parameters["ToolPath"] = dialog.FileName;
                // Clearing DataContext before restoring it makes the bindings read Parameters
                // again, since reassigning the same object would not refresh them.
                DataContext = null;
                DataContext = Parameters;
            }
        }

        public override bool ValidateCore(bool extended)
        {
            var p = Parameters["ToolPath"];
            if (string.IsNullOrEmpty(p) || !File.Exists(p))
            {
                return false;
            }
            // Timeout must be an integer from 0 to 999999, so "600" passes while "-1" or "1000000"
            // fail.
            if (!(int.TryParse(Parameters["Timeout"], out int x) && x >= 0 && x < 1000000))
            {
                return false;
            }
            return true;
        }
    }
}
