/*
 * Lets the user pick one of four fixed read-data prefixes in a combo box and stores the choice as
 * the "Prefix" parameter, next to a free "DataUrl" parameter. The combo index and the position in
 * _prefixes are kept in step in both directions. When DEVICES is chosen, the URL text box is
 * swapped for the URL combo.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Interaction logic for ReadDataActionUI.xaml
    /// </summary>
    public partial class ReadDataActionUI : ActionUIBase
    {
        /// <summary>
        /// The order matters: the combo's SelectedIndex is used directly as an index into this
        /// list, and index 3 (DEVICES) switches the URL input.
        /// </summary>
        static List<string> _prefixes = new List<string> { "RAPID", "IOSYSTEM/IOSIGNALS", "CONFIG", "DEVICES" };

        public ReadDataActionUI()
        {
            this.DefineParameter("Prefix", _prefixes[0]);
            this.DefineParameter("DataUrl", "");
            this.InitializeComponent();

            var param = base.GetActionParameters();
            string prefix = param["Prefix"];
            // A stored prefix that is not in the list gives IndexOf -1, which leaves the combo
            // with no selection.
            _typeCombo.SelectedIndex = _prefixes.IndexOf(prefix);
        }

        public override Dictionary<string, string> GetActionParameters()
        {
            var param = base.GetActionParameters();
            // This overwrites whatever the base holds with the prefix for the current combo
            // position, so the combo is the source of truth when saving.
            param["Prefix"] = _prefixes[_typeCombo.SelectedIndex];
            return param;
        }

        private void _typeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            bool useTree = _typeCombo.SelectedIndex == 3;
            // The null checks cover the handler running before both URL controls have been
            // created.
            if (_urlTextBox != null)
            {
                _urlTextBox.Visibility = useTree ? Visibility.Hidden : Visibility.Visible;
            }
            if (_urlCombo != null)
            {
                _urlCombo.Visibility = useTree ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
