/*
 * Editor for an update from a user authorization file: the path comes from a file dialog, the
 * password from a password box, and both are stored in Parameters. Extended validation opens the
 * file with the password, loads its users and groups, and warns if they lack administrator rights.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;
using ABBInternal.GUISupport;
using ABBInternal.UiUASAdmin;
using RobotStudio.API.Internal;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
	[ExcludeFromCodeCoverage]
	public partial class UpdateUasActionUI : ActionUIBase
	{
		private ShellOpenFileDialog _browseDialog;

		public UpdateUasActionUI()
		{
			DefineParameter("UasFilePath", "", false);
			// The password entry is written straight into Parameters and kept in step with the
			// password box by the PasswordChanged handler.
			Parameters["Secure_UasFilePassword"] = string.Empty;

			InitializeComponent();
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Built on the first click, then reused, so its filter and places are set once.
			if (_browseDialog == null)
			{
				_browseDialog = new ShellOpenFileDialog();
				_browseDialog.SetFilter(Resource.UasFileFilter);
				_browseDialog.MultiSelect = false;
				_browseDialog.AddPlaces(AppConfiguration.UserProjectDirectory);
			}

			var current = this.Parameters["UasFilePath"];
			// Only a non-empty path without invalid path characters preselects the dialog's file
			// name and folder.
			if (!string.IsNullOrEmpty(current) && current.IndexOfAny(Path.GetInvalidPathChars()) < 0)
			{
				_browseDialog.DefaultFileName = Path.GetFileName(current);
				_browseDialog.InitialDirectory = Path.GetDirectoryName(current);
			}
			if (_browseDialog.ShowDialog() == DialogResult.OK)
			{
				this.Parameters["UasFilePath"] = _browseDialog.FileName;
				this.RefreshBindings();
			}

		}

		private void UasFilePasswordPasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			Parameters["Secure_UasFilePassword"] = this.UasFilePasswordPasswordBox.Password;
		}

		public override bool ValidateCore(bool extended)
		{
			var filePath = Parameters["UasFilePath"];
			var password = Parameters["Secure_UasFilePassword"];

			// Quiet validation needs an existing file and a non-empty password but never opens the
			// file.
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || string.IsNullOrEmpty(password))
				return false;

			if (extended)
			{
				string usersFilePath;
				string groupsFilePath;

				if (!UasZipHelper.Load(filePath, password, out usersFilePath, out groupsFilePath))
				{
					ShellTaskDialog.ShowErrorMessage(Resource.UASInvalidFileOrPassword);
					return false;
				}
				var importer = new XmlImport();
				var users = importer.LoadUsers(usersFilePath, true);
				var groups = importer.LoadGroups(groupsFilePath, true);
				// Missing administrator rights is only a warning: answering Yes accepts the file.
				if (!UASValidator.CheckUASAdmin(users, groups))
				{
					if (ShellTaskDialog.ShowQuestionYesNo(Resource.UASNoUASPrivileges) == DialogResult.No)
						return false;
				}
			}
			return true;
		}

		public override bool CanReset()
		{
			if (base.CanReset())
				return true;
			// Reset is also offered whenever the password box holds text.
			return UasFilePasswordPasswordBox.SecurePassword.Length > 0;
		}

		public override void Reset()
		{
			base.Reset();
			UasFilePasswordPasswordBox.Password = "";
		}
	}
}
