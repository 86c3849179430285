using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using RobotStudio.FleetManagement.Addin.Connect;
using RobotStudio.FleetManagement.Addin.History;
using RobotStudio.FleetManagement.Addin.Jobs;
using System.Linq;

namespace RobotStudio.FleetManagement.Addin
{
	/// <summary>
	/// The add-in's start, which the host calls once when it loads the add-in: the option
	/// defaults and the commands.
	/// </summary>
	public static class FleetManagementAddin
	{
		public static void AddinMain()
		{
			// JobRunHost casts this option to int.
			Options.SetDefaultValue("FleetManagement", "ParallelDevices", 4);

			var launch = new CommandBarButton("FleetManagement.Launch", Resource.JobWindowCaption) { DefaultEnabled = true };
			launch.ExecuteCommand += (s, e) => UIEnvironment.Windows.Add(new JobWindow());

			// Each JobWindow subscribes to these and enables them for its own job.
			new CommandBarButton("FleetManagement.VerifyJob", "Verify");
			new CommandBarButton("FleetManagement.ExecuteJob", "Execute");
			new CommandBarButton("FleetManagement.PauseJob", "Pause");
			new CommandBarButton("FleetManagement.ResumeJob", "Resume");
			new CommandBarButton("FleetManagement.CancelJob", "Cancel");

			var connect = new CommandBarButton("FleetManagement.ConnectController", "Connect to controller") { DefaultEnabled = true };
			connect.ExecuteCommand += (s, e) => new ConnectControllerWindow().ShowDialog();

			var history = new CommandBarButton("FleetManagement.History", Resource.HistoryBrowserCaption) { DefaultEnabled = true };
			history.ExecuteCommand += (s, e) => ShowHistoryBrowser();
		}

		/// <summary>
		/// The history browser is one tool window, opened on first use.
		/// </summary>
		private static void ShowHistoryBrowser()
		{
			if (!UIEnvironment.Windows.Any(w => w.Control is HistoryBrowser))
			{
				UIEnvironment.Windows.Add(new ToolWindow(new HistoryBrowser(), Resource.HistoryBrowserCaption));
			}
		}
	}
}
