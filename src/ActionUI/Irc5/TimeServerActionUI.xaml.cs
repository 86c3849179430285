/*
 * Builds the settings panel for a time server action. It binds the server name to a parameter and
 * the time zone to a combo box whose choices come from ControllerTime. The time zone is not a
 * defined parameter; it is added when parameters are read and restored from the combo text when
 * they are set.
 */
using RobotStudio.FleetManagement.Core;
using RobotStudio.UI.Controller;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    /// <summary>
    /// Interaction logic for TimeServerActionUI.xaml
    /// </summary>
    public partial class TimeServerActionUI : ActionUIBase
    {
        public TimeServerActionUI()
        {
            DataContext = this;
            DefineParameter("TimeServer", "", false);
            InitializeComponent();
        }

        public string[] TimeZoneNames
        {
            get
            {
                return ControllerTime.GetTimeZoneNames();
            }
        }

        public string TimeServer
        {
            get { return Parameters["TimeServer"]; }
            set { Parameters["TimeServer"] = value; }
        }

        public override Dictionary<string, string> GetActionParameters()
        {
            var dict = base.GetActionParameters();
            // No selection gives an index of -1, which maps to an empty time zone.
            dict["TimeZone"] = _tzCombo.SelectedIndex >= 0 ? TimeZoneNames[_tzCombo.SelectedIndex] : "";
            return dict;
        }

        public override void SetActionParameters(Dictionary<string, string> dict)
        {
            base.SetActionParameters(dict);
            DataContext = null;
            DataContext = this;
            // The dictionary must contain a TimeZone key, or the indexer throws.
            _tzCombo.Text = dict["TimeZone"];
        }
    }
}
