/*
 * Collects a task name, module name and text to search for in RAPID code; only the search text is
 * required.
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for SearchRapidTextActionUI.xaml
    /// </summary>
    public partial class SearchRapidTextActionUI : ActionUIBase
    {
        public SearchRapidTextActionUI()
        {
            this.DefineParameter("TaskName", "");
            this.DefineParameter("ModuleName", "");
            this.DefineParameter("SearchText", "");

            this.InitializeComponent();
        }

        public override bool ValidateCore(bool extended)
        {
            // Validate SearchText
            return this.Parameters["SearchText"] != "";
        }
    }
}
