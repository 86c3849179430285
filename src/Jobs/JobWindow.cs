/*
 * Hosts the job editor as a document window and drives the shared verify, execute, pause, resume
 * and cancel commands for it. Each command's enabled state and disabled reason come from the view
 * model's validation, the _running flag and the JobRunHost that exists only during a run. Verify
 * and Execute start RunJob, which locks the window, runs the host to completion and restores all
 * state in a finally block. Pause, resume and cancel act on that host.
 */
using ABB.Robotics.RobotStudio.Environment;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Core.Communication;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
	class JobWindow : DocumentWindow
	{
		private JobControl _jobControl;
		private JobViewModel _jobModel;
		/// <summary>
		/// True from just before the run starts until its cleanup. It gates the pause, resume and
		/// cancel commands and blocks device list reloads.
		/// </summary>
		private bool _running;
		/// <summary>
		/// Assigned when a run starts and cleared in its cleanup, so null means no job is running.
		/// </summary>
		private JobRunHost _host;

		public JobWindow(JobViewModel viewModel=null)
		{
			_jobControl = new JobControl();
			// Without a supplied view model a new one is created; the window and the hosted
			// control share it.
			_jobModel = viewModel ?? new JobViewModel(true);
			_jobControl.DataContext = _jobModel;

			// The WPF control is wrapped in an ElementHost because the document window takes a
			// Windows Forms control.
			var host = new ElementHost();
			host.Child = _jobControl;
			host.BackColor = System.Drawing.SystemColors.Window;
			Control = host;

			Caption = Resource.JobWindowCaption;

			// Each JobWindow instance adds its own set of handlers to the shared buttons; they answer
			// only while this window is the host's active document window, and are removed when
			// the window closes.
			Subscribe("FleetManagement.VerifyJob");
			Subscribe("FleetManagement.ExecuteJob");
			Subscribe("FleetManagement.PauseJob");
			Subscribe("FleetManagement.ResumeJob");
			Subscribe("FleetManagement.CancelJob");
			Closed += JobWindow_Closed;
		}

		private void JobWindow_Closed(object sender, EventArgs e)
		{
			Unsubscribe("FleetManagement.VerifyJob");
			Unsubscribe("FleetManagement.ExecuteJob");
			Unsubscribe("FleetManagement.PauseJob");
			Unsubscribe("FleetManagement.ResumeJob");
			Unsubscribe("FleetManagement.CancelJob");
		}

		public JobViewModel Model { get { return _jobModel; } }

		private void Subscribe(string id)
		{
			CommandBarButton button = CommandBarButton.FromID(id);
			button.UpdateCommandUI += new UpdateCommandUIEventHandler(btn_UpdateCommandUI);
			button.ExecuteCommand += new ExecuteCommandEventHandler(btn_ExecuteCommand);
			button.TrackCommandBarControl += new TrackCommandBarControlEventHandler(btn_TrackCommandBarControl);
		}

		private void Unsubscribe(string id)
		{
			CommandBarButton button = CommandBarButton.FromID(id);
			// A new delegate for the same method on the same instance compares equal to the one
			// added, so these lines remove the handlers that Subscribe attached.
			button.UpdateCommandUI -= new UpdateCommandUIEventHandler(btn_UpdateCommandUI);
			button.ExecuteCommand -= new ExecuteCommandEventHandler(btn_ExecuteCommand);
			button.TrackCommandBarControl -= new TrackCommandBarControlEventHandler(btn_TrackCommandBarControl);
		}

		private bool IsCancelling
		{
			get
			{
				return _host != null && _host.IsCancelling;
			}
		}

		private void btn_TrackCommandBarControl(object sender, TrackCommandBarControlEventArgs e)
		{
			if (UIEnvironment.ActiveDocumentWindow != this)
			{
				return;
			}
			// Cancelling overrides every other disabled reason.
			if (IsCancelling)
			{
				e.DisabledReason = Resource.Canceling;
				return;
			}
			switch (e.Id)
			{
				case "FleetManagement.VerifyJob":
				case "FleetManagement.ExecuteJob":
					if (!_jobModel.Validate(false))
					{
						e.DisabledReason = string.Format(Resource.JobDisabledReason, CommandBarButton.FromID(e.Id).Caption);
					}
					break;
				case "FleetManagement.PauseJob":
				case "FleetManagement.ResumeJob":
				case "FleetManagement.CancelJob":
					if (!_running)
					{
						e.DisabledReason = Resource.NoJobRunning;
					}
					break;
			}
		}

		private void btn_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
		{
			if (UIEnvironment.ActiveDocumentWindow != this)
			{
				return;
			}
			switch (e.Id)
			{
				case "FleetManagement.VerifyJob":
				case "FleetManagement.ExecuteJob":
					// Verify and Execute need a model that passes non-extended validation, and no
					// run in progress or being cancelled.
					e.Enabled = _jobModel.Validate(false) && !_running && !IsCancelling;
					break;

				case "FleetManagement.PauseJob":
					// Pause and Resume depend on opposite values of IsPaused, so only one of them
					// is enabled during a run.
					e.Enabled = _host != null && _running && !_host.IsPaused && !IsCancelling;
					break;
				case "FleetManagement.CancelJob":
					e.Enabled = _host != null && _running && !IsCancelling;
					break;
				case "FleetManagement.ResumeJob":
					e.Enabled = _host != null && _running && _host.IsPaused && !IsCancelling;
					break;
			}
		}

		private void btn_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
		{
			if (UIEnvironment.ActiveDocumentWindow != this)
			{
				return;
			}
			switch (e.Id)
			{
				case "FleetManagement.VerifyJob":
					// The extended validation runs before starting; if it fails, no task is set
					// and nothing runs.
					if (_jobModel.Validate(true))
					{
						e.CompletionTask = RunJob(JobExecutionStage.Verify);
					}
					break;
				case "FleetManagement.ExecuteJob":
					if (_jobModel.Validate(true))
					{
						e.CompletionTask = RunJob(JobExecutionStage.Execute);
					}
					break;
				case "FleetManagement.PauseJob":
					// _host is non-null here only because just the active window answers, and its
					// UpdateCommandUI disables these commands unless its job is running.
					_host.IsPaused = true;
					break;
				case "FleetManagement.ResumeJob":
					_host.IsPaused = false;
					break;
				case "FleetManagement.CancelJob":
					UIEnvironment.StatusBar.Text = Resource.Canceling;
					_host.Cancel();
					break;
			}
		}

		private async Task RunJob(JobExecutionStage stage)
		{
			// Execute asks for confirmation, showing the job name and device count, and a No
			// returns before any state changes. Verify starts without asking.
			if (stage == JobExecutionStage.Execute)
			{
				var result = ShellTaskDialog.ShowQuestionYesNo(string.Format(Resource.ExecuteQuestion, _jobModel.GetJobName(), _jobModel.Devices.Count));
				if (result != System.Windows.Forms.DialogResult.Yes)
				{
					return;
				}
			}

			// Adds the job's device list to the recent lists each time a run starts.
			DeviceLists.RecentDeviceLists.AddDeviceList(_jobModel.DeviceListPath);

			ProgressPane.SetupProgressBar("", true);
			_running = true;
			try
			{
				Locked = true;

				string binDir = AppConfiguration.Bin32Directory.TrimEnd(Path.DirectorySeparatorChar);
				// The callback scrolls each device the host reports into view in the device list.
				// The host is disposed when Run finishes. The finally block below resets the lock,
				// flag, progress bar and status text even if Run throws.
				using (_host = new JobRunHost(_jobModel, stage, d => _jobControl.DeviceList.ScrollIntoView(d), binDir))
				{
					await _host.Run();
				}
			}
			finally
			{
				Locked = false;
				_running = false;
				ProgressPane.RemoveProgressBar();
				_host = null;

				UIEnvironment.StatusBar.Text = "";
			}
		}

		internal void OnDeviceListUpdated(string fileName)
		{
			var ctx = _jobControl.DataContext as JobViewModel;
			// Reloads only when the changed file is the one the model uses, compared
			// case-insensitively, and never during a run.
			if (ctx != null && !_running && string.Equals(ctx.DeviceListPath, fileName, StringComparison.OrdinalIgnoreCase))
			{
				ctx.UpdateDeviceList();
			}
		}
	}
}
