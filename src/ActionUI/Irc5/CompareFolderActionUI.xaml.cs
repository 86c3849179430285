/*
 * Builds the settings panel for comparing two folders, each given as a root path plus a folder
 * name template, along with five ignore options for the comparison. The constructor loads the
 * ignore flags from the shared RobotStudio options under the CompareMainControl prefix and
 * registers them as action parameters. Setting a flag property updates its backing field, the
 * shared option and the parameter dictionary, and raises PropertyChanged for bindings.
 * ValidateCore rejects blank parameters and then runs the same path and name checks on both folder
 * pairs, stopping at the first failure.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using RobotStudio.FleetManagement.Core;
using RobotStudio.API.Internal;
using DW = System.Windows.Forms;
using System.IO;
using ABBInternal.GUISupport;
using System.Linq;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    /// <summary>
    /// Interaction logic for CompareFolderActionUI.xaml
    /// </summary>
    public partial class CompareFolderActionUI : ActionUIBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the ignore flags; they are written through the property setters so
        /// the option store and parameters stay in step.
        /// </summary>
        private bool _ignoreComments;
        private bool _ignorePersVariables;
        private bool _ignoreCase;
        private bool _ignoreWhiteSpace;
        private bool _ignoreBackInfo;

        public CompareFolderActionUI()
        {
            // Both folder pairs start from the same templated default, and {Date} and {Time} are
            // expanded only during validation.
            var defaultRootPath = Path.Combine(AppConfiguration.GetDocumentFolder(FolderType.Documents, false), "Backup_{Date}_{Time}");
            DefineParameter("CompareFolderRootPath1", defaultRootPath, false);
            DefineParameter("CompareFolderName1", "{SystemName}", true);
            DefineParameter("CompareFolderRootPath2", defaultRootPath, false);
            DefineParameter("CompareFolderName2", "{SystemName}", true);
            InitializeComponent();
            _textBoxRootPath_1.AddFolderBrowseButton("CompareFolderRootPath1", Resource.SelectBackupPath,
                AppConfiguration.UserProjectDirectory,
                AppConfiguration.GetDocumentFolder(FolderType.Documents, false));
            _textBoxRootPath_2.AddFolderBrowseButton("CompareFolderRootPath2", Resource.SelectBackupPath, 
                AppConfiguration.UserProjectDirectory,
                AppConfiguration.GetDocumentFolder(FolderType.Documents, false));

            // The unboxing cast requires each stored option to be a bool. Assigning through the
            // property also writes the value back to the options and into Parameters, and the
            // values read here become the defaults registered below.
            IgnoreComments = (bool)ABB.Robotics.RobotStudio.Options.GetValue("RobotStudio", "CompareMainControl." + nameof(IgnoreComments));
            IgnorePersVariables = (bool)ABB.Robotics.RobotStudio.Options.GetValue("RobotStudio", "CompareMainControl." + nameof(IgnorePersVariables));
            IgnoreCase = (bool)ABB.Robotics.RobotStudio.Options.GetValue("RobotStudio", "CompareMainControl." + nameof(IgnoreCase));
            IgnoreWhiteSpace = (bool)ABB.Robotics.RobotStudio.Options.GetValue("RobotStudio", "CompareMainControl." + nameof(IgnoreWhiteSpace));
            IgnoreBackInfo = (bool)ABB.Robotics.RobotStudio.Options.GetValue("RobotStudio", "CompareMainControl." + nameof(IgnoreBackInfo));

            DefineParameter("IgnoreComments", IgnoreComments.ToString(), false);
            DefineParameter("IgnorePersVariables", IgnorePersVariables.ToString(), false);
            DefineParameter("IgnoreCase", IgnoreCase.ToString(), false);
            DefineParameter("IgnoreWhiteSpace", IgnoreWhiteSpace.ToString(), false);
            DefineParameter("IgnoreBackInfo", IgnoreBackInfo.ToString(), false);

            // Parameters is set again with the same strings, "True" or "False" from bool.ToString,
            // so the dictionary matches the loaded options.
            Parameters["IgnoreComments"] = IgnoreComments.ToString();
            Parameters["IgnorePersVariables"] = IgnorePersVariables.ToString();
            Parameters["IgnoreCase"] = IgnoreCase.ToString();
            Parameters["IgnoreWhiteSpace"] = IgnoreWhiteSpace.ToString();
            Parameters["IgnoreBackInfo"] = IgnoreBackInfo.ToString();
        }

        /// <summary>
        /// Setting a flag stores it, notifies bindings, saves it to the option
        /// CompareMainControl.IgnoreComments and sets Parameters["IgnoreComments"] to "True" or
        /// "False"; the sibling properties follow the same pattern under their own names.
        /// </summary>
        public bool IgnoreComments
        {
            get { return _ignoreComments; }
            set { _ignoreComments = value; RaisePropertyChanged(); SetValue(value); SetParameters(value); }
        }

        public bool IgnorePersVariables
        {
            get { return _ignorePersVariables; }
            set { _ignorePersVariables = value; RaisePropertyChanged(); SetValue(value); SetParameters(value); }
        }

        public bool IgnoreCase
        {
            get { return _ignoreCase; }
            set { _ignoreCase = value; RaisePropertyChanged(); SetValue(value); SetParameters(value); }
        }

        public bool IgnoreWhiteSpace
        {
            get { return _ignoreWhiteSpace; }
            set { _ignoreWhiteSpace = value; RaisePropertyChanged(); SetValue(value); SetParameters(value); }
        }

        public bool IgnoreBackInfo
        {
            get { return _ignoreBackInfo; }
            set { _ignoreBackInfo = value; RaisePropertyChanged(); SetValue(value); SetParameters(value); }
        }

        /// <summary>
        /// Both pairs are checked in order and the method returns at the first failure, so in
        /// extended mode at most one error dialog appears per call.
        /// </summary>
        public override bool ValidateCore(bool extended)
        {
            var dict = Parameters;
            if (dict.Any(kvp => string.IsNullOrWhiteSpace(kvp.Value)))
            {
                return false;
            }

            var rootPath = TemplateFilter.ReplaceDateTimeStrings(dict["CompareFolderRootPath1"], DateTime.Now);
            var backupName = dict["CompareFolderName1"];
            // Header1_2 is passed so an error message names the section for the first folder.
            if (!ValidatePath(extended, rootPath, backupName, Header1_2))
            {
                return false;
            }

            rootPath = TemplateFilter.ReplaceDateTimeStrings(dict["CompareFolderRootPath2"], DateTime.Now);
            backupName = dict["CompareFolderName2"];
            if (!ValidatePath(extended, rootPath, backupName, Header2_2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extended mode shows a dialog for each failure and requires the name to contain a device
        /// placeholder. Plain mode makes only a silent directory check with the three-argument
        /// overload.
        /// </summary>
        private bool ValidatePath(bool extended, string rootPath, string backupName, HeaderedContentControl control)
        {
            if (extended)
            {
                if (!FileServices.IsValidDirectory(rootPath, false, true, true))
                {
                    ShellTaskDialog.ShowErrorMessage(Resource.TargetFolderInvalid);
                    return false;
                }
                if (!TemplateFilter.ContainsDeviceId(backupName))
                {
                    ShellTaskDialog.ShowErrorMessage($"{control.Header} {Resource.MustContainDeviceId}");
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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, and the null-conditional invoke
        /// skips the call when nothing is subscribed.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// When called from a setter, CallerMemberName makes the key the property name, so
        /// IgnoreCase gives the option CompareMainControl.IgnoreCase.
        /// </summary>
        private void SetValue(bool value, [CallerMemberName]string property = "")
        {
            ABB.Robotics.RobotStudio.Options.SetValue("RobotStudio", "CompareMainControl." + property, value);
        }

        /// <summary>
        /// As with SetValue, the parameter key is the calling property's name, so the property
        /// names and the parameter names defined in the constructor must match.
        /// </summary>
        private void SetParameters(bool value, [CallerMemberName]string property = "")
        {
            Parameters[property] = value.ToString();
        }
    }
}
