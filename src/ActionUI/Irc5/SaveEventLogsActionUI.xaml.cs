/*
 * Builds the settings UI for saving controller event logs: a root folder, a device file name
 * template, and two checkbox combos for log domains and message types. Each checkbox is a VmDomain
 * or VmType item that calls back into the UI when its IsChecked changes. The UI then applies
 * exclusivity rules between 'All', 'Common' and the other entries, and rewrites the
 * "EventLogDomains" or "MessageTypes" parameter as a comma-separated list. Validation checks for
 * blank parameters and a usable folder, and the extended check also shows dialogs to the user.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using ABBInternal.GUISupport;
    using RobotStudio.API.Internal;
    using RobotStudio.FleetManagement.Core;
    using RobotStudio.Services.RobApi;

    /// <summary>
    /// Interaction logic for SaveEventLogsActionUI.xaml
    /// </summary>
    public partial class SaveEventLogsActionUI : ActionUIBase
    {
        /// <summary>
        /// Re-entrancy guard: while a handler is unchecking other items, their own callbacks return
        /// at once instead of cascading further.
        /// </summary>
        private bool _updating = false;
        /// <summary>
        /// Index 0 must stay 'All' and index 1 'Common', because the handlers and the parameter
        /// builders address them by position.
        /// </summary>
        private List<VmDomain> _domains = new List<VmDomain>();
        private List<VmType> _types = new List<VmType>();

        public SaveEventLogsActionUI()
        {
            this.DefineParameter("EventLogsRootPath", System.IO.Path.Combine(AppConfiguration.UserProjectDirectory, "EventLogs_{Date}_{Time}"));
            this.DefineParameter("DeviceFileName", "{NetworkAddress}.log", true);

            // Each item is created with its checked state set directly, so none of them calls back
            // into this UI while the lists are still being filled.
            _domains.AddRange(new VmDomain[] {
                    new VmDomain(this, Resource.EventLogAll, RobEventLogDomain.All, true),
                    new VmDomain(this, Resource.EventLogCommon, RobEventLogDomain.Common, false),
                    new VmDomain(this, Resource.EventLogOperational, RobEventLogDomain.Operational, false),
                    new VmDomain(this, Resource.EventLogSystem, RobEventLogDomain.System, false),
                    new VmDomain(this, Resource.EventLogHardware, RobEventLogDomain.Hardware, false),
                    new VmDomain(this, Resource.EventLogProgram, RobEventLogDomain.Program, false),
                    new VmDomain(this, Resource.EventLogMotion, RobEventLogDomain.Motion, false),
                    new VmDomain(this, Resource.EventLogOperator, RobEventLogDomain.Operator, false),
                    new VmDomain(this, Resource.EventLogIO, RobEventLogDomain.IO, false),
                    new VmDomain(this, Resource.EventLogUser, RobEventLogDomain.User, false),
                    new VmDomain(this, Resource.EventLogInternal, RobEventLogDomain.Internal, false),
                    new VmDomain(this, Resource.EventLogProcess, RobEventLogDomain.Process, false),
                    new VmDomain(this, Resource.EventLogCFG, RobEventLogDomain.CFG, false),
                    new VmDomain(this, Resource.EventLogRAPID, RobEventLogDomain.RAPID, false),
                    });

            _types.AddRange(new VmType[] {
                    new VmType(this, Resource.EventLogAll, RobEventLogMessageType.All, true),
                    new VmType(this, Resource.EventLogInformation, RobEventLogMessageType.Information, false),
                    new VmType(this, Resource.EventLogWarning, RobEventLogMessageType.Warning, false),
                    new VmType(this, Resource.EventLogError, RobEventLogMessageType.Error, false),
                    });

            this.InitializeComponent();

            this._domainsCombo.DataContext = _domains;
            this._domainsCombo.SelectedIndex = 0; // Select the 'All' checkbox by default
            // "EventLogDomains" has no DefineParameter call, so this call is what first creates
            // it, from the initial 'All' state.
            this.UpdateDomainsParam();

            this._typesCombo.DataContext = _types;
            this._typesCombo.SelectedIndex = 0; // Select the 'All' checkbox by default
            this.UpdateTypesParam();

            // Unlike the read-file UI, this browse button gets no extra folder places.
            this._textBoxRootPath.AddFolderBrowseButton("EventLogsRootPath", null, AppConfiguration.UserProjectDirectory);
        }

        private void UpdateDomainsParam()
        {
            // When 'All' is checked, the fixed list "0,10,12" is written instead of the checked
            // items. Otherwise the checked domains' integer values are joined; if nothing is
            // checked the result is "", which later fails ValidateCore.
            this.Parameters["EventLogDomains"] = _domains[0].IsChecked ? "0,10,12" : String.Join(",", _domains.Where(d => d.IsChecked).Select(d => d.Domain));
        }

        private void UpdateTypesParam()
        {
            // Same pattern as the domains: a fixed "0,1,2" when 'All' is checked, otherwise the
            // checked types joined with commas.
            this.Parameters["MessageTypes"] = _types[0].IsChecked ? "0,1,2": String.Join(",", _types.Where(t => t.IsChecked).Select(t => t.Type));
        }

        public override bool ValidateCore(bool extended)
        {
            // This includes the computed "EventLogDomains" and "MessageTypes", so unchecking every
            // box in either combo makes the action invalid.
            if (this.Parameters.Any(kvp => String.IsNullOrWhiteSpace(kvp.Value)))
            {
                return false;
            }

            // EventLogsRootPath can contain the time template KW
            var rootPath = TemplateFilter.ReplaceDateTimeStrings(this.Parameters["EventLogsRootPath"], DateTime.Now);
            var deviceFileName = this.Parameters["DeviceFileName"];

            // The extended check talks to the user through dialogs. The quiet check only tests the
            // directory, and it passes a different last argument to IsValidDirectory.
            if (extended)
            {
                // Show message for invalid chars
                if (!FileServices.IsValidDirectory(rootPath, false, true, true))
                {
                    ShellTaskDialog.ShowErrorMessage(Resource.TargetFolderInvalid);
                    return false;
                }
                // Show warning if exist
                if (Directory.Exists(rootPath) && ShellTaskDialog.ShowQuestionYesNo(string.Format(Resource.TargetDirectoryExists, rootPath)) == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
                // Check the file name
                if (!TemplateFilter.ContainsDeviceId(this.Parameters["DeviceFileName"]))
                {
                    // The message is prefixed with the file-name section's header text so the user
                    // can tell which field is wrong.
                    ShellTaskDialog.ShowErrorMessage(Header2.Header + " " + Resource.MustContainDeviceId);
                    return false;
                }
            }
            else
            {
                if (!FileServices.IsValidDirectory(rootPath, false, true, false))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only checking an item triggers rules; unchecking one just refreshes the parameter. For
        /// example, checking Motion while 'All' and 'Common' are checked unchecks both, leaving
        /// only Motion. Checking Common unchecks everything except Common, Internal and CFG.
        /// Checking Internal or CFG unchecks only 'All'.
        /// </summary>
        internal void OnDomainCheckedChanged(VmDomain item)
        {
            // Every IsChecked change made below calls back into this method; the guard turns those
            // calls into no-ops.
            if (_updating) return;
            _updating = true;
            if (item.IsChecked)
            {
                if (item.Domain == (int)RobEventLogDomain.All)
                {
                    // Uncheck all but 'All'
                    foreach (var other in _domains.Where(d => d.Domain != (int)RobEventLogDomain.All))
                    {
                        other.IsChecked = false;
                    }
                }
                else if (item.Domain == (int)RobEventLogDomain.Common)
                {
                    // Uncheck all but Common, Internal and CFG
                    foreach (var other in _domains.Where(d => d.Domain != (int)RobEventLogDomain.Common && d.Domain != (int)RobEventLogDomain.Internal && d.Domain != (int)RobEventLogDomain.CFG))
                    {
                        other.IsChecked = false;
                    }
                }
                else if (item.Domain == (int)RobEventLogDomain.Internal || item.Domain == (int)RobEventLogDomain.CFG)
                {
                    // Uncheck 'All'
                    _domains[0].IsChecked = false;
                }
                else
                {
                    // Uncheck 'All' and 'Common'
                    _domains[0].IsChecked = _domains[1].IsChecked = false;
                }
            }
            // The guard is cleared before the parameter update so that the update always runs once
            // per user change, after all cascaded changes are done.
            _updating = false;

            // Update param
            UpdateDomainsParam();
        }

        /// <summary>
        /// Mirrors the domain handler with one rule: 'All' excludes every specific type, and any
        /// specific type unchecks 'All'.
        /// </summary>
        internal void OnTypeCheckedChanged(VmType item)
        {
            if (_updating) return;
            _updating = true;
            if (item.IsChecked)
            {
                if (item.Type == (int)RobEventLogMessageType.All)
                {
                    // Uncheck all but 'All'
                    foreach (var other in _types.Where(t => t.Type != (int)RobEventLogMessageType.All))
                    {
                        other.IsChecked = false;
                    }
                }
                else
                {
                    // Uncheck 'All'
                    _types[0].IsChecked = false;
                }
            }
            _updating = false;

            // Update param
            UpdateTypesParam();
        }
    }

    /// <summary>
    /// Checkbox item for one log domain. The domain enum is stored as its int value, which is both
    /// compared in the handlers and written into the parameter list.
    /// </summary>
    class VmDomain : System.ComponentModel.INotifyPropertyChanged
    {
        private SaveEventLogsActionUI _ui;
        private bool _isChecked;

        public VmDomain(SaveEventLogsActionUI ui, string name, RobEventLogDomain domain, bool check)
        {
            this._ui = ui;
            this.Name = name;
            this.Domain = (int)domain;
            this._isChecked = check;
        }

        public string Name { get; private set; }

        public int Domain { get; private set; }

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                // Acting only on a real change keeps the callback from running when a binding
                // writes back the same value.
                if (value != this._isChecked)
                {
                    this._isChecked = value;
                    if (this.PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                    // The callback runs after PropertyChanged, so the checkbox already shows the
                    // new state when the UI applies its rules.
                    _ui.OnDomainCheckedChanged(this);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Checkbox item for one message type, built the same way as VmDomain but reporting to
    /// OnTypeCheckedChanged.
    /// </summary>
    class VmType : System.ComponentModel.INotifyPropertyChanged
    {
        private SaveEventLogsActionUI _ui;
        private bool _isChecked;

        public VmType(SaveEventLogsActionUI ui, string name, RobEventLogMessageType type, bool check)
        {
            this._ui = ui;
            this.Name = name;
            this.Type = (int)type;
            this._isChecked = check;
        }

        public string Name { get; private set; }

        public int Type { get; private set; }

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                if (value != this._isChecked)
                {
                    this._isChecked = value;
                    if (this.PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                    _ui.OnTypeCheckedChanged(this);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
