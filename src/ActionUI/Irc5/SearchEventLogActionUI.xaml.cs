/*
 * Defines a search over the controller event log with a domain, a day count and a message number
 * range. The domain list comes from the names of RobEventLogDomain. The severity level is not
 * bound as a parameter; it is kept as the combo's index, stored on save and restored on load.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;
    using RobotStudio.API.Internal;
    using RobotStudio.Services.RobApi;

    /// <summary>
    /// Interaction logic for SearchEventLogActionUI.xaml
    /// </summary>
    public partial class SearchEventLogActionUI : ActionUIBase
    {
        public SearchEventLogActionUI()
        {
            string[] domainNames = Enum.GetNames(typeof(RobEventLogDomain));
            // Names are used as strings, so the "Domain" default "Common" has to match one of
            // these enum names exactly.
            this.Domains = new List<string>(domainNames);

            this.DefineParameter("Domain", "Common");
            this.DefineParameter("Days", "");
            this.DefineParameter("MinNumber", "");
            this.DefineParameter("MaxNumber", "");

            this.InitializeComponent();
        }

        public List<string> Domains { get; private set; }

        public override Dictionary<string, string> GetActionParameters()
        {
            // Set Level based on the selected level in UI
            this.Parameters["Level"] = this._typeCombo.SelectedIndex.ToString();
            return base.GetActionParameters();
        }

        public override void SetActionParameters(Dictionary<string, string> dict)
        {
            base.SetActionParameters(dict);

            // Select the correct combo index based on the level defined in the saved parameters.
            string levelStr;
            int levelInt;
            // A missing or non-numeric "Level" leaves the current combo selection unchanged.
            if (dict.TryGetValue("Level", out levelStr) && Int32.TryParse(levelStr, out levelInt))
            {
                this._typeCombo.SelectedIndex = levelInt;
            }
        }
    }
}
