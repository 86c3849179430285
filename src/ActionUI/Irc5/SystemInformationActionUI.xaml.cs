/*
 * Editor for the system-information action; it defines no parameters and adds no validation.
 */
using System.Diagnostics.CodeAnalysis;

namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
	[ExcludeFromCodeCoverage]
	public partial class SystemInformationActionUI : ActionUIBase
	{
		public SystemInformationActionUI()
		{
			InitializeComponent();
		}
	}
}
