/*
 * Editor for a set-time action with one Threshold parameter, defaulting to 10, that must parse as
 * a non-negative integer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Core;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
	[ExcludeFromCodeCoverage]
	public partial class SetTimeActionUI : ActionUIBase
	{
	    private readonly ShellFolderBrowser _browseDialog = new ShellFolderBrowser();

		public SetTimeActionUI()
		{
            DefineParameter("Threshold", "10", false);

	        InitializeComponent();
		}

        public override bool ValidateCore(bool extended)
        {
            // For example "0" passes, while "-1", "" or "abc" fail.
            return int.TryParse(Parameters["Threshold"], out var iThreshold)
                && iThreshold >= 0;
        }
	}
}
